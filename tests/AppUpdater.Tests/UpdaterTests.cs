using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using AppUpdater;
using log4net.Appender;
using log4net.Config;
using Xunit;

namespace AppUpdater.Tests
{
	public class UpdaterTests : IDisposable
	{
		/// <summary>
		/// Records which way the updater left, so the test thread can wait on it with a timeout.
		/// </summary>
		class Host : IUpdater
		{
			public readonly ManualResetEvent Exited = new ManualResetEvent(false);
			public readonly ManualResetEvent Failed = new ManualResetEvent(false);
			public void exitApp() { Exited.Set(); }
			public void showErrorAndExit() { Failed.Set(); }
		}

		/// <summary>
		/// xUnit builds a new instance for each test, so each test gets its own folder, and Dispose
		/// deletes it.
		/// </summary>
		readonly string folder = Path.Combine(Path.GetTempPath(), "updater-" + Guid.NewGuid().ToString("N"));

		public UpdaterTests()
		{
			Directory.CreateDirectory(folder);
		}

		public void Dispose()
		{
			Directory.Delete(folder, true);
		}

		[Fact]
		public void NewerVersionIsFetchedInstalledAndTheHostAskedToExit()
		{
			var marker = Path.Combine(folder, "installed");
			var installer = Path.Combine(folder, "setup.sh");
			File.WriteAllText(installer, "#!/bin/sh\ntouch '" + marker + "'\n");
			// The script only runs as an executable, so this test needs a system with chmod and
			// sh.
			Process.Start("chmod", "+x " + installer).WaitForExit();
			File.WriteAllText(Path.Combine(folder, "update.txt"), "999.0.0.0\nsetup.sh\n");
			var host = new Host();

			new Updater("test.guid", host, false, false, null, null, 0, null).update(folder + "/");
			Assert.True(host.Exited.WaitOne(10000));
			// The installer may still be running after the host is told to exit, so poll for up to
			// 5 s (50 × 100 ms).
			for (int i = 0; i < 50 && !File.Exists(marker); i++) Thread.Sleep(100);
			Assert.True(File.Exists(marker));
			Assert.False(host.Failed.WaitOne(0));
		}

		[Fact]
		public void MissingUpdatePathReportsFailure()
		{
			var host = new Host();
			new Updater("test.guid", host, false, false, null, null, 0, null).update(Path.Combine(folder, "none"));
			Assert.True(host.Failed.WaitOne(10000));
			Assert.False(host.Exited.WaitOne(0));
		}

		[Fact]
		public void ProxyArgumentsAreSetAndThePasswordMaskedInTheLog()
		{
			var memory = new MemoryAppender();
			BasicConfigurator.Configure(memory);
			var host = new Host();

			new Updater("test.guid", host, true, true, "proxy.local", "secret", 8080, "user").update(Path.Combine(folder, "none") + "/");
			host.Failed.WaitOne(10000);

			// The command line has no leading space, so one is added to match. The trailing "/" of
			// the path is dropped from -updatepath.
			Assert.Equal(" -proxy=\"proxy.local:8080\" -proxyu=\"user\" -proxyp=\"secret\" -updatepath=\"" + Path.Combine(folder, "none") + "\"",
				" " + Updater.auBackend.wyUpdateCommandline);
			var logged = Array.Find(memory.GetEvents(), e => e.RenderedMessage.StartsWith("update command line"));
			Assert.Contains("-proxyp=\"****\"", logged.RenderedMessage);
			Assert.DoesNotContain("secret", logged.RenderedMessage);
		}
	}
}
