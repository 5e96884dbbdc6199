/*
 * Starts and ends the WPF application. The static constructor publishes the per-user data folder,
 * minus its version folder, in an environment variable before the logger is created. Startup
 * migrates settings, installs fatal-error handling and the window font, logs environment details
 * and starts the state machine that drives the UI. Settings changed at startup are written only by
 * the Save in onExit.
 */
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using log4net;
using RES.Models;
using static RES.Util;
using vc_cli;
using System;
using System.Windows;
using System.Windows.Media;
using AppUpdater;
using ConciergeApp.Properties;
using ConciergeApp.States;
using ConciergeApp.UI.Popups;
using ConciergeApp.Utility;
using System.Threading;

namespace ConciergeApp
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        private static readonly ILog log;

        private IAppContext appContext;
        private CComInitializer comInitializer = new CComInitializer();
        private Settings settings = Settings.Default;
        private StateMachine stateMachine;

        static App()
        {
            // ローカルユーザーのAppDataディレクトリを取得
            string path = System.Windows.Forms.Application.LocalUserAppDataPath;
            // 正規表現オブジェクトを作成
            var regex = new Regex(@"^(.+)\\[\d\.]+$");
            path = regex.Replace(path, "$1");
            Environment.SetEnvironmentVariable(Settings.Default.LocalUserAppDataPathWithoutVersion, path);

            log = LogManager.GetLogger(typeof(App));
        }

        void onStartup(object sender, StartupEventArgs e)
        {
            // When the flag is set, Upgrade copies the previous version's stored values. Clearing
            // the flag makes later starts skip this, and the auto-report counter restarts at a
            // full interval.
            if (settings.UpgradeSettings)
            {
                // バージョンアップ時
                if (log.IsInfoEnabled) log.InfoFormat("Upgrading settings from previous version.");
                settings.Upgrade();
                settings.UpgradeSettings = false;
                settings.SendReportAutoCount = settings.SendReportAutoInterval;
            }

            AppDomain.CurrentDomain.UnhandledException += handleUnhandledException;

            // The states close one window before opening the next, so only UIExitApplication ends the program.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;
            appContext = new AppContext();
            string timeDifferenceStr = string.Empty;
            try
            {
                string timeDifference = TimeZoneInfo.Local.BaseUtcOffset.ToString();
                if (TimeZoneInfo.Local.BaseUtcOffset > TimeSpan.Zero) timeDifferenceStr = "+";
                // Gives the standard-time offset without seconds: 09:00:00 becomes +09:00,
                // -05:00:00 keeps its own minus as -05:00, and zero gives 00:00. Any failure
                // leaves the text empty.
                timeDifferenceStr += timeDifference.Remove(timeDifference.LastIndexOf(":"));
            }
            catch (Exception) { }
            if (log.IsInfoEnabled) log.InfoFormat(
                "starting {0}, version={1} TimeDifference:{2}",
                appContext.AssemblyName.Name,
                appContext.AssemblyName.Version,
                timeDifferenceStr);

            appContext.LoginEmail = settings.LoginEmail;
            appContext.LoginPassword = settings.LoginPassword;

            // フォントの指定
            // Windows7 にインストールされている"MS UI Gothic"だと、アンチエイリアスがうまく動作せず表示が乱れる。
            // 回避策は、フォント設定を"Meiryo UI"にする。
            // Windows8から標準インストールされている"Meiryo UI"にした場合、該当する問題は発生しない。
            var fm = new FontFamily("Meiryo UI");
            var winstyle = new Style(typeof(Window));
            winstyle.Setters.Add(new Setter(Window.FontFamilyProperty, fm));
            // Overriding Window's default Style metadata gives this font to windows that set no
            // Style of their own.
            FrameworkElement.StyleProperty.OverrideMetadata(typeof(Window), new FrameworkPropertyMetadata(winstyle));

            stateMachine = new StateMachine(appContext);
            stateMachine.start();

            Loggers.IPBusinessLog.Info("Application Start");
            NetworkChange.NetworkAddressChanged += (object _s, EventArgs _e) =>
            {
                Loggers.IPBusinessLog.Info("OS Network Changed");
            };
            try
            {
                // A background thread keeps system-info logging from holding up startup or the
                // process. A failure to start it is ignored.
                new Thread(new ThreadStart(Loggers.SysBusinessLog.Info))
                {
                    Name = "SystemInfo Thread",
                    IsBackground = true,
                }.Start();
            }
            catch (Exception)
            { }

            // Hardware Override Info Logger
            Loggers.DirectXLog.Info();
        }

        /// <summary>
        /// Sign-in details are blanked unless RememberLoginAccount is on. Save then also persists
        /// the upgrade changes made in onStartup.
        /// </summary>
        void onExit(object sender, ExitEventArgs e)
        {
            // RememberLoginAccount 設定が無効時に保持している Login 情報を削除する
            if (!settings.RememberLoginAccount)
            {
                settings.LoginEmail = "";
                settings.LoginPassword = "";
            }

            settings.Save();
        }

        void handleUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (log.IsFatalEnabled)
            {
                Exception ex = e.ExceptionObject as Exception;
                // Only one level of InnerException is unwrapped. The logged message and stack come
                // from that cause, while the logged type stays the outer object's.
                if (ex != null && ex.InnerException != null)
                {
                    ex = ex.InnerException;
                }
                log.FatalFormat("{0}({1}): Source={2}\n{3}", e.ExceptionObject.GetType(), ex == null ? "" : ex.Message, ex.Source, ex.StackTrace);
            }
            MessageBox.Show(ConciergeApp.Properties.Resources.ErrorCommonFatalError,
                ConciergeApp.Properties.Resources.LabelCommonError,
                MessageBoxButton.OK,
                MessageBoxImage.Exclamation);
            // Environment.Exit ends the process with code 1 without a normal Application shutdown,
            // so settings are not saved on this path.
            Environment.Exit(1);
        }
    }
}
