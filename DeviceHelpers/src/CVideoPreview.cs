using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using System.Reflection;
using log4net;

public partial class CVideoPreview : IDisposable
{
 protected unsafe IGraphBuilder* pGraph;

 protected unsafe IMediaControl* pControl;

 protected unsafe IVideoWindow* pVideoWindow;

 protected Decorator parent;

 private static ILog log;

 /// <summary>
 /// The COM pointers stay null until the graph is built. The decorator hosts the preview window.
 /// </summary>
 public unsafe CVideoPreview(Decorator parent)
	{
		this.pGraph = null;
		this.pControl = null;
		this.pVideoWindow = null;
		this.parent = parent;
	}

	/// <summary>
	/// Logs and throws on a negative HRESULT, with the method name as the message. Success codes
	/// such as S_FALSE (1) are returned unchanged.
	/// </summary>
	protected static int checkResult(int hr, string method)
	{
		if (hr < 0)
		{
			if (log.IsFatalEnabled)
			{
				log.FatalFormat("{0} failed. error={1}", method, hr);
			}
			throw new ComOperationFailedException(method, hr);
		}
		return hr;
	}

	[HandleProcessCorruptedStateExceptions]
	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			release();
			return;
		}
		release();
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	static CVideoPreview()
	{
		log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
	}
}
