using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ConciergeApp.Utility;
using static ConciergeApp.States.Event;

namespace ConciergeApp.UI
{
	/// <summary>
	/// 会議に招待できる同僚の一覧。招待と招待取消を通知し、応答のない招待はタイマーで取り消す。
	/// </summary>
	public partial class JoinInvitationListWindow : OverlayWindow
	{
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(JoinInvitationListWindow));

		/// <summary>
		/// 招待中の連絡先ID。招待タイマーと同じく、一覧を閉じても残る。
		/// </summary>
		private static readonly HashSet<string> invitingContactIds = new HashSet<string>();

		/// <summary>
		/// 一覧の1行
		/// </summary>
		public class InvitationItem
		{
			public IContact Contact { get; set; }
			public bool IsInviting { get; set; }
		}

		public JoinInvitationListWindow(IAppContext appContext)
			: base(appContext)
		{
			InitializeComponent();
			// Built at each opening. No contact listener is added: removing one would also stop the
			// contact manager's presence updates for the whole application.
			refreshList();
		}

		/// <summary>
		/// 対応可能な同僚と招待中の相手を並べ直す
		/// </summary>
		private void refreshList()
		{
			// A contact stays listed while invited even after leaving the available state, so its
			// invitation can still be cancelled.
			JoinInvitationListBox.ItemsSource = AppContext.ContactManager.ContactList
				.Where(contact => contact.getAppType() == AppType.Concierge
					&& (contact.getPresenceType() == vc_cli.Session.PresenceStateType.PRESENCE_AVAILABLE || invitingContactIds.Contains(contact.getCid())))
				.Select(contact => new InvitationItem { Contact = contact, IsInviting = invitingContactIds.Contains(contact.getCid()) })
				.ToList();
		}

		/// <summary>
		/// 招待・招待取消ボタンクリック
		/// </summary>
		private void onInvitationButtonClicked(object sender, RoutedEventArgs e)
		{
			InvitationItem item = (InvitationItem)((FrameworkElement)sender).DataContext;
			string contactId = item.Contact.getCid();
			if (item.IsInviting)
			{
				if (log.IsInfoEnabled)
					log.InfoFormat("JoinInvitation Cancel Button On Clicked. contactId={0}", contactId);
				cancelInvitation(AppContext, contactId);
			}
			else
			{
				if (log.IsInfoEnabled)
					log.InfoFormat("JoinInvitation Button On Clicked. contactId={0}", contactId);
				// This branch runs only for rows not already inviting, so the same id is never
				// added twice.
				invitingContactIds.Add(contactId);
				AppContext.triggerEvent(EventType.UIJoinInvitation, contactId);

				// An invitation left unanswered for the service response time is cancelled.
				IAppContext appContext = AppContext;
				// The callback captures the context and id, not this window, because the timer can
				// fire after the list has closed or been reopened.
				TimerManager.startTimerWithKey(TimerType.JoinInvitation, contactId, Settings.ServiceResponseTimeout,
					(object _s, EventArgs _e) => cancelInvitation(appContext, contactId));
			}
			refreshList();
		}

		/// <summary>
		/// 招待を取り消す
		/// </summary>
		private static void cancelInvitation(IAppContext appContext, string contactId)
		{
			TimerManager.stopTimerWithKey(TimerType.JoinInvitation, contactId);
			// The cancel event is sent only while the id is still inviting, so a timeout after a
			// manual cancel, or a repeated cancel, sends nothing.
			if (invitingContactIds.Remove(contactId))
			{
				appContext.triggerEvent(EventType.UIJoinInvitationCancel, contactId);
			}
			// The window that opened the invitation may be gone, so whichever list is open now, if
			// any, is refreshed.
			JoinInvitationListWindow window = Application.Current.Windows.OfType<JoinInvitationListWindow>().FirstOrDefault();
			if (window != null)
				window.refreshList();
		}

		/// <summary>
		/// 一覧を閉じて招待ボタンに戻す
		/// </summary>
		private void onCloseButtonClicked(object sender, RoutedEventArgs e)
		{
			JoinInvitationButtonWindow buttonWindow = new JoinInvitationButtonWindow(AppContext);
			buttonWindow.Show(target);
			Close();
		}
	}
}
