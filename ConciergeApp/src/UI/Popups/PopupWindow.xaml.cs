using System.Windows;

namespace ConciergeApp.UI.Popups
{
	/// <summary>
	/// The popup dialog behind IAppContext's show* calls. ShowDialog returns true for OK and
	/// false for Cancel; Command, when set, is called for the button pressed.
	/// </summary>
	public partial class PopupWindow : BaseWindow
	{
		public PopupWindow(IAppContext appContext, Window owner, PopupType popupType, string message, string caption,
			string okLabel, string cancelLabel, IconType iconType)
			: base(appContext, owner)
		{
			InitializeComponent();
			if (owner == null) WindowStartupLocation = WindowStartupLocation.CenterScreen;

			Title = caption;
			MessageText.Text = message;
			OkButton.Content = okLabel;
			CancelButton.Content = cancelLabel;
			CancelButton.Visibility = (popupType == PopupType.OKCancel) ? Visibility.Visible : Visibility.Collapsed;
			IconText.Text = getIconText(iconType);
		}

		/// <summary>
		/// OK・キャンセル押下時のコールバック
		/// </summary>
		public showDialogCommand Command { get; set; }

		/// <summary>
		/// OK・キャンセルで閉じる（閉じるボタンは使わない）
		/// </summary>
		protected override bool IsCloseButtonEnabled
		{
			get { return false; }
		}

		private static string getIconText(IconType iconType)
		{
			switch (iconType)
			{
				case IconType.Information: return "i";
				case IconType.Warning: return "!";
				case IconType.Error: return "\u00d7";
				case IconType.Progress: return "\u2026";
				default: return "";
			}
		}

		private void onOkButtonClick(object sender, RoutedEventArgs e)
		{
			if (Command != null && Command.OnOk != null) Command.OnOk();
			DialogResult = true;
		}

		private void onCancelButtonClick(object sender, RoutedEventArgs e)
		{
			if (Command != null && Command.OnCanceled != null) Command.OnCanceled();
			DialogResult = false;
		}
	}
}
