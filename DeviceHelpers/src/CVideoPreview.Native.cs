using System;

public partial class CVideoPreview
{
	private const int WS_CHILD = 0x40000000;
	private const int WS_CLIPSIBLINGS = 0x04000000;
	private const int WS_CLIPCHILDREN = 0x02000000;

	/// <summary>
	/// Shows the camera with this device path (CDevice.Path of getCameraList) in the decorator:
	/// builds a capture graph with its preview stream, puts the video window in a CControlHost
	/// child of the decorator and runs the graph. A preview already shown is released first.
	/// A failing call throws ComOperationFailedException after everything is released.
	/// </summary>
	public unsafe void start(string devicePath)
	{
		release();
		try
		{
			CControlHost host = CControlHost.create(parent);
			IGraphBuilder* graph = null;
			checkResult(Module1.CreateFilterGraph(&graph), "CoCreateInstance(CLSID_FilterGraph)");
			pGraph = graph;
			IBaseFilter* source = null;
			fixed (char* path = devicePath)
			{
				checkResult(Module1.CreateCaptureFilter(path, &source), "BindToObject");
			}
			try
			{
				fixed (char* name = "Video Capture")
				{
					checkResult(Module1.IGraphBuilder_AddFilter(pGraph, source, name), "IGraphBuilder::AddFilter");
				}
				checkResult(Module1.RenderPreviewStream(pGraph, source), "ICaptureGraphBuilder2::RenderStream");
			}
			finally
			{
				Module1.Release(source);
			}
			IMediaControl* control = null;
			checkResult(Module1.IGraphBuilder_QueryMediaControl(pGraph, &control), "QueryInterface(IMediaControl)");
			pControl = control;
			IVideoWindow* videoWindow = null;
			checkResult(Module1.IGraphBuilder_QueryVideoWindow(pGraph, &videoWindow), "QueryInterface(IVideoWindow)");
			pVideoWindow = videoWindow;
			checkResult(Module1.IVideoWindow_put_Owner(pVideoWindow, host.Handle), "IVideoWindow::put_Owner");
			checkResult(Module1.IVideoWindow_put_WindowStyle(pVideoWindow, WS_CHILD | WS_CLIPSIBLINGS | WS_CLIPCHILDREN), "IVideoWindow::put_WindowStyle");
			checkResult(Module1.IVideoWindow_SetWindowPosition(pVideoWindow, 0, 0, (int)parent.ActualWidth, (int)parent.ActualHeight), "IVideoWindow::SetWindowPosition");
			checkResult(Module1.IMediaControl_Run(pControl), "IMediaControl::Run");
		}
		catch (Exception)
		{
			release();
			throw;
		}
	}

	/// <summary>
	/// Stops the graph, takes the video window off its owner and frees the video window, the
	/// control, the graph and the host window. Each is nulled once freed, so a second call does
	/// nothing.
	/// </summary>
	public unsafe void release()
	{
		if (pVideoWindow != null)
		{
			Module1.IVideoWindow_put_Visible(pVideoWindow, 0);
			Module1.IVideoWindow_put_Owner(pVideoWindow, IntPtr.Zero);
			Module1.Release(pVideoWindow);
			pVideoWindow = null;
		}
		if (pControl != null)
		{
			Module1.IMediaControl_Stop(pControl);
			Module1.Release(pControl);
			pControl = null;
		}
		if (pGraph != null)
		{
			Module1.Release(pGraph);
			pGraph = null;
		}
		CControlHost host = parent.Child as CControlHost;
		if (host != null)
		{
			parent.Child = null;
			host.Dispose();
		}
	}
}
