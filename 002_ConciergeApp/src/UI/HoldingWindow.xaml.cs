using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ConciergeApp.UI.Helper;
using static ConciergeApp.States.Event;

namespace ConciergeApp.UI
{
	/// <summary>
	/// ゲスト保留画面。会議映像の上に重ねて表示し、保留時間を数える。
	/// The video area is a native window, so this is a separate owned window laid over the grid
	/// rather than a child element of it.
	/// </summary>
	public partial class HoldingWindow : BaseWindow
	{
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(HoldingWindow));

		private readonly HoldingTimeObject holdingTimeObject = new HoldingTimeObject();

		private FrameworkElement target;

		public HoldingWindow(IAppContext appContext)
			: base(appContext, null)
		{
			InitializeComponent();
			DataContext = holdingTimeObject;
		}

		/// <summary>
		/// 指定グリッドの上に重ねて表示する。保留開始までは非表示のまま。
		/// </summary>
		/// <param name="target">重ねる領域</param>
		public void Show(Grid target)
		{
			this.target = target;
			Owner = Window.GetWindow(target);
			Owner.LocationChanged += onTargetMoved;
			target.SizeChanged += onTargetMoved;

			// Shown once so the window and JoinInvitationListBase get a screen position, then
			// hidden until holding starts.
			Show();
			followTargetWindow();
			Hide();
		}

		/// <summary>
		/// 重ねる領域の位置と大きさに合わせる
		/// </summary>
		public void followTargetWindow()
		{
			WindowLocationHelper.moveWindowToElement(this, target);
			Width = target.ActualWidth;
			Height = target.ActualHeight;
		}

		/// <summary>
		/// 保留時間の計測開始
		/// </summary>
		public void startHoldingTimer()
		{
			holdingTimeObject.Initialize();
			holdingTimeObject.Start();
		}

		private void onTargetMoved(object sender, EventArgs e)
		{
			followTargetWindow();
		}

		/// <summary>
		/// 保留解除ボタンクリック
		/// </summary>
		private void onEndHoldingButtonClicked(object sender, RoutedEventArgs e)
		{
			if (log.IsInfoEnabled)
				log.Info("HoldingWindow EndHolding Button On Clicked");

			holdingTimeObject.End();
			Visibility = Visibility.Hidden;
			AppContext.triggerEvent(EventType.UIEndHolding, null);
		}

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			// Stays over the video area; not dragged.
		}
	}
}
