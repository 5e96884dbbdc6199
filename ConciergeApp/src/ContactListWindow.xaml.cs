using System.Windows;
using log4net;
using ConciergeApp.States;
using ConciergeApp.UI;
using ConciergeApp.UI.Popups;
using ConciergeApp.Utility;

namespace ConciergeApp
{
	/// <summary>
	/// 待ち受けウィンドウ。連絡先とプレゼンスを表示し、待ち受けの切り替え（UIToggleStandby）、
	/// 連絡先への発信（UISendCallByAppoint）、同僚の会議への参加（UIJoinConference）、ログアウト（UIDoLogout）を発行する。
	/// </summary>
	public partial class ContactListWindow : BaseWindow
	{
		private static readonly ILog log = LogManager.GetLogger(typeof(ContactListWindow));

		/// <summary>着信を受ける状態かどうか（ボタンで切り替える）</summary>
		public bool Acceptable { get; set; }

		/// <summary>このウィンドウを親にして開いているポップアップ（なければnull）</summary>
		public PopupWindow Popup { get; set; }

		public ContactListWindow(IAppContext appContext, bool acceptable)
			: base(appContext, null)
		{
			// Set, together with DataContext, before InitializeComponent, so the bindings see them
			// when they are built.
			Acceptable = acceptable;
			DataContext = this;
			InitializeComponent();
			SelfNameText.Text = appContext.ContactManager.SelfContact.DisplayName;
			// Checking the radio raises its Checked handler, so the guest list is chosen when the
			// window opens.
			GuestRadio.IsChecked = true;
		}

		private IContact SelectedContact
		{
			get { return ContactListBox.SelectedItem as IContact; }
		}

		private void onAcceptableButtonClick(object sender, RoutedEventArgs e)
		{
			// This logs the value from before the toggle; this handler does not change it.
			if (log.IsInfoEnabled) log.InfoFormat("ContactListWindow Acceptable Button On Click. Acceptable:{0}", Acceptable);
			AppContext.triggerEvent(Event.EventType.UIToggleStandby);
		}

		private void onListTypeChecked(object sender, RoutedEventArgs e)
		{
			// Any sender that is not one of the concierge radios selects the guest list.
			ContactManager.ViewContactListType type = ContactManager.ViewContactListType.Guest;
			if (sender == ConciergeAvailableRadio) type = ContactManager.ViewContactListType.ConciergeAvailable;
			else if (sender == ConciergeChatRadio) type = ContactManager.ViewContactListType.ConciergeChat;
			// The type is stored first, so that changeViewContactList builds the list for it.
			AppContext.ContactManager.updateViewContactListType(type);
			AppContext.ContactManager.changeViewContactList();
		}

		private void onShowOnlyAvailableClick(object sender, RoutedEventArgs e)
		{
			// An indeterminate check box counts as unchecked.
			AppContext.ContactManager.updateIsShowOnlyAvailable(ShowOnlyAvailableCheckBox.IsChecked == true);
			AppContext.ContactManager.changeViewContactList();
		}

		private void onCallButtonClick(object sender, RoutedEventArgs e)
		{
			IContact contact = SelectedContact;
			// Nothing happens without a selected contact.
			if (contact == null) return;
			if (log.IsInfoEnabled) log.InfoFormat("ContactListWindow Call Button On Click. contactId={0}", contact.getCid());
			AppContext.triggerEvent(new UISendCallByAppointEvent(contact.getCid()));
		}

		private void onJoinButtonClick(object sender, RoutedEventArgs e)
		{
			IContact contact = SelectedContact;
			if (contact == null) return;
			if (log.IsInfoEnabled) log.InfoFormat("ContactListWindow Join Button On Click. contactId={0}", contact.getCid());
			AppContext.triggerEvent(new UIJoinConferenceEvent(contact.getCid()));
		}

		private void onLogoutButtonClick(object sender, RoutedEventArgs e)
		{
			if (log.IsInfoEnabled) log.Info("ContactListWindow Logout Button On Click");
			AppContext.triggerEvent(Event.EventType.UIDoLogout);
		}

		private void onAboutButtonClick(object sender, RoutedEventArgs e)
		{
			new AboutVidyoWindow(AppContext, this).ShowDialog();
		}
	}
}
