using System;

public class CAudioPlayerException : Exception
{
 public CAudioPlayerException(string message, int hResult)
		: base(message)
	{
		HResult = hResult;
	}

 public CAudioPlayerException(string message)
		: base(message)
	{
	}

  /// <summary>
  /// A negative HRESULT marks a failure and is shown as 8 hex digits. Otherwise only the message is
  /// returned.
  /// </summary>
  public override string ToString()
	{
		if (HResult >= 0)
		{
			return Message;
		}
		return string.Format("{0}: HRESULT=0x{1,8:X}", Message, HResult);
	}
}
