/*
 * An owned window built on BaseWindow: the constructor loads its XAML and sets the owner, and the
 * OK handler logs, closes the window through BaseWindow.Close, which hides Window.Close, and logs
 * again. Being owned, its system-menu close item is not greyed.
 */
using static ConciergeApp.Loggers;
using ConciergeApp.States;
using static ConciergeApp.States.Event;
using System.Windows;
using System.Windows.Controls;
using System.Security.Cryptography;

namespace ConciergeApp.UI
{
	public partial class AboutVidyoWindow : BaseWindow
	{
		public AboutVidyoWindow(IAppContext appContext, Window owner)
			: base(appContext, owner)
		{
			InitializeComponent();

			Owner = owner;
		}

		/// <summary>
		/// OKボタンクリックイベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void onOkButtonClick(object sender, RoutedEventArgs e)
		{
			if (log.IsInfoEnabled) { log.Info("AboutVidyoWindow OK Button On Click"); };
			this.Close();
			if (log.IsInfoEnabled) { log.Info("AboutVidyoWindow Window Close"); };
		}

		static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(AboutVidyoWindow));
	}
}
