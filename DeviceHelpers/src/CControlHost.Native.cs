using System;
using System.Runtime.InteropServices;

public partial class CControlHost
{
	private const uint WS_CHILD = 0x40000000u;
	private const uint WS_VISIBLE = 0x10000000u;
	private const uint WS_CLIPSIBLINGS = 0x04000000u;
	private const uint WS_CLIPCHILDREN = 0x02000000u;

	/// <summary>
	/// Creates the child window, filling the decorator, that video is drawn into. Its handle is
	/// the host's Handle. A failure is logged with the Win32 error; the host then has no window.
	/// </summary>
	protected unsafe override HandleRef BuildWindowCore(HandleRef hwndParent)
	{
		HWND__* hwnd;
		fixed (char* className = "static", windowName = "")
		{
			hwnd = Module1.CreateWindowExW(0u, className, windowName, WS_CHILD | WS_VISIBLE | WS_CLIPSIBLINGS | WS_CLIPCHILDREN,
				0, 0, (int)parent.ActualWidth, (int)parent.ActualHeight, (HWND__*)(void*)hwndParent.Handle, null, null, null);
		}
		if (hwnd == null && log.IsFatalEnabled)
		{
			log.FatalFormat("CreateWindowEx() failed. error=0x{0:x}", Module1.GetLastError());
		}
		return new HandleRef(this, (IntPtr)hwnd);
	}
}
