using System;
using System.IO;
using System.Linq;
using System.Threading;
using win32;
using Xunit;

// The stand-in machine is shared, so these tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class DeviceListTests
{
	public DeviceListTests()
	{
		// Machine is static and shared, so each test starts from no devices.
		Machine.Clear();
	}

	[Fact]
	public void ListsNameEndpointsAndCamerasAndNumberDuplicates()
	{
		// No camera at all gives no enumerator, and an empty list.
		Assert.Empty(CDevice.getCameraList());
		Machine.Speakers.Add(new AudioEndpoint("{s1}", "Speaker"));
		Machine.Speakers.Add(new AudioEndpoint("{s2}", "Speaker"));
		Machine.Speakers.Add(new AudioEndpoint("{s3}", "Speaker"));
		Machine.Microphones.Add(new AudioEndpoint("{m1}", "Mic"));
		Machine.Cameras.Add(new Camera("Cam", @"\\?\usb#cam1"));
		Machine.Cameras.Add(new Camera("Cam", @"\\?\usb#cam2"));

		// The first of several same-named devices keeps the plain name, and the rest are numbered
		// from (1) in list order. Path carries the endpoint id.
		Assert.Equal(new[] { "Speaker:{s1}", "Speaker(1):{s2}", "Speaker(2):{s3}" },
			CDevice.getSpeakerList().Select(d => d.Name + ":" + d.Path));
		Assert.Equal(new[] { "Mic:{m1}" }, CDevice.getMicList().Select(d => d.Name + ":" + d.Path));
		Assert.Equal(new[] { @"Cam:\\?\usb#cam1", @"Cam(1):\\?\usb#cam2" },
			CDevice.getCameraList().Select(d => d.Name + ":" + d.Path));
	}
}

public class AudioPlayerTests : IDisposable
{
	private readonly string dir = Path.Combine(Path.GetTempPath(), "DeviceHelpers-tests-" + Guid.NewGuid().ToString("N"));

	public AudioPlayerTests()
	{
		Machine.Clear();
		Directory.CreateDirectory(dir);
	}

	public void Dispose()
	{
		Directory.Delete(dir, true);
	}

	/// <summary>An 8 kHz, 8-bit mono wave with a "LIST" chunk before its data.</summary>
	private string writeWave(byte[] samples)
	{
		string path = Path.Combine(dir, "ring.wav");
		using (BinaryWriter w = new BinaryWriter(File.Create(path)))
		{
			w.Write("RIFF".ToCharArray());
			// The RIFF size is the file length less 8: 4 + fmt (8+16) + LIST (8+3+1 pad) + data
			// (8+samples). For 1200 samples that is 1248.
			w.Write(4 + 8 + 16 + 8 + 3 + 1 + 8 + samples.Length);
			w.Write("WAVEfmt ".ToCharArray());
			w.Write(16);
			w.Write((short)1);
			w.Write((short)1);
			w.Write(8000);
			// The byte rate is 8000 Hz × 1 channel × 1 byte, with a block align of 1.
			w.Write(8000);
			w.Write((short)1);
			w.Write((short)8);
			w.Write("LIST".ToCharArray());
			// The odd chunk size of 3 is followed by a pad byte, so a reader must skip it to find
			// "data".
			w.Write(3);
			w.Write(new byte[] { 1, 2, 3, 0 });
			w.Write("data".ToCharArray());
			w.Write(samples.Length);
			w.Write(samples);
		}
		return path;
	}

	private static int count(byte[] data, byte[] part)
	{
		int n = 0;
		for (int i = 0; i + part.Length <= data.Length; i++)
		{
			int j = 0;
			while (j < part.Length && data[i + j] == part[j])
			{
				j++;
			}
			if (j == part.Length)
			{
				n++;
				// Together with the loop's i++, this jumps past the match, so only non-overlapping
				// copies are counted.
				i += j - 1;
			}
		}
		return n;
	}

