using System.Windows;
using log4net;
using ConciergeApp.States;
using ConciergeApp.UI;

namespace ConciergeApp
{
	/// <summary>
	/// ログインウィンドウ。メールアドレス・パスワード・プロキシを入力させ、UIDoLogin を発行する。
	/// </summary>
	public partial class LoginWindow : BaseWindow
	{
		private static readonly ILog log = LogManager.GetLogger(typeof(LoginWindow));

		/// <summary>画面で編集するプロキシ設定（ログイン時に保存）</summary>
		public IProxySetting ProxySetting { get; private set; }

		/// <param name="password">前回のパスワード（復号済み）</param>
		/// <param name="errorOtherApplication">他のアプリでログインされたため戻ってきたとき true</param>
		public LoginWindow(IAppContext appContext, string password, bool errorOtherApplication)
			: base(appContext, null)
		{
			// This is the context's own object. Reload drops edits that were not saved on an
			// earlier visit to this window.
			ProxySetting = appContext.ProxySetting;
			ProxySetting.Reload();
			// DataContext is set before InitializeComponent, so the bindings see ProxySetting when
			// they are built.
			DataContext = this;
			InitializeComponent();

			EmailTextBox.Text = appContext.LoginEmail;
			PasswordBox.Password = password;
			ProxyPasswordBox.Password = ProxySetting.Password;
			// Any other type is shown as no proxy.
			switch (ProxySetting.Type)
			{
				case ProxyType.Manual: ProxyManualRadio.IsChecked = true; break;
				case ProxyType.UseIeSetting: ProxyIeRadio.IsChecked = true; break;
				default: ProxyNoneRadio.IsChecked = true; break;
			}
			if (errorOtherApplication)
			{
				ErrorMessageText.Text = Properties.Resources.ErrorCommonLoginConflict;
				ErrorMessageText.Visibility = Visibility.Visible;
			}
		}

		private void onProxyTypeChecked(object sender, RoutedEventArgs e)
		{
			if (sender == ProxyManualRadio) ProxySetting.Type = ProxyType.Manual;
			else if (sender == ProxyIeRadio) ProxySetting.Type = ProxyType.UseIeSetting;
			else ProxySetting.Type = ProxyType.None;
		}

		private void onLoginButtonClick(object sender, RoutedEventArgs e)
		{
			if (log.IsInfoEnabled) log.Info("LoginWindow Login Button On Click");
			// PasswordBox does not bind its password, so it is copied by hand before saving.
			ProxySetting.Password = ProxyPasswordBox.Password;
			ProxySetting.Save();
			// Disabled so a second click cannot start another login.
			IsEnabled = false;
			AppContext.triggerEvent(new UIDoLoginEvent(null, EmailTextBox.Text, PasswordBox.Password));
		}
	}
}
