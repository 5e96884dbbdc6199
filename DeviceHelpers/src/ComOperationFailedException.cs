using System;

public class ComOperationFailedException : Exception
{
 protected int hr;

 /// <summary>
 /// checkResult passes the failing method's name as the message. Callers read the HRESULT through
 /// result.
 /// </summary>
 public ComOperationFailedException(string message, int hr)
		: base(message)
	{
		this.hr = hr;
	}

 public int result
	{
		get
		{
			return hr;
		}
	}
}