	[Fact]
	public void PlayStreamsTheWaveRepeatedlyToTheNamedSpeakerUntilStop()
	{
		Machine.Speakers.Add(new AudioEndpoint("{a}", "Speaker"));
		Machine.Speakers.Add(new AudioEndpoint("{b}", "Speaker"));
		byte[] samples = Enumerable.Range(0, 1200).Select(i => (byte)(i * 7 % 251)).ToArray();
		CAudioPlayer player = new CAudioPlayer();

		// The setting holds the list's name: the second of two alike is "Speaker(1)".
		player.play(writeWave(samples), "Speaker(1)");

		Assert.True(player.IsPlay());
		SoundBuffer buffer = Machine.SoundBuffers.Single();
		Assert.Equal("{b}", buffer.Device.Id);
		// 0.5 s halves: the wave, a half of silence, then the wave again once a half is played.
		for (int i = 0; i < 300 && count(buffer.WrittenBytes(), samples) < 2; i++)
		{
			Thread.Sleep(10);
		}
		byte[] written = buffer.WrittenBytes();
		Assert.True(count(written, samples) >= 2);
		// The byte right after the first copy is 0x80, which is silence in 8-bit PCM.
		Assert.Equal(0x80, written[samples.Length]);

		player.stop();
		Assert.False(player.IsPlay());
		Assert.True(buffer.Released);
		Assert.False(buffer.Playing);
		int length = buffer.WrittenBytes().Length;
		// A second stop must be harmless. Waiting 600 ms, longer than one half, shows nothing more
		// is written.
		player.stop();
		Thread.Sleep(600);
		Assert.Equal(length, buffer.WrittenBytes().Length);
	}

	[Fact]
	public void FailuresThrowAndLeaveNothingPlaying()
	{
		CAudioPlayer player = new CAudioPlayer();
		string notWave = Path.Combine(dir, "text.wav");
		File.WriteAllText(notWave, "RIFF, but only text in it");
		Assert.Throws<CMMMSysException>(() => player.play(notWave, ""));
		Assert.Throws<CMMMSysException>(() => player.play(Path.Combine(dir, "missing.wav"), ""));

		// No output device at all.
		CAudioPlayerException ex = Assert.Throws<CAudioPlayerException>(() => player.play(writeWave(new byte[100]), ""));
		// HResult is an int, so the constant is cast unchecked.
		Assert.Equal(unchecked((int)0x88780078), ex.HResult);
		Assert.False(player.IsPlay());
		// Stop after a failed play does not throw.
		player.stop();
	}
}

public class ProxyAccountTests
{
	private class Proxy : CIEProxySetting
	{
		public Proxy(string host, int port, bool isIE7OrLater)
		{
			_host = host;
			_port = port;
			// The host and port are set before initializeAccount looks up the stored account.
			initializeAccount(isIE7OrLater);
		}
	}

	public ProxyAccountTests()
	{
		Machine.Clear();
	}

	[Fact]
	public void StoredAccountOfTheProxyIsTaken()
	{
		Machine.Credentials.Add(new Credential("Microsoft_WinInet_other:8080", "someone", "else"));
		// The target may go on past host:port, and a non-ASCII password reads back unchanged.
		// Another host's account is never taken.
		Machine.Credentials.Add(new Credential("Microsoft_WinInet_proxy.local:8080/realm", "user", "pässword"));

		Proxy proxy = new Proxy("proxy.local", 8080, true);

		Assert.Equal("user", proxy.userName);
		Assert.Equal("pässword", proxy.password);
	}

	[Fact]
	public void WithoutStoredAccountBothStayEmpty()
	{
		Machine.Credentials.Add(new Credential("Microsoft_WinInet_other:8080", "someone", "else"));

		Proxy proxy = new Proxy("proxy.local", 8080, true);
		Assert.Equal("", proxy.userName);
		Assert.Equal("", proxy.password);

		Machine.Credentials.Clear();
		// An empty credential store also gives empty strings rather than null.
		proxy = new Proxy("proxy.local", 8080, true);
		Assert.Equal("", proxy.userName);
		Assert.Equal("", proxy.password);
	}
}
