/*
 * Common base for the application's windows: it holds the shared app context and settings, places
 * a main window from a saved rectangle or the last stored window center, and greys the system-menu
 * close item on a main window. Once loaded, two native hooks run: one defers a device re-scan
 * after device-change messages, the other turns Alt+F4 and the close system command into an exit
 * confirmation that can raise UIExitApplication. Camera, microphone and speaker snapshots are
 * static, so each re-scan compares against whichever window scanned last. The center saved on
 * close feeds the next main window's placement.
 */
using ConciergeApp.States;
using static ConciergeApp.States.Event;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Input;

namespace ConciergeApp.UI
{
	public class BaseWindow : Window
	{
		/// <summary>
		/// Flags for EnableMenuItem: pick the item by its command id and show it greyed.
		/// </summary>
		private const uint MF_BYCOMMAND = 0x00000000;
		private const uint MF_GRAYED = 0x00000001;
		private const uint SC_CLOSE = 0x0000F060;
		private const int WM_SHOWWINDOW = 0x00000018;
		/// <summary>
		/// Alt+F4 arrives as WM_SYSKEYDOWN with wParam holding the virtual key; 115 is the F4 key
		/// code.
		/// </summary>
		private const int WM_SYSKEYDOWN = 0x0104;
		private const int WM_SYSCOMMAND = 0x0112;
		private const int ALT_F4 = 115;
		protected const int WM_DEVICECHANGE = 0x0219;
		/// <summary>
		/// Starts true and is cleared only by Close(), so a close from the title bar or system
		/// keeps it true; it appears in the closing log lines.
		/// </summary>
		private bool userClosed = true;

		[DllImport("user32.dll")]
		private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

		[DllImport("user32.dll")]
		private static extern bool EnableMenuItem(IntPtr hMenu, uint uIDEnableItem, uint uEnable);

