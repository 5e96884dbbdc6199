using System.Windows;
using log4net;
using ConciergeApp.States;
using ConciergeApp.UI;
using vc_cli;

namespace ConciergeApp
{
	/// <summary>
	/// スキル確認ウィンドウ。自分のスキルを見せ、開始（UIDoCheck）かログアウト（UIDoLogout）を発行する。
	/// </summary>
	public partial class CheckSkillWindow : BaseWindow
	{
		private static readonly ILog log = LogManager.GetLogger(typeof(CheckSkillWindow));

		/// <param name="isReconfirm">ログイン後の確認ではなく、待ち受け中に確認し直すとき true</param>
		/// <param name="presence">確認している間のプレゼンス</param>
		public CheckSkillWindow(IAppContext appContext, bool isReconfirm, Session.PresenceStateType presence)
			: base(appContext, null)
		{
			InitializeComponent();
			if (isReconfirm) Title += " (re-confirm)";
			// ContactManager must exist, so this window is only opened after login.
			UserNameText.Text = appContext.ContactManager.SelfContact.DisplayName;
			SkillListBox.ItemsSource = appContext.ContactManager.SelfContact.Skills;
			// Setting the presence sends it to the session at once.
			appContext.CurrentPresenceType = presence;
		}

		private void onCheckButtonClick(object sender, RoutedEventArgs e)
		{
			if (log.IsInfoEnabled) log.Info("CheckSkillWindow Check Button On Click");
			// Disabled before the event is sent, so a second click cannot send it again.
			IsEnabled = false;
			AppContext.triggerEvent(Event.EventType.UIDoCheck);
		}

		private void onLogoutButtonClick(object sender, RoutedEventArgs e)
		{
			if (log.IsInfoEnabled) log.Info("CheckSkillWindow Logout Button On Click");
			IsEnabled = false;
			AppContext.triggerEvent(Event.EventType.UIDoLogout);
		}
	}
}
