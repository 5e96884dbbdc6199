using System.Windows;
using System.Windows.Controls;
using static ConciergeApp.States.Event;

namespace ConciergeApp.UI
{
	/// <summary>
	/// ゲスト保留画面。会議映像の上に重ねて表示し、保留時間を数える。
	/// </summary>
	public partial class HoldingWindow : OverlayWindow
	{
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(HoldingWindow));

		private readonly HoldingTimeObject holdingTimeObject = new HoldingTimeObject();

		public HoldingWindow(IAppContext appContext)
			: base(appContext)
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
			// Shown once so the window and JoinInvitationListBase get a screen position, then
			// hidden until holding starts.
			base.Show(target);
			Hide();
		}

		/// <summary>
		/// 重ねる領域の位置と大きさに合わせる
		/// </summary>
		public override void followTargetWindow()
		{
			base.followTargetWindow();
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
	}
}