		/// <summary>
		/// Only handlers are wired here; the menu and placement work waits for SourceInitialized
		/// and the message hooks wait for Loaded, since both need the native window handle.
		/// </summary>
		protected BaseWindow(IAppContext appContext, Window owner)
		{
			AppContext = appContext;
			Settings = ConciergeApp.Properties.Settings.Default;
			Owner = owner;

			SourceInitialized += new EventHandler(onWindowSourceInitialized);
			Closed += new EventHandler(onWindowClosed);
			Closing += new System.ComponentModel.CancelEventHandler(onWindowClosing);
			// Both hooks sit on the same HwndSource and see every message; WndProc takes device
			// changes, HookFunctionExit takes close requests.
			Loaded += (object sender, RoutedEventArgs e) =>
			{
				HwndSource source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
				source.AddHook(new HwndSourceHook(WndProc));
				source.AddHook(new HwndSourceHook(HookFunctionExit));
			};
		}
		/**
		 * Property
		 */
		/// <summary>
		/// このウィンドウの閉じるボタンが押せるかどうか
		/// </summary>
		protected virtual bool IsCloseButtonEnabled
		{
			// A main window (no owner) gets its close item greyed, an owned window keeps it;
			// subclasses may override.
			get { return !IsMainWindow; }
		}
		/// <summary>
		/// このウィンドウがメインウィンドウかどうか（メインウィンドウならOwner=null）
		/// </summary>
		public bool IsMainWindow
		{
			get { return (Owner == null); }
		}
		/**
		 * Events
		 */
		/**
		 * loadイベントになると画面がちらつくためsourceInitializedイベントでイベント定義している
		 */
		private void onWindowSourceInitialized(object sender, EventArgs e)
		{
			string windowName = GetType().Name;
			// ウィンドウは左クリックでclose不能にする（他所でclose実行可能）※右クリックメニューからのcloseも禁止
			if (!IsCloseButtonEnabled)
			{
				if (log.IsDebugEnabled)
				{
					log.DebugFormat("{0} Disable close button", windowName);
				}
				// メニューを取得しnativeメソッドでdisableを指定
				WindowInteropHelper windowInteropHelper = new System.Windows.Interop.WindowInteropHelper(this);
				// With bRevert false GetSystemMenu returns this window's own menu copy, so greying
				// affects only this window.
				IntPtr hMenu = GetSystemMenu(windowInteropHelper.Handle, false);
				EnableMenuItem(hMenu, SC_CLOSE, MF_GRAYED);
			}
			if (IsMainWindow)
			{
				if (log.IsDebugEnabled)
				{
					log.DebugFormat("{0} Set Main window position", windowName);
				}
				// メインウィンドウは前回の位置を再現
				Rect location = getWindowRect();
				// A saved rectangle counts only if non-empty with positive size; the default
				// getWindowRect returns Rect.Empty, so without an override the center fallback
				// applies.
				if (!location.IsEmpty && 0 < location.Width && 0 < location.Height)
				{
					Left = location.Left;
					Top = location.Top;
					Width = location.Width;
					Height = location.Height;
				}
				else
				{
					/**
					 * （データがなければ）前回の中心地から判断
					 */
					if (AppContext.WindowCenterPosition != null)
					{
						if (log.IsDebugEnabled)
						{
							log.DebugFormat("{0} Set window position previous window center", windowName);
						}
						Point oldWindowPosition = (Point)AppContext.WindowCenterPosition;
						// Centers the window on the stored point using its Width and Height, e.g.
						// center (800, 450) and size 400x300 give Left 600, Top 300; with no
						// stored center the XAML position stays.
						Left = oldWindowPosition.X - (Width / 2);
						Top = oldWindowPosition.Y - (Height / 2);
					}
				}
			}
		}
		/// <summary>
		/// 前回の位置　Left,Top,Width,Height で取得
		/// </summary>
		/// <returns></returns>
		protected virtual Rect getWindowRect()
		{
			// Default means no saved bounds; an override returns Left, Top, Width and Height to
			// restore.
			return Rect.Empty;
		}
		/// <summary>
		/// Stores the center only in the Normal state, since maximized or minimized bounds are not
		/// the normal ones; e.g. Left 600 with ActualWidth 400 gives X 800. Every BaseWindow writes
		/// the same context value, so the last one closed wins.
		/// </summary>
		private void onWindowClosed(object sender, EventArgs e)
		{
			string windowName = GetType().Name;
			if (log.IsDebugEnabled)
			{
				log.DebugFormat("{0} onWindowClosed()", windowName);
			}
			// normal window state 
			if (WindowState.Normal == WindowState)
			{
				// 左上座標＋半分の長さ
				this.AppContext.WindowCenterPosition = new Point(Left + ActualWidth / 2, Top + ActualHeight / 2);
			}
		}
		private void onWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			string windowName = GetType().Name;
			if (log.IsDebugEnabled)
			{
				log.DebugFormat("{0} Closing start", windowName);
			}
			// Hands off to the virtual overload so a subclass can inspect or cancel through e
			// between the two log lines.
			onWindowClosing(e);
			if (log.IsDebugEnabled)
			{
				log.DebugFormat("{0} Closing end", windowName);
			}
		}
		/// <summary>
		/// This hides Window.Close, so it runs only through a BaseWindow-typed reference; a call on
		/// a Window reference or a system close skips it and leaves userClosed true.
		/// </summary>
		public new void Close()
		{
			String windowName = this.GetType().Name;
			if (log.IsDebugEnabled)
				log.DebugFormat("{0} Close()", windowName);

			// OnWindowClosedのイベントは左クリックやX印押下での終了の場合のみ実行するのでここでフラグを変更
			userClosed = false;
			base.Close();
		}

		/// <summary>
		/// The base version only logs; an override can set e.Cancel to keep the window open.
		/// </summary>
		protected virtual void onWindowClosing(System.ComponentModel.CancelEventArgs e)
		{
			if (log.IsDebugEnabled)
			{
				log.DebugFormat("Owner={0}, userClosed={1}", Owner, userClosed);
			}
			if (log.IsInfoEnabled)
			{
				log.InfoFormat("{0} Window Closes, userClosed={1}", this.GetType().Name, userClosed);
			}
		}
		#region device change event
		/// <summary>
		/// Taken once when the BaseWindow type initializes; being static, they are shared by all
		/// windows and replaced by whichever window handles a device change.
		/// </summary>
		protected static CDevice.CList mCameraList = CDevice.getCameraList();
		protected static CDevice.CList mMicList = CDevice.getMicList();
		protected static CDevice.CList mSpeakerList = CDevice.getSpeakerList();

