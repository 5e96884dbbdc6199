/*
 * A floating palette that drives a separate full-screen drawing window: its CanvasMode dependency
 * property is the single switch, and its change callback re-checks the matching toggle and tells
 * the first DigitalCanvas among the application's windows to hide, draw or erase. Button clicks
 * only set CanvasMode, and a click that would uncheck the active button checks it again. Show
 * places the palette beside the cursor and starts Writing; Close closes the drawing window before
 * itself. A native hook rewrites a rectangle carried by one window message so the palette stays
 * inside the primary screen's working area.
 */
using ConciergeApp.UI.Helper;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using ConciergeApp.UI.DigitalCanvas;

namespace ConciergeApp.UI.DigitalCanvas
{
	/// <summary>
	/// Interaction logic for DigitalCanvasToolbox.xaml
	/// </summary>
	public partial class DigitalCanvasToolbox : Window
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(DigitalCanvasToolbox));

        /// <summary>
        /// Defaults to Init, which no case handles; the callback fires only on a real value change,
        /// so setting the current mode again does nothing.
        /// </summary>
        public static readonly DependencyProperty CanvasModeProperty =
		DependencyProperty.Register("CanvasMode", typeof(CanvasModes), typeof(DigitalCanvasToolbox),
		new PropertyMetadata(CanvasModes.Init, new PropertyChangedCallback(onCanvasModeChanged)));

		public CanvasModes CanvasMode
		{
			get { return (CanvasModes)GetValue(CanvasModeProperty); }
			set { SetValue(CanvasModeProperty, value); }
		}

		private IAppContext appContext;

		public DigitalCanvasToolbox(IAppContext appContext)
		{
			DataContext = this;
			InitializeComponent();
			this.appContext = appContext;
			// The hook is added on Loaded, once the native handle exists; WindowProcedure is
			// static and works only from the message data.
			this.Loaded += (sender, e) =>
			{
				HwndSource source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
				source.AddHook(new HwndSourceHook(WindowProcedure));
			};
		}

		/// <summary>
		/// CanvasModeプロパティ変更通知
		/// </summary>
		/// <param name="d"></param>
		/// <param name="e"></param>
		private static void onCanvasModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// The hide button state is read before all three buttons are cleared, then restored
			// for Hide, while Writing and Erase check their own button.
			DigitalCanvasToolbox window = (DigitalCanvasToolbox)d;
			IAppContext appContext = window.appContext;
			bool? hideFlag = window.HideButton.IsChecked;
			window.refreshButtonCheck();
			// Only the first DigitalCanvas is driven; with none open, only the buttons change.
			var baseCanvas = App.Current.Windows.OfType<DigitalCanvas>().FirstOrDefault();
			if (log.IsInfoEnabled) { log.InfoFormat("DigitalCanvasToolbox CanvasMode changed to {0}", e.NewValue); }
			switch ((CanvasModes)e.NewValue)
			{
				case CanvasModes.Hide:
					if (baseCanvas != null)
					{
						window.HideButton.IsChecked = hideFlag;
						// hideCanvas clears the strokes, waits for rendering and hides the canvas,
						// so drawings are not kept across a hide.
						baseCanvas.hideCanvas();
					}
					break;

				case CanvasModes.Writing:
					window.PenButton.IsChecked = true;
					if (baseCanvas != null)
					{
						baseCanvas.changeToPenMode();
					}
					break;

				case CanvasModes.Erase:
					window.EraserButton.IsChecked = true;
					if (baseCanvas != null)
					{
						baseCanvas.changeToEraseMode();
					}
					break;
			}
		}

		/// <summary>
		/// ウィンドウ表示
		/// </summary>
		public new void Show()
		{
			// ウィンドウ表示
			base.Show();
			// ウィンドウをカーソル位置へ移動
			WindowLocationHelper.moveWindowToCursor(this, WINDOW_LOCATION_ADJUST_X, WINDOW_LOCATION_ADJUST_Y);
			// 描画開始
			CanvasMode = CanvasModes.Writing;
		}

		/// <summary>
		/// This hides Window.Close, so only calls through a DigitalCanvasToolbox-typed reference
		/// also close the drawing window.
		/// </summary>
		public new void Close()
		{
			// WindowProcedureで親指定できないので、子ウィンドウのBaseCanvasを閉じる
			var baseCanvas = App.Current.Windows.OfType<DigitalCanvas>().FirstOrDefault();
			if (baseCanvas != null)
			{
				baseCanvas.Close();
			}
			base.Close();
		}

		/// <summary>
		///  ツールボックス上でマウス移動
		///  ・マウス左ボタンが押下状態なら、移動処理する。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void onMouseMoveAtPalette(object sender, MouseEventArgs e)
		{
			// DragMove throws unless the left button is down, hence the check on each move.
			if (Mouse.LeftButton == MouseButtonState.Pressed)
			{
				DragMove();
			}
		}

		/// <summary>
		/// Clears all three toggles; the mode callback then checks the one for the new mode.
		/// </summary>
		private void refreshButtonCheck() 
		{
			HideButton.IsChecked = false;
			PenButton.IsChecked = false;
			EraserButton.IsChecked = false;
		}

		#region クリックイベント
		/// <summary>
		/// Hideボタングリック用処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void onClickHideButton(object sender, EventArgs e)
		{
			if (log.IsInfoEnabled) log.Info("CanvasToolbox - Hide Button Clicked");
			// The click has already toggled the button: checked means it was off, so switch mode;
			// unchecked means it was the active mode, so re-check it and keep CanvasMode.
			if (HideButton.IsChecked == true)
			{
				CanvasMode = CanvasModes.Hide;
			}
			else
			{
				HideButton.IsChecked = true;
			}
		}
		/// <summary>
		/// Penボタングリック用処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void onClickPenButton(object sender, EventArgs e)
		{
			if (log.IsInfoEnabled) log.Info("CanvasToolbox - Pen Button Clicked");
			// Same toggle rule as the Hide button.
			if (PenButton.IsChecked == true)
			{
				CanvasMode = CanvasModes.Writing;
			}
			else
			{
				PenButton.IsChecked = true;
			}
		}
		/// <summary>
		/// Eraserボタングリック用処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void onClickEraserButton(object sender, EventArgs e)
		{
			if (log.IsInfoEnabled) log.Info("CanvasToolbox - Erase Button Clicked");
			// Same toggle rule as the Hide button.
			if (EraserButton.IsChecked == true)
			{
				CanvasMode = CanvasModes.Erase;
			}
			else
			{
				EraserButton.IsChecked = true;
			}
		}
		#endregion

		#region イベント制御
		[System.Security.Permissions.SecurityPermission(
		System.Security.Permissions.SecurityAction.Demand, Flags =
		System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
		private static IntPtr WindowProcedure(IntPtr windowHandle, int message,
		 IntPtr wordParam, IntPtr longParam, ref bool isHandled)
		{
			// longParam is read as a rectangle, clamped to the primary working area and written
			// back to the same memory; e.g. area 1920 wide from 0, Left 1800 and Width 200 overrun
			// by 80, so Left becomes 1720 with the width kept.
			if (message == 0x0216)
			{
				System.Drawing.Rectangle workingArea = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
				WindowRectangle moveRectangle = (WindowRectangle)Marshal.PtrToStructure(longParam, typeof(WindowRectangle));
				if (moveRectangle.Left < workingArea.Left)
					moveRectangle.Left = workingArea.Left;
				else if (workingArea.Left + workingArea.Width < moveRectangle.Left + moveRectangle.Width)
					moveRectangle.Left = workingArea.Left + workingArea.Width - moveRectangle.Width;
				if (moveRectangle.Top < workingArea.Top)
					moveRectangle.Top = workingArea.Top;
				else if (workingArea.Top + workingArea.Height < moveRectangle.Top + moveRectangle.Height)
					moveRectangle.Top = workingArea.Top + workingArea.Height - moveRectangle.Height;
				Marshal.StructureToPtr(moveRectangle, longParam, true);
			}
			// isHandled is never set, so other handling of the message still runs.
			return IntPtr.Zero;
		}
		#endregion

		/// <summary>
		/// Offsets added to the cursor position by Show: 20 to the right, 22 up.
		/// </summary>
		private const int WINDOW_LOCATION_ADJUST_X = 20;
		private const int WINDOW_LOCATION_ADJUST_Y = -22;

		/// <summary>
		/// Four ints in left, top, right, bottom order; setting Left or Top shifts the far edge too
		/// so the size is kept, e.g. left 100, right 300, then Left = 50 gives right 250.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		private struct WindowRectangle
		{
			private int left;
			private int top;
			private int right;
			private int bottom;
			public int Left
			{
				get { return left; }
				set
				{
					right = right - left + value;
					left = value;
				}
			}
			public int Top
			{
				get { return top; }
				set
				{
					bottom = bottom - top + value;
					top = value;
				}
			}
			/// <summary>
			/// The Width and Height setters move only the right or bottom edge.
			/// </summary>
			public int Width
			{
				get { return right - left; }
				set { right = left + value; }
			}
			public int Height
			{
				get { return bottom - Top; }
				set { bottom = Top + value; }
			}
		}

		/// <summary>
		/// モード
		/// </summary>
		public enum CanvasModes 
		{
			/// <summary>
			/// Only the default value; onCanvasModeChanged has no case for it.
			/// </summary>
			Init,
			Hide,
			Writing,
			Erase
		}
	}
}
