// Stand-in for the Windows machine behind DeviceHelpers' native calls: the audio endpoints, cameras and
// stored credentials that the OS would report, set by a test or try, and what the stand-in's
// sound output was given. Nothing here reaches real hardware.
using System;
using System.Collections.Generic;
using System.IO;

namespace win32
{
	/// <summary>An audio endpoint: its endpoint id and friendly name.</summary>
	public class AudioEndpoint
	{
		public readonly string Id;
		public readonly string Name;
		/// <summary>The DirectSound device guid of an output endpoint.</summary>
		public readonly Guid Guid = Guid.NewGuid();

		public AudioEndpoint(string id, string name)
		{
			Id = id;
			Name = name;
		}
	}

	/// <summary>A video input device: its friendly name and device path.</summary>
	public class Camera
	{
		public readonly string Name;
		public readonly string Path;

		public Camera(string name, string path)
		{
			Name = name;
			Path = path;
		}
	}

	/// <summary>A generic credential of the credential store.</summary>
	public class Credential
	{
		public readonly string Target;
		public readonly string UserName;
		public readonly string Password;

		public Credential(string target, string userName, string password)
		{
			Target = target;
			UserName = userName;
			Password = password;
		}
	}

	/// <summary>
	/// A sound buffer handed out by the stand-in DirectSound. Every region unlocked after writing
	/// is appended to Written; while playing, the play cursor moves at the format's byte rate.
	/// </summary>
	public class SoundBuffer
	{
		public AudioEndpoint Device;
		public int BufferBytes;
		public int AvgBytesPerSec;
		public readonly MemoryStream Written = new MemoryStream();
		public bool Playing;
		public bool Released;

		public byte[] WrittenBytes()
		{
			lock (this)
			{
				return Written.ToArray();
			}
		}
	}

	public static class Machine
	{
		public static readonly List<AudioEndpoint> Speakers = new List<AudioEndpoint>();
		public static readonly List<AudioEndpoint> Microphones = new List<AudioEndpoint>();
		public static readonly List<Camera> Cameras = new List<Camera>();
		public static readonly List<Credential> Credentials = new List<Credential>();
		/// <summary>Every sound buffer created, the latest last.</summary>
		public static readonly List<SoundBuffer> SoundBuffers = new List<SoundBuffer>();

		/// <summary>Forgets every device, credential and buffer.</summary>
		public static void Clear()
		{
			Speakers.Clear();
			Microphones.Clear();
			Cameras.Clear();
			Credentials.Clear();
			SoundBuffers.Clear();
		}
	}
}
