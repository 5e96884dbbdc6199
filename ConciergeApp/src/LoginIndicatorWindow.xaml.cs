using ConciergeApp.UI;
using ConciergeApp.UI.Popups;

namespace ConciergeApp
{
	/// <summary>
	/// ログイン中の表示。サインイン・更新の間だけ開いている。
	/// </summary>
	public partial class LoginIndicatorWindow : BaseWindow
	{
		public LoginIndicatorWindow(IAppContext appContext)
			: base(appContext, null)
		{
			InitializeComponent();
		}

		/// <summary>
		/// 表示するメッセージ
		/// </summary>
		public string Message
		{
			get { return MessageText.Text; }
			set { MessageText.Text = value; }
		}

		/// <summary>
		/// 更新の失敗を知らせる。ボタンの文言は次の動作（再試行・キャンセル・OK）を表す。
		/// </summary>
		public void showUpdateFailedDialog(string message, string buttonLabel)
		{
			// Blocks until the popup is closed. Its result is ignored, so the button only closes
			// it.
			AppContext.showPopupOK(this, message, Properties.Resources.LabelCommonError, buttonLabel, IconType.Error);
		}
	}
}
