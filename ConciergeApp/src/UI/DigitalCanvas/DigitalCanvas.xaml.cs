using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using ConciergeApp.UI.Helper;
using System.Windows.Interop;

namespace ConciergeApp.UI.DigitalCanvas
{
	/// <summary>
	/// Interaction logic for DigitalCanvas.xaml
	/// </summary>
	public partial class DigitalCanvas : Window
	{
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(DigitalCanvas));

		public IntPtr WindowHandle
		{
			get { return new WindowInteropHelper(this).Handle; }
		}

		public DigitalCanvas()
		{
			InitializeComponent();
			// ウィンドウを指定したスクリーンへ移動させて
			ScreenHelper.MoveWindow(this, ScreenHelper.GetSecondaryScreenNo());
		}

		/// <summary>
		/// Hideボタングリック用処理
		/// </summary>
		public void hideCanvas()
		{
			// Strokes are cleared and the cleared frame is rendered before hiding, so old ink does
			// not show again when the canvas reappears.
			inkCanvas.Strokes.Clear();
			UIThreadHelper.WaitRenderFinish();
			this.Visibility = Visibility.Hidden;
		}

		/// <summary>
		/// Penモード
		/// </summary>
		public void changeToPenMode()
		{
			this.Visibility = Visibility.Visible;
			inkCanvas.EditingMode = InkCanvasEditingMode.Ink;
			Uri uri = new Uri("pack://application:,,,/ConciergeApp;component/Resources/Image/icon_incall_cursor_pen.cur");
			changeCursor(uri);
		}

		/// <summary>
		/// Eraseモード
		/// </summary>
		public void changeToEraseMode()
		{
			this.Visibility = Visibility.Visible;
			inkCanvas.EditingMode = InkCanvasEditingMode.EraseByStroke;
			Uri uri = new Uri("pack://application:,,,/ConciergeApp;component/Resources/Image/icon_incall_cursor_eraser.cur");
			changeCursor(uri);
		}

		/// <summary>
		/// Each call creates a new Cursor from the embedded resource stream; the stream and the
		/// cursor it replaces are disposed.
		/// </summary>
		private void changeCursor(Uri uri)
		{
			Cursor replaced = inkCanvas.Cursor;
			using (System.IO.Stream stream = App.GetResourceStream(uri).Stream)
			{
				inkCanvas.Cursor = new Cursor(stream);
			}
			if (replaced != null) replaced.Dispose();
		}

		private void onWindowLoaded(object sender, RoutedEventArgs e)
		{
			// Maximizes after load, on whichever screen the constructor moved the window to.
			this.WindowState = WindowState.Maximized;
		}

	}
}
