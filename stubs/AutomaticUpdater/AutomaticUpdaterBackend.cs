// Stand-in for wyDay.Controls, the outside update library that AppUpdater drives: a small
// working replacement with the members AppUpdater calls. The update description is a text file
// "update.txt" at the update path (a folder or a loopback URL): its first line is the version,
// its second the installer's file name beside it.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;

namespace wyDay.Controls
{
	public delegate void SuccessHandler(object sender, EventArgs e);

	public delegate void FailHandler(object sender, FailArgs e);

	public class FailArgs : EventArgs
	{
		public string ErrorMessage { get; set; }
	}

	public enum UpdateType
	{
		Automatic
	}

	public enum UpdateStepOn
	{
		Nothing,
		UpdateReadyToInstall
	}

	public class AutomaticUpdaterBackend
	{
		public const string DescriptionFile = "update.txt";

		public string GUID { get; set; }
		public UpdateType UpdateType { get; set; }
		public UpdateStepOn UpdateStepOn { get; private set; }
		public string wyUpdateCommandline { get; set; }

		public event EventHandler ReadyToBeInstalled;
		public event SuccessHandler UpdateSuccessful;
		public event SuccessHandler UpToDate;
		public event EventHandler Cancelled;
		public event FailHandler CheckingFailed;
		public event FailHandler DownloadingFailed;
		public event FailHandler ExtractingFailed;
		public event FailHandler UpdateFailed;
		public event EventHandler UpdateStepMismatch;
		public event EventHandler CloseAppNow;

		private string installerPath;

		public void Initialize()
		{
			UpdateStepOn = UpdateStepOn.Nothing;
		}

		public void AppLoaded()
		{
		}

		/// <summary>
		/// Checks on a worker thread, as the library does; the result comes back through the events.
		/// </summary>
		public void ForceCheckForUpdate()
		{
			new Thread(check) { IsBackground = true }.Start();
		}

		public void InstallNow()
		{
			Process.Start(new ProcessStartInfo(installerPath) { UseShellExecute = false });
		}

		private string argument(string name)
		{
			var match = Regex.Match(wyUpdateCommandline ?? "", "-" + name + "=\"([^\"]*)\"");
			return match.Success ? match.Groups[1].Value : null;
		}

		private WebClient createClient()
		{
			var client = new WebClient();
			var proxy = argument("proxy");
			if (proxy != null)
			{
				var webProxy = new WebProxy("http://" + proxy);
				if (argument("proxyu") != null)
				{
					webProxy.Credentials = new NetworkCredential(argument("proxyu"), argument("proxyp"));
				}
				client.Proxy = webProxy;
			}
			return client;
		}

		/// <summary>
		/// A file beside the update description: a loopback URL, or a folder read as a file URI.
		/// </summary>
		private string locate(string name)
		{
			var updatePath = argument("updatepath") ?? "";
			return updatePath.StartsWith("http", StringComparison.OrdinalIgnoreCase)
				? updatePath + "/" + name
				: new Uri(Path.Combine(Path.GetFullPath(updatePath), name)).AbsoluteUri;
		}

		private void check()
		{
			string[] description;
			try
			{
				using (var client = createClient())
				{
					description = client.DownloadString(locate(DescriptionFile))
						.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
				}
			}
			catch (Exception e)
			{
				CheckingFailed?.Invoke(this, new FailArgs { ErrorMessage = e.Message });
				return;
			}

			var running = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version;
			Version latest;
			if (description.Length < 2 || !Version.TryParse(description[0].Trim(), out latest))
			{
				CheckingFailed?.Invoke(this, new FailArgs { ErrorMessage = "invalid update description" });
				return;
			}
			if (latest <= running)
			{
				UpToDate?.Invoke(this, EventArgs.Empty);
				return;
			}

			try
			{
				var fileName = description[1].Trim();
				installerPath = Path.Combine(Path.GetTempPath(), GUID + "-" + latest + "-" + Path.GetFileName(fileName));
				var source = new Uri(locate(fileName));
				if (source.IsFile)
				{
					File.Copy(source.LocalPath, installerPath, true);
				}
				else
				{
					using (var client = createClient())
					{
						client.DownloadFile(source, installerPath);
					}
				}
			}
			catch (Exception e)
			{
				DownloadingFailed?.Invoke(this, new FailArgs { ErrorMessage = e.Message });
				return;
			}
			UpdateStepOn = UpdateStepOn.UpdateReadyToInstall;
			ReadyToBeInstalled?.Invoke(this, EventArgs.Empty);
		}
	}
}
