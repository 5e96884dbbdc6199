using System;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Reflection;
using log4net;

public partial class CControlHost : HwndHost
{
 protected Decorator parent;

 private static ILog log;

 private CControlHost()
	{
		parent = null;
	}

	/// <summary>
	/// The only way to build a host. It is attached as the decorator's child right away, so the
	/// caller never holds an unparented host.
	/// </summary>
	public static CControlHost create(Decorator parent)
	{
		CControlHost host = new CControlHost();
		host.parent = parent;
		parent.Child = host;
		return host;
	}

	/// <summary>
	/// A failed DestroyWindow is only logged with the Win32 error in hex. It is never thrown, so
	/// teardown continues.
	/// </summary>
	protected unsafe override void DestroyWindowCore(HandleRef hwnd)
	{
		if (Module1.DestroyWindow((HWND__*)(void*)hwnd.Handle) == 0)
		{
			int lastError = Module1.GetLastError();
			if (log.IsFatalEnabled)
			{
				log.FatalFormat("DestroyWindow() failed. error=0x{0:x}", lastError);
			}
		}
	}

	static CControlHost()
	{
		log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
	}
}
