using System;
using System.Windows;
using System.Windows.Input;
using ConciergeApp.UI.Helper;

namespace ConciergeApp.UI
{
	/// <summary>
	/// 会議への招待リストを開くボタン。会議映像の上の指定位置に重ねて表示する。
	/// </summary>
	public partial class JoinInvitationButtonWindow : BaseWindow
	{
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(JoinInvitationButtonWindow));

		private FrameworkElement target;

		public JoinInvitationButtonWindow(IAppContext appContext)
			: base(appContext, null)
		{
			InitializeComponent();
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
		public void followTargetWindow()
		{
			WindowLocationHelper.moveWindowToElement(this, target);
		}

		private void onTargetMoved(object sender, EventArgs e)
		{
			followTargetWindow();
		}

		/// <summary>
		/// 招待リストを開く。リストは閉じるときにこのボタンを戻す。
		/// </summary>
		private void onJoinInvitationListOpenButtonClicked(object sender, RoutedEventArgs e)
		{
			if (log.IsInfoEnabled)
				log.Info("JoinInvitationListOpen Button On Clicked");

			new JoinInvitationListWindow(AppContext).Show(target);
			Close();
		}

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			// Stays at its place over the video area; not dragged.
		}
	}
}
