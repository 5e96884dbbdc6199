/*
 * Drives a wyDay AutomaticUpdaterBackend for a host application. The constructor stores the proxy
 * settings and the observer, sets up the backend with the GUID and automatic update type, wires
 * its events and initializes it. update() then builds the wyUpdate command line and forces a
 * check. Failed checks or downloads make the observer show an error and exit, a ready update is
 * installed before the observer exits the app, and the other events are only logged.
 */
using System;
using log4net;
using System.Diagnostics;
using System.Threading;

namespace AppUpdater
{
	/// <summary>
	/// Callbacks the updater uses to end the host app: showErrorAndExit after a failed check or
	/// download, exitApp once installation has been started.
	/// </summary>
	public interface IUpdater
	{
		void showErrorAndExit();
		void exitApp();
	}

	public class Updater
	{
		private static readonly ILog log = LogManager.GetLogger(typeof(Updater));

		/// <summary>
		/// Static, so every new Updater replaces the backend shared by all instances.
		/// </summary>
		public static wyDay.Controls.AutomaticUpdaterBackend auBackend;

		IUpdater viewObserver = null;

		bool isProxyEnabled = false;
		bool isProxyAuthEnabled = false;
		string proxyHost;
		string proxyPassword;
		int proxyPort;
		string proxyUsername;

		public Updater(string guid, IUpdater viewObserver,
			bool isProxyEnabled, bool isProxyAuthEnabled, string proxyHost, string proxyPassword, int proxyPort, string proxyUsername)
		{
			this.viewObserver = viewObserver;

			this.isProxyEnabled = isProxyEnabled;
			this.isProxyAuthEnabled = isProxyAuthEnabled;
			this.proxyHost = proxyHost;
			this.proxyPassword = proxyPassword;
			this.proxyPort = proxyPort;
			this.proxyUsername = proxyUsername;

			// Setup Automatic Updater object
			auBackend = new wyDay.Controls.AutomaticUpdaterBackend();
			auBackend.GUID = guid;
			auBackend.UpdateType = wyDay.Controls.UpdateType.Automatic;

			// Register Event Handlers
			auBackend.ReadyToBeInstalled += new EventHandler(auBackend_ReadyToBeInstalled);
			auBackend.UpdateSuccessful += new wyDay.Controls.SuccessHandler(auBackend_UpdateSuccessful);
			auBackend.UpToDate += new wyDay.Controls.SuccessHandler(auBackend_UpToDate);
			auBackend.Cancelled += new EventHandler(auBackend_Cancelled);
			auBackend.CheckingFailed += new wyDay.Controls.FailHandler(auBackend_CheckingFailed);
			auBackend.DownloadingFailed += new wyDay.Controls.FailHandler(auBackend_DownloadingFailed);
			auBackend.ExtractingFailed += new wyDay.Controls.FailHandler(auBackend_ExtractingFailed);
			auBackend.UpdateFailed += new wyDay.Controls.FailHandler(auBackend_UpdateFailed);
			auBackend.UpdateStepMismatch += new EventHandler(auBackend_UpdateStepMismatch);
			auBackend.CloseAppNow += new EventHandler(auBackend_CloseAppNow);

			// Runs in the constructor, so the backend is set up before update() can force a check.
			auBackend.Initialize();
			auBackend.AppLoaded();
		}

		private void auBackend_UpdateStepMismatch(object sender, EventArgs e)
		{
			log.Warn("update step mismatch");
		}

		private void auBackend_UpdateFailed(object sender, wyDay.Controls.FailArgs e)
		{
			log.WarnFormat("update fails to install. reason: {0}", e.ErrorMessage);
		}

		private void auBackend_ExtractingFailed(object sender, wyDay.Controls.FailArgs e)
		{
			log.WarnFormat("update fails to extract. reason: {0}", e.ErrorMessage);
		}

		private void auBackend_DownloadingFailed(object sender, wyDay.Controls.FailArgs e)
		{
			log.InfoFormat("update fails to download. reason: {0}", e.ErrorMessage);
			// Unlike extract or install failures, which are only logged, a download failure ends
			// the app through the observer.
			viewObserver.showErrorAndExit();
		}

		private void auBackend_CheckingFailed(object sender, wyDay.Controls.FailArgs e)
		{
			log.InfoFormat("checking for updates fails. reason: {0}", e.ErrorMessage);
			viewObserver.showErrorAndExit();
		}

		private void auBackend_UpToDate(object sender, EventArgs e)
		{
			log.Warn("latest version is already installed");
		}

		private void auBackend_Cancelled(object sender, EventArgs e)
		{
			log.Warn("checking or updating is cancelled.");
		}

		public void update(string updaterUri)
		{
			log.InfoFormat("update called. url:{0}", updaterUri);

			// Example: proxy on, auth off, host h, port 8080, uri "a/b/" gives -proxy="h:8080"
			// -updatepath="a/b"; with the proxy off the result starts with a space.
			var cmdLine = "";
			if (isProxyEnabled)
			{
				cmdLine += string.Format("-proxy=\"{0}:{1}\"", proxyHost, proxyPort);

				if (isProxyAuthEnabled)
				{
					cmdLine += string.Format(" -proxyu=\"{0}\" -proxyp=\"{1}\"", proxyUsername, proxyPassword);
				}
			}
			cmdLine += string.Format(" -updatepath=\"{0}\"", updaterUri.TrimEnd('/'));

			// The -proxyp segment exists only when both flags are set, so only then is the exact
			// password segment replaced before logging.
			var logCmdLine = (isProxyEnabled && isProxyAuthEnabled)
				? cmdLine.Replace(string.Format("-proxyp=\"{0}\"", proxyPassword), "-proxyp=\"****\"")
				: cmdLine;
			log.Info("update command line : " + logCmdLine);
			auBackend.wyUpdateCommandline = cmdLine;

			auBackend.ForceCheckForUpdate();
		}

		private void auBackend_ReadyToBeInstalled(object sender, EventArgs e)
		{
			// Installs only in the UpdateReadyToInstall step; in any other step the event is only
			// logged.
			if (auBackend.UpdateStepOn == wyDay.Controls.UpdateStepOn.UpdateReadyToInstall)
			{
				log.Info("update is ready to be installed.");
				auBackend.InstallNow();
				// Waits one second after InstallNow before the observer exits the app.
				Thread.Sleep(1000);
				viewObserver.exitApp();
			}
			else
			{
				log.Warn("update is ready, but it is not installable. : " + auBackend.UpdateStepOn);
			}
		}

		private void auBackend_UpdateSuccessful(object sender, EventArgs e)
		{
			log.Warn("update successfully. but app should not call this log.");
		}

		private void auBackend_CloseAppNow(object sender, EventArgs e)
		{
			log.Warn("CloseAppNow is executed");
		}
	}

}
