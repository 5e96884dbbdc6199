using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

public class CComInitializer : IDisposable
{
 protected int m_hr;

 public unsafe CComInitializer()
	{
		// The result is kept so CoUninitialize runs only after a successful initialize, which
		// includes S_FALSE. Every successful call needs a matching uninitialize.
		this.m_hr = Module1.CoInitializeEx(null, 2u);
	}

	private void uninitialize()
	{
		if (m_hr >= 0)
		{
			Module1.CoUninitialize();
		}
	}

	[HandleProcessCorruptedStateExceptions]
	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			if (m_hr >= 0)
			{
				Module1.CoUninitialize();
			}
			return;
		}
		uninitialize();
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}
}
