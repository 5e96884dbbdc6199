/*
 * Finds display indexes in Screen.AllScreens and moves WPF windows to the top-left corner of a
 * chosen display, keeping their size. The lookups return the first primary or first non-primary
 * screen, or -1, and MoveWindow turns any index outside the array, including that -1, into screen
 * 0 by catching IndexOutOfRangeException. So on a single display a secondary move lands on the
 * only screen.
 */
using System;
using System.Windows;

using WinForm = System.Windows.Forms;

namespace ConciergeApp.UI.Helper
{
	class ScreenHelper
	{
		public enum DisplayType
		{
			Primary,
			Secondary
		}

		public static int DISPLAY_NOT_FOUND = -1;

		/// <summary>
		/// Any type other than Primary goes to the secondary screen.
		/// </summary>
		public static void MoveWindow(Window window, DisplayType type)
		{
			int screenNo;
			switch (type)
			{
				case DisplayType.Primary:
					screenNo = GetPrimaryScreenNo();
					break;

				default:
					screenNo = GetSecondaryScreenNo();
					break;
			}

			MoveWindow(window, screenNo);
		}

		/// <summary>
		/// 指定したスクリーンへ移動
		/// </summary>
		/// <param name="window"></param>
		/// <param name="screenNo"></param>
		public static void MoveWindow(Window window, int screenNo)
		{
			WinForm.Screen screen = null;

			try
			{
				screen = WinForm.Screen.AllScreens[screenNo];
			}
			catch (IndexOutOfRangeException)
			{
				screen = WinForm.Screen.AllScreens[0];
			}
			window.Left = screen.Bounds.Left;
			window.Top = screen.Bounds.Top;
		}

		/// <summary>
		/// ディスプレイプライマリ番号（「見つからない」は-1）
		/// </summary>
		/// <returns></returns>
		public static int GetPrimaryScreenNo()
		{
			WinForm.Screen[] screens = System.Windows.Forms.Screen.AllScreens;
			for (int i = 0; i < screens.Length; i++)
			{
				if (screens[i].Primary) return i;
			}
			return DISPLAY_NOT_FOUND;
		}

		/// <summary>
		/// ディスプレイセカンダリ番号（「見つからない」は-1）
		/// </summary>
		/// <returns></returns>
		public static int GetSecondaryScreenNo()
		{
			WinForm.Screen[] screens = System.Windows.Forms.Screen.AllScreens;
			for (int i = 0; i < screens.Length; i++)
			{
				if (!screens[i].Primary) return i;
			}
			return DISPLAY_NOT_FOUND;
		}

		/// <summary>
		/// ディスプレイセカンダリハンドル
		/// </summary>
		/// <returns></returns>
		public static IntPtr GetSecondaryScreenHandleForShare()
		{
			// Adds one to the index, so -1 becomes zero and index 1 becomes 2.
			return new IntPtr(GetSecondaryScreenNo() + 1);
		}
	}
}
