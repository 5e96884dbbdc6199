using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ConciergeApp.States;
using static ConciergeApp.States.Event;

namespace ConciergeApp.UI.Popups
{
	/// <summary>
	/// 画面シェア対象の一覧（画面全体、開いているウィンドウ、手書きキャンバス、シェア終了）
	/// </summary>
	public partial class ShareScreenListPopup : ListPopup
	{
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(ShareScreenListPopup));

		public ShareScreenListPopup(IAppContext appContext, IConferenceAttributes confAttributes)
		{
			InitializeComponent();
			this.appContext = appContext;

			// Each other program's main window can be shared; its id is the window handle.
			int currentProcessId = Process.GetCurrentProcess().Id;
			// Window rows go just before the canvas item, and index++ keeps them in the order
			// GetProcesses returns.
			int index = ShareScreenListBox.Items.IndexOf(DigitalCanvasItem);
			foreach (Process process in Process.GetProcesses())
			{
				// Skips this application, processes without a main window, and windows with no
				// title, which would show as blank rows.
				if (process.Id == currentProcessId || process.MainWindowHandle == IntPtr.Zero || String.IsNullOrEmpty(process.MainWindowTitle))
					continue;
				ShareScreenListBox.Items.Insert(index++, new ListBoxItem { Content = process.MainWindowTitle, Tag = process.MainWindowHandle.ToString() });
			}

			// The hand-writing canvas can be shared only while it is open.
			if (!Application.Current.Windows.OfType<DigitalCanvas.DigitalCanvas>().Any())
				DigitalCanvasItem.Visibility = Visibility.Collapsed;
			// Ending is offered only while this side is sharing.
			if (!confAttributes.IsScreenSharing)
				EndSharingItem.Visibility = Visibility.Collapsed;
		}

		protected override bool select(object selected)
		{
			ListBoxItem item = (ListBoxItem)selected;
			if (log.IsInfoEnabled)
				log.InfoFormat("ShareScreenList selected: {0}", item.Content);

			// The fixed items are matched by reference. Any other row is a window whose Tag holds
			// its handle as decimal text.
			if (item == ScreenItem)
				appContext.triggerEvent(new UIStartScreenSharingEvent());
			else if (item == DigitalCanvasItem)
				appContext.triggerEvent(EventType.UIStartShareDigitalCanvas, null);
			else if (item == EndSharingItem)
				appContext.triggerEvent(EventType.UIEndScreenSharing, null);
			else
				appContext.triggerEvent(new UIStartScreenSharingEvent((string)item.Tag));
			return true;
		}
	}
}
