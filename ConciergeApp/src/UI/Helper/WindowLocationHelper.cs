using System.Windows;
using WinForm = System.Windows.Forms;

namespace ConciergeApp.UI.Helper
{
	class WindowLocationHelper
	{
		/// <summary>
		/// ウィンドウ座標をカーソル位置へ移動
		/// </summary>
		/// <param name="targetWindow">移動ウィンドウ</param>
		/// <param name="adjustPositionX">移動量X</param>
		/// <param name="adjustPositionY">移動量Y</param>
		public static void moveWindowToCursor(Window targetWindow , int adjustPositionX = 0 , int adjustPositionY = 0)
		{
			// Cursor.Position is in screen pixels but is assigned directly as WPF units, so the
			// offsets are not scaled for DPI.
			System.Drawing.Point p = WinForm.Cursor.Position;
			targetWindow.Left = p.X + adjustPositionX;
			targetWindow.Top = p.Y + adjustPositionY;
		}

		/// <summary>
		/// ウィンドウ座標を要素の左上へ移動
		/// </summary>
		/// <param name="targetWindow">移動ウィンドウ</param>
		/// <param name="element">合わせる要素</param>
		public static void moveWindowToElement(Window targetWindow, FrameworkElement element)
		{
			// An element not yet shown has no screen position; the next move or resize places it.
			PresentationSource source = PresentationSource.FromVisual(element);
			if (source == null)
				return;

			// PointToScreen gives device pixels; Left and Top are device-independent units.
			Point p = source.CompositionTarget.TransformFromDevice.Transform(element.PointToScreen(new Point(0, 0)));
			targetWindow.Left = p.X;
			targetWindow.Top = p.Y;
		}
	}
}