		/// <summary>
		/// Devices match when both Name and Path are equal by ordinal string comparison; two nulls
		/// match, a null and a non-null do not.
		/// </summary>
		protected class DeviceComparer : IEqualityComparer<CDevice>
		{
			/// <summary>
			/// デバイス比較
			/// </summary>
			/// <param name="x"></param>
			/// <param name="y"></param>
			/// <returns></returns>
			public bool Equals(CDevice x, CDevice y)
			{
				if (x == null && y != null)
				{
					return false;
				}
				else if (x != null && y == null)
				{
					return false;
				}
				else if (x == null && y == null)
				{
					return true;
				}
				else if (x.Name == y.Name && x.Path == y.Path)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			/// <summary>
			/// デフォルト
			/// </summary>
			/// <param name="device"></param>
			/// <returns></returns>
			public int GetHashCode(CDevice device)
			{
				// XOR of the Name and Path hashes, 0 for a null part, so devices equal under
				// Equals hash alike.
				if (Object.ReferenceEquals(device, null)) return 0;

				int hashDevName = device.Name == null ? 0 : device.Name.GetHashCode();
				int hashDevPath = device.Path == null ? 0 : device.Path.GetHashCode();

				return hashDevName ^ hashDevPath;
			}
		}

		/// <summary>
		/// Result of checkDeviceChanged; Same yields no device-log entry.
		/// </summary>
		protected enum DeviceIncreaseDecrease
		{
			/// <summary>
			/// 増加
			/// </summary>
			Increase = 0,
			/// <summary>
			/// 変化なし
			/// </summary>
			Same = 1,
			/// <summary>
			/// 増減なしの変更
			/// </summary>
			Changed = 2,
			/// <summary>
			/// 減少
			/// </summary>
			Decrease = 3,
		}

