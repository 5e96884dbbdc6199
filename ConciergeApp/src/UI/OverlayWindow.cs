using System;
using System.Windows;
using System.Windows.Input;
using ConciergeApp.UI.Helper;

namespace ConciergeApp.UI
{
	/// <summary>
	/// 会議ウィンドウの要素の位置に重ねて表示し、その要素に付いて動くウィンドウ。
	/// The video area is a native window, so these are separate owned windows rather than child
	/// elements of the conference window.
	/// </summary>
	public class OverlayWindow : BaseWindow
	{
		protected FrameworkElement target;

		protected OverlayWindow(IAppContext appContext)
			: base(appContext, null)
		{
		}

		/// <summary>
		/// 指定要素の位置に表示する
		/// </summary>
		/// <param name="target">表示位置の要素</param>
		public void Show(FrameworkElement target)
		{
			this.target = target;
			Window targetWindow = Window.GetWindow(target);
			Owner = targetWindow;
			targetWindow.LocationChanged += onTargetMoved;
			target.SizeChanged += onTargetMoved;
			Closed += (object sender, EventArgs e) =>
			{
				targetWindow.LocationChanged -= onTargetMoved;
				target.SizeChanged -= onTargetMoved;
			};

			Show();
			followTargetWindow();
		}

		/// <summary>
		/// 表示位置の要素に合わせる
		/// </summary>
		public virtual void followTargetWindow()
		{
			WindowLocationHelper.moveWindowToElement(this, target);
		}

		private void onTargetMoved(object sender, EventArgs e)
		{
			followTargetWindow();
		}

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			// Stays at its place over the video area; not dragged.
		}
	}
}
