using System.Windows;

namespace ConciergeApp.UI
{
	/// <summary>
	/// 会議への招待リストを開くボタン。会議映像の上の指定位置に重ねて表示する。
	/// </summary>
	public partial class JoinInvitationButtonWindow : OverlayWindow
	{
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(JoinInvitationButtonWindow));

		public JoinInvitationButtonWindow(IAppContext appContext)
			: base(appContext)
		{
			InitializeComponent();
		}

		/// <summary>
		/// 招待リストを開く。リストは閉じるときにこのボタンを戻す。
		/// </summary>
		private void onJoinInvitationListOpenButtonClicked(object sender, RoutedEventArgs e)
		{
			if (log.IsInfoEnabled)
				log.Info("JoinInvitationListOpen Button On Clicked");

			// The list takes this button's place over the same target and opens a new button again
			// when it closes.
			new JoinInvitationListWindow(AppContext).Show(target);
			Close();
		}
	}
}