		/// <summary>
		/// Being static, it finds the window through the handle's root visual. The refresh is
		/// queued at SystemIdle priority, so it waits behind other pending dispatcher work, and
		/// each device-change message queues one refresh.
		/// </summary>
		protected static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			if (msg == WM_DEVICECHANGE)
			{
				Visual rootVisual = System.Windows.Interop.HwndSource.FromHwnd(hwnd).RootVisual;
				if (rootVisual is BaseWindow)
				// キャストして
				{
					// 実行
					BaseWindow window = (BaseWindow)rootVisual;
					window.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.SystemIdle, new System.Action(() =>
					{
						window.onDeviceChangedEvent();
					}));
				}
				// Set even when the root visual is not a BaseWindow, so later hooks and default
				// window processing skip this message.
				handled = true;
			}
			// 返り値はIntPtr.Zeroはイベント用
			return System.IntPtr.Zero;
		}
		#endregion

		/// <summary>
		/// デバイス増減比較処理
		/// </summary>
		/// <param name="newList">新</param>
		/// <param name="oldList">古</param>
		/// <returns>変化（増、減、増減なし、変化あり）</returns>
		protected DeviceIncreaseDecrease checkDeviceChanged(CDevice.CList newList, CDevice.CList oldList)
		{
			// Counts decide first, so a swapped device inside a net gain still reports Increase;
			// equal counts are compared in order, so [A, B] against [B, A] reports Changed, not
			// Same.
			if (newList.Count > oldList.Count)
			{
				// 増
				return DeviceIncreaseDecrease.Increase;
			}
			else if (newList.Count < oldList.Count)
			{
				// 減
				return DeviceIncreaseDecrease.Decrease;
			}
			else
			{
				// 比較
				if (newList.SequenceEqual(oldList, new DeviceComparer()))
				{
					return DeviceIncreaseDecrease.Same;
				}
				else
				{
					return DeviceIncreaseDecrease.Changed;
				}
			}
		}

		/// <summary>
		/// デバイス状態変更イベント
		/// </summary>
		protected void onDeviceChangedEvent()
		{
			string windowName = GetType().Name;
			if (log.IsDebugEnabled)
			{
				log.DebugFormat("{0} onDeviceChangedEvent()", windowName);
			}

			// Only the in-meeting presence state counts; every other state is logged as before
			// meeting.
			bool inMeeting = false;
			if (AppContext.CurrentPresenceType == vc_cli.Session.PresenceStateType.PresenceStateTypeInMeeting) inMeeting = true;

			// Each kind is re-scanned, compared with the previous snapshot, then stored, so the
			// next device message compares against this scan.
			CDevice.CList newCameraList = CDevice.getCameraList();
			writeDeviceLog("Camera", newCameraList, mCameraList, inMeeting);
			mCameraList = newCameraList;

			CDevice.CList newMicList = CDevice.getMicList();
			writeDeviceLog("Mic", newMicList, mMicList, inMeeting);
			mMicList = newMicList;

			CDevice.CList newSpeakerList = CDevice.getSpeakerList();
			writeDeviceLog("Speaker", newSpeakerList, mSpeakerList, inMeeting);
			mSpeakerList = newSpeakerList;
		}

		/// <summary>
		/// デバイス増減ログ出力
		/// </summary>
		/// <param name="deviceName">デバイス名</param>
		/// <param name="newList">新デバイスリスト</param>
		/// <param name="oldList">古デバイスリスト</param>
		/// <param name="inMeeting">会議中の場合true でない場合は false</param>
		protected void writeDeviceLog(string deviceName, CDevice.CList newList, CDevice.CList oldList, bool inMeeting)
		{
			DeviceIncreaseDecrease result = checkDeviceChanged(newList, oldList);
			if (log.IsDebugEnabled)
			{
				log.DebugFormat("writeDeviceLog({0}) newList:{1} oldList:{2} result:{3}", deviceName, newList.Count, oldList.Count, result);
			}

			// Stays null for Same, so nothing reaches the device log; e.g. old 2 mics, new 3, not
			// in a meeting gives "Add Mic before Meeting".
			String message = null;
			switch (result)
			{
				case DeviceIncreaseDecrease.Increase:
					{
						if (inMeeting)
						{
							message = string.Format("Add {0} in Meeting", deviceName);
						}
						else
						{
							message = string.Format("Add {0} before Meeting", deviceName);
						}
						break;
					}

				case DeviceIncreaseDecrease.Decrease:
					{
						if (inMeeting)
						{
							message = string.Format("Remove {0} in Meeting", deviceName);
						}
						else
						{
							message = string.Format("Remove {0} before Meeting", deviceName);
						}
						break;
					}

				case DeviceIncreaseDecrease.Changed:
					{
						if (inMeeting)
						{
							message = string.Format("Change {0} in Meeting", deviceName);
						}
						else
						{
							message = string.Format("Change {0} before Meeting", deviceName);
						}
						break;
					}
			}

			if (message != null)
			{
				// Passes the default settings and the meeting flag along with the text.
				Loggers.DeviceInfoLog.Info(message, ConciergeApp.Properties.Settings.Default, inMeeting);
			}
		}
		#region 終了ボタン押下
		/// <summary>
		/// Shared handler for subclasses' exit buttons: only OK from the popup raises
		/// UIExitApplication; any other answer changes nothing.
		/// </summary>
		protected void onClickExitButton(object sender, EventArgs e)
		{
			MessageBoxResult msgResult = AppContext.showPopupExit(this);
			if (msgResult == MessageBoxResult.OK)
			{
				AppContext.triggerEvent(EventType.UIExitApplication, null);
				// アプリケーション終了するため明示的に終了させない。
			}
		}
		#endregion
		/// <summary>
		/// A left press anywhere on the window starts a drag move of the whole window.
		/// </summary>
		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			DragMove();
		}
		/// <summary>
		/// Set by the constructor; subclasses may replace them.
		/// </summary>
		public	 IAppContext AppContext { get; protected set; }
		public ConciergeApp.Properties.Settings Settings { get; protected set; }

		/// <summary>
		/// WM_SYSKEYDOWN（Alt+F4）
		/// </summary>
		/// <param name="hwnd"></param>
		/// <param name="msg"></param>
		/// <param name="wParam"></param>
		/// <param name="lParam"></param>
		/// <param name="handled"></param>
		/// <returns></returns>
		private IntPtr HookFunctionExit(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			// Altキーを監視--------------------------------------------
			if (msg == WM_SYSKEYDOWN)
				if (wParam.ToInt32() == ALT_F4)
				{
					// 確認ダイアログ表示
					MessageBoxResult msgResult = AppContext.showPopupExit(this);
					// Alt+F4 never reaches default processing because handled is set whatever the
					// answer: Cancel keeps the window and OK leaves shutdown to the
					// UIExitApplication event.
					if (msgResult == MessageBoxResult.OK)
						AppContext.triggerEvent(EventType.UIExitApplication, null);

					handled = true;
				}
			// The title bar's close button asks the same way (owned windows have it greyed).
			if (msg == WM_SYSCOMMAND && (wParam.ToInt32() & 0xFFF0) == SC_CLOSE)
			{
				// The low four bits of wParam are masked off before comparing with SC_CLOSE, as
				// the system uses them internally; any window reaching this point shows the exit
				// confirmation instead of closing, and handled stops default processing either
				// way.
				if (AppContext.showPopupExit(this) == MessageBoxResult.OK)
					AppContext.triggerEvent(EventType.UIExitApplication, null);
				handled = true;
			}
			return IntPtr.Zero;
		}

		static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(BaseWindow));

	}
}
