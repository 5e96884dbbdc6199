// Stand-in for the Windows OS and device APIs that DeviceHelpers' native half calls: COM set-up, Win32
// windows, audio endpoint enumeration, DirectSound output, DirectShow capture and video window,
// the credential store and mmio file reading. Compiled into DeviceHelpers as the rest of its Module1.
// Devices and credentials come from win32.Machine; the sound output takes what is written to its
// buffer and plays it nowhere, moving its play cursor at the format's byte rate.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32.SafeHandles;
using win32;

/// <summary>
/// Each handle wraps a managed object, and Release, DestroyWindow or mmioClose frees it. Play
/// starts a 10 ms timer that advances a buffer's cursor and sets the events given to
/// SetNotificationPositions. Unlock appends the unlocked bytes to the buffer's SoundBuffer.
/// </summary>
public enum EDataFlow
{
	eRender = 0,
	eCapture = 1
}

public struct HWND__ { public int unused; }
public struct HMMIO__ { public int unused; }
public struct IMMDeviceCollection { public int unused; }
public struct IMMDevice { public int unused; }
public struct IEnumMoniker { public int unused; }
public struct IMoniker { public int unused; }
public struct IDirectSound8 { public int unused; }
public struct IDirectSoundBuffer { public int unused; }
public struct IDirectSoundNotify { public int unused; }
public struct IGraphBuilder { public int unused; }
public struct IBaseFilter { public int unused; }
public struct IMediaControl { public int unused; }
public struct IVideoWindow { public int unused; }

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct WAVEFORMATEX
{
	public ushort wFormatTag;
	public ushort nChannels;
	public uint nSamplesPerSec;
	public uint nAvgBytesPerSec;
	public ushort nBlockAlign;
	public ushort wBitsPerSample;
	public ushort cbSize;
}

public unsafe struct DSBUFFERDESC
{
	public uint dwSize;
	public uint dwFlags;
	public uint dwBufferBytes;
	public uint dwReserved;
	public WAVEFORMATEX* lpwfxFormat;
	public Guid guid3DAlgorithm;
}

public unsafe struct DSBPOSITIONNOTIFY
{
	public uint dwOffset;
	public void* hEventNotify;
}

public unsafe struct CREDENTIALW
{
	public uint Flags;
	public uint Type;
	public char* TargetName;
	public uint CredentialBlobSize;
	public byte* CredentialBlob;
	public char* UserName;
}

public unsafe delegate int LPDSENUMCALLBACKW(Guid* guid, char* description, char* module, void* context);

internal static unsafe partial class Module1
{
	private const int S_OK = 0, S_FALSE = 1;
	private const int E_NOINTERFACE = unchecked((int)0x80004002), E_POINTER = unchecked((int)0x80004003);
	private const int E_INVALIDARG = unchecked((int)0x80070057);
	private const int DSERR_NODRIVER = unchecked((int)0x88780078), DSERR_BADFORMAT = unchecked((int)0x88780064);
	private const int VFW_E_NOT_FOUND = unchecked((int)0x80040216);
	private const uint DSBCAPS_CTRLPOSITIONNOTIFY = 0x100;

	// Every handle or interface pointer handed out is a small native block whose first int is
	// the key of the managed object behind it.
	private static readonly Dictionary<int, object> objects = new Dictionary<int, object>();
	private static int nextId;

	[ThreadStatic] private static int lastError;
	[ThreadStatic] private static int comInitCount;

	private static void* wrap(object o)
	{
		lock (objects)
		{
			int* p = (int*)Marshal.AllocHGlobal(sizeof(int));
			*p = ++nextId;
			objects[nextId] = o;
			return p;
		}
	}

	private static T unwrap<T>(void* p) where T : class
	{
		lock (objects)
		{
			object o;
			return p != null && objects.TryGetValue(*(int*)p, out o) ? o as T : null;
		}
	}

	private static char* coTaskString(string s)
	{
		return (char*)Marshal.StringToCoTaskMemUni(s);
	}

	/// <summary>
	/// The concurrency model in coInit is ignored, whereas real COM returns RPC_E_CHANGED_MODE when
	/// a thread already initialized with another model asks again.
	/// </summary>
	internal static int CoInitializeEx(void* reserved, uint coInit)
	{
		return comInitCount++ == 0 ? S_OK : S_FALSE;
	}

	internal static void CoUninitialize()
	{
		if (comInitCount > 0)
		{
			comInitCount--;
		}
	}

	internal static void CoTaskMemFree(void* p)
	{
		Marshal.FreeCoTaskMem((IntPtr)p);
	}

	/// <summary>Releases any interface pointer or handle the stand-in handed out.</summary>
	internal static uint Release(void* p)
	{
		object o;
		lock (objects)
		{
			// The first Release frees a handle and 0 is returned, unlike IUnknown::Release, which
			// counts references and returns the count left.
			if (p == null || !objects.TryGetValue(*(int*)p, out o))
			{
				return 0;
			}
			objects.Remove(*(int*)p);
		}
		Marshal.FreeHGlobal((IntPtr)p);
		DsBuffer buffer = o as DsBuffer;
		if (buffer != null)
		{
			buffer.stop();
			buffer.Info.Released = true;
			Marshal.FreeHGlobal(buffer.Memory);
		}
		return 0;
	}

	internal static int GetLastError()
	{
		return lastError;
	}

	/// <summary>A waitable object on the caller's event handle, which it does not own.</summary>
	private static EventWaitHandle openEvent(void* hEvent)
	{
		EventWaitHandle e = new EventWaitHandle(false, EventResetMode.AutoReset);
		e.SafeWaitHandle = new SafeWaitHandle((IntPtr)hEvent, false);
		return e;
	}

	private class Window { }

	internal static HWND__* CreateWindowExW(uint exStyle, char* className, char* windowName, uint style,
		int x, int y, int width, int height, HWND__* parent, void* menu, void* instance, void* param)
	{
		return (HWND__*)wrap(new Window());
	}

	internal static HWND__* GetDesktopWindow()
	{
		// Gives a null handle, whereas Windows always returns the desktop window's handle.
		return (HWND__*)IntPtr.Zero;
	}

	internal static int DestroyWindow(HWND__* hwnd)
	{
		if (unwrap<Window>(hwnd) == null)
		{
			lastError = 1400; // ERROR_INVALID_WINDOW_HANDLE
			return 0;
		}
		Release(hwnd);
		return 1;
	}

	// ---- audio endpoints (IMMDeviceEnumerator, IMMDeviceCollection, IMMDevice) ----

	internal static int EnumAudioEndpoints(EDataFlow dataFlow, uint stateMask, IMMDeviceCollection** devices)
	{
		// stateMask is ignored, so every listed endpoint is reported, unlike the real enumerator,
		// which filters by device state.
		List<AudioEndpoint> list = dataFlow == EDataFlow.eRender ? Machine.Speakers : Machine.Microphones;
		*devices = (IMMDeviceCollection*)wrap(new List<AudioEndpoint>(list));
		return S_OK;
	}

	internal static int IMMDeviceCollection_GetCount(IMMDeviceCollection* devices, uint* count)
	{
		List<AudioEndpoint> list = unwrap<List<AudioEndpoint>>(devices);
		if (list == null)
		{
			return E_POINTER;
		}
		*count = (uint)list.Count;
		return S_OK;
	}

	internal static int IMMDeviceCollection_Item(IMMDeviceCollection* devices, uint index, IMMDevice** device)
	{
		List<AudioEndpoint> list = unwrap<List<AudioEndpoint>>(devices);
		if (list == null || index >= list.Count)
		{
			return E_INVALIDARG;
		}
		*device = (IMMDevice*)wrap(list[(int)index]);
		return S_OK;
	}

	internal static int IMMDevice_GetId(IMMDevice* device, char** id)
	{
		AudioEndpoint endpoint = unwrap<AudioEndpoint>(device);
		if (endpoint == null)
		{
			return E_POINTER;
		}
		*id = coTaskString(endpoint.Id);
		return S_OK;
	}

	/// <summary>Stands for OpenPropertyStore and GetValue(PKEY_Device_FriendlyName).</summary>
	internal static int IMMDevice_GetFriendlyName(IMMDevice* device, char** name)
	{
		AudioEndpoint endpoint = unwrap<AudioEndpoint>(device);
		if (endpoint == null)
		{
			return E_POINTER;
		}
		*name = coTaskString(endpoint.Name);
		return S_OK;
	}

	// ---- video input devices (ICreateDevEnum, IEnumMoniker, IMoniker, IPropertyBag) ----

	/// <summary>Like CreateClassEnumerator, S_FALSE and no enumerator when the category is empty.</summary>
	internal static int CreateVideoInputEnumerator(IEnumMoniker** monikers)
	{
		*monikers = null;
		if (Machine.Cameras.Count == 0)
		{
			return S_FALSE;
		}
		*monikers = (IEnumMoniker*)wrap(new Queue<Camera>(Machine.Cameras));
		return S_OK;
	}

	internal static int IEnumMoniker_Next(IEnumMoniker* monikers, IMoniker** moniker)
	{
		Queue<Camera> queue = unwrap<Queue<Camera>>(monikers);
		if (queue == null)
		{
			return E_POINTER;
		}
		if (queue.Count == 0)
		{
			return S_FALSE;
		}
		*moniker = (IMoniker*)wrap(queue.Dequeue());
		return S_OK;
	}

	/// <summary>Stands for BindToStorage(IPropertyBag) and Read of "FriendlyName" or "DevicePath".</summary>
	internal static int IMoniker_ReadProperty(IMoniker* moniker, char* propName, char** value)
	{
		Camera camera = unwrap<Camera>(moniker);
		string name = new string(propName);
		if (camera == null || (name != "FriendlyName" && name != "DevicePath"))
		{
			return E_INVALIDARG;
		}
		*value = coTaskString(name == "FriendlyName" ? camera.Name : camera.Path);
		return S_OK;
	}

	// ---- DirectSound ----

	private class DsBuffer
	{
		public SoundBuffer Info;
		public IntPtr Memory;
		public bool CanNotify;
		public uint[] Offsets = new uint[0];
		public EventWaitHandle[] Events = new EventWaitHandle[0];
		public Timer Clock;
		public Stopwatch Played = new Stopwatch();
		public long PlayedBytes;

		public void stop()
		{
			lock (this)
			{
				Info.Playing = false;
				Played.Stop();
				if (Clock != null)
				{
					Clock.Dispose();
					Clock = null;
				}
			}
		}

		/// <summary>Moves the play cursor and signals each notification position it passed.</summary>
		public void tick(object state)
		{
			lock (this)
			{
				if (!Info.Playing)
				{
					return;
				}
				long from = PlayedBytes;
				PlayedBytes = (long)(Played.Elapsed.TotalSeconds * Info.AvgBytesPerSec);
				for (int i = 0; i < Offsets.Length; i++)
				{
					long k = Math.Max(0, (from - Offsets[i] + Info.BufferBytes - 1) / Info.BufferBytes);
					if (k * Info.BufferBytes + Offsets[i] < PlayedBytes)
					{
						Events[i].Set();
					}
				}
			}
		}
	}

	private class DsNotify
	{
		public DsBuffer Buffer;
	}

	internal static int DirectSoundEnumerateW(LPDSENUMCALLBACKW callback, void* context)
	{
		fixed (char* primary = "Primary Sound Driver", module = "")
		{
			if (callback(null, primary, module, context) == 0)
			{
				return S_OK;
			}
			foreach (AudioEndpoint endpoint in Machine.Speakers.ToArray())
			{
				Guid guid = endpoint.Guid;
				fixed (char* name = endpoint.Name, id = endpoint.Id)
				{
					if (callback(&guid, name, id, context) == 0)
					{
						break;
					}
				}
			}
		}
		return S_OK;
	}

	/// <summary>A null device is the default output, the first speaker.</summary>
	internal static int DirectSoundCreate8(Guid* device, IDirectSound8** ds, void* outer)
	{
		AudioEndpoint found = null;
		foreach (AudioEndpoint endpoint in Machine.Speakers)
		{
			// Only a null device picks the default here; the real call also takes
			// DSDEVID_DefaultPlayback.
			if (device == null || endpoint.Guid == *device)
			{
				found = endpoint;
				break;
			}
		}
		if (found == null)
		{
			return DSERR_NODRIVER;
		}
		*ds = (IDirectSound8*)wrap(found);
		return S_OK;
	}

	internal static int IDirectSound8_SetCooperativeLevel(IDirectSound8* ds, HWND__* hwnd, uint level)
	{
		return unwrap<AudioEndpoint>(ds) == null ? E_POINTER : S_OK;
	}

	internal static int IDirectSound8_CreateSoundBuffer(IDirectSound8* ds, DSBUFFERDESC* desc, IDirectSoundBuffer** buffer, void* outer)
	{
		AudioEndpoint device = unwrap<AudioEndpoint>(ds);
		if (device == null)
		{
			return E_POINTER;
		}
		WAVEFORMATEX* f = desc->lpwfxFormat;
		// A primary buffer, which DirectSound creates from zero bytes and no format, is refused
		// here.
		if (f == null || desc->dwBufferBytes == 0)
		{
			return E_INVALIDARG;
		}
		// Only plain PCM passes, while real DirectSound also accepts WAVE_FORMAT_EXTENSIBLE.
		if (f->wFormatTag != 1 || f->nChannels == 0 || f->wBitsPerSample % 8 != 0
			|| f->nBlockAlign != f->nChannels * f->wBitsPerSample / 8 || f->nAvgBytesPerSec != f->nSamplesPerSec * f->nBlockAlign)
		{
			return DSERR_BADFORMAT;
		}
		SoundBuffer info = new SoundBuffer { Device = device, BufferBytes = (int)desc->dwBufferBytes, AvgBytesPerSec = (int)f->nAvgBytesPerSec };
		DsBuffer b = new DsBuffer { Info = info, Memory = Marshal.AllocHGlobal((int)desc->dwBufferBytes),
			CanNotify = (desc->dwFlags & DSBCAPS_CTRLPOSITIONNOTIFY) != 0 };
		lock (Machine.SoundBuffers)
		{
			Machine.SoundBuffers.Add(info);
		}
		*buffer = (IDirectSoundBuffer*)wrap(b);
		return S_OK;
	}

	/// <summary>Stands for QueryInterface(IID_IDirectSoundNotify); only a buffer made with
	/// DSBCAPS_CTRLPOSITIONNOTIFY has it.</summary>
	internal static int IDirectSoundBuffer_QueryNotify(IDirectSoundBuffer* buffer, IDirectSoundNotify** notify)
	{
		DsBuffer b = unwrap<DsBuffer>(buffer);
		if (b == null || !b.CanNotify)
		{
			return E_NOINTERFACE;
		}
		*notify = (IDirectSoundNotify*)wrap(new DsNotify { Buffer = b });
		return S_OK;
	}

	internal static int IDirectSoundNotify_SetNotificationPositions(IDirectSoundNotify* notify, uint count, DSBPOSITIONNOTIFY* positions)
	{
		DsNotify n = unwrap<DsNotify>(notify);
		if (n == null)
		{
			return E_POINTER;
		}
		DsBuffer b = n.Buffer;
		uint[] offsets = new uint[count];
		EventWaitHandle[] events = new EventWaitHandle[count];
		for (int i = 0; i < count; i++)
		{
			// DSBPN_OFFSETSTOP (0xFFFFFFFF) fails this check, and positions are taken while
			// playing, whereas real DirectSound supports the stop notification and refuses this
			// call on a playing buffer.
			if (positions[i].dwOffset >= b.Info.BufferBytes)
			{
				return E_INVALIDARG;
			}
			offsets[i] = positions[i].dwOffset;
			events[i] = openEvent(positions[i].hEventNotify);
		}
		lock (b)
		{
			b.Offsets = offsets;
			b.Events = events;
		}
		return S_OK;
	}

	internal static int IDirectSoundBuffer_Lock(IDirectSoundBuffer* buffer, uint offset, uint bytes,
		void** ptr1, uint* bytes1, void** ptr2, uint* bytes2, uint flags)
	{
		DsBuffer b = unwrap<DsBuffer>(buffer);
		if (b == null)
		{
			return E_POINTER;
		}
		// Lock flags such as DSBLOCK_ENTIREBUFFER and DSBLOCK_FROMWRITECURSOR are ignored; offset
		// and bytes are used as given.
		uint size = (uint)b.Info.BufferBytes;
		if (offset >= size || bytes > size)
		{
			return E_INVALIDARG;
		}
		*ptr1 = (byte*)b.Memory + offset;
		*bytes1 = Math.Min(bytes, size - offset);
		*ptr2 = bytes > *bytes1 ? (void*)b.Memory : null;
		*bytes2 = bytes - *bytes1;
		return S_OK;
	}

	internal static int IDirectSoundBuffer_Unlock(IDirectSoundBuffer* buffer, void* ptr1, uint bytes1, void* ptr2, uint bytes2)
	{
		DsBuffer b = unwrap<DsBuffer>(buffer);
		if (b == null)
		{
			return E_POINTER;
		}
		// Written keeps regions in unlock order, not by buffer offset, and keeps every one even
		// when it overwrites an earlier region.
		lock (b.Info)
		{
			using (UnmanagedMemoryStream s = new UnmanagedMemoryStream((byte*)ptr1, bytes1))
			{
				s.CopyTo(b.Info.Written);
			}
			if (ptr2 != null)
			{
				using (UnmanagedMemoryStream s = new UnmanagedMemoryStream((byte*)ptr2, bytes2))
				{
					s.CopyTo(b.Info.Written);
				}
			}
		}
		return S_OK;
	}

	internal static int IDirectSoundBuffer_Play(IDirectSoundBuffer* buffer, uint reserved, uint priority, uint flags)
	{
		DsBuffer b = unwrap<DsBuffer>(buffer);
		if (b == null)
		{
			return E_POINTER;
		}
		lock (b)
		{
			if (!b.Info.Playing)
			{
				b.Info.Playing = true;
				b.Played.Start();
				// Play flags are ignored: the buffer always plays as if looping, its cursor
				// checked every 10 ms, so notifications can come up to about 10 ms late; a real
				// non-looping buffer stops at its end.
				b.Clock = new Timer(b.tick, null, 10, 10);
			}
		}
		return S_OK;
	}

	internal static int IDirectSoundBuffer_Stop(IDirectSoundBuffer* buffer)
	{
		DsBuffer b = unwrap<DsBuffer>(buffer);
		if (b == null)
		{
			return E_POINTER;
		}
		b.stop();
		return S_OK;
	}

	// ---- DirectShow capture graph and video window: the graph renders nowhere ----

	private class CaptureGraph
	{
		public Camera Source;
		public bool Rendered;
	}

	/// <summary>Stands for CoCreateInstance(CLSID_FilterGraph).</summary>
	internal static int CreateFilterGraph(IGraphBuilder** graph)
	{
		*graph = (IGraphBuilder*)wrap(new CaptureGraph());
		return S_OK;
	}

	/// <summary>Stands for binding the moniker of the camera with this device path to its filter.</summary>
	internal static int CreateCaptureFilter(char* devicePath, IBaseFilter** filter)
	{
		string path = new string(devicePath);
		Camera camera = Machine.Cameras.Find(c => c.Path == path);
		if (camera == null)
		{
			return VFW_E_NOT_FOUND;
		}
		*filter = (IBaseFilter*)wrap(camera);
		return S_OK;
	}

	internal static int IGraphBuilder_AddFilter(IGraphBuilder* graph, IBaseFilter* filter, char* name)
	{
		CaptureGraph g = unwrap<CaptureGraph>(graph);
		Camera camera = unwrap<Camera>(filter);
		if (g == null || camera == null)
		{
			return E_POINTER;
		}
		g.Source = camera;
		return S_OK;
	}

	/// <summary>Stands for ICaptureGraphBuilder2::RenderStream(PIN_CATEGORY_PREVIEW, MEDIATYPE_Video).</summary>
	internal static int RenderPreviewStream(IGraphBuilder* graph, IBaseFilter* filter)
	{
		CaptureGraph g = unwrap<CaptureGraph>(graph);
		if (g == null || g.Source == null || g.Source != unwrap<Camera>(filter))
		{
			return E_INVALIDARG;
		}
		g.Rendered = true;
		return S_OK;
	}

	internal static int IGraphBuilder_QueryMediaControl(IGraphBuilder* graph, IMediaControl** control)
	{
		CaptureGraph g = unwrap<CaptureGraph>(graph);
		if (g == null)
		{
			return E_NOINTERFACE;
		}
		*control = (IMediaControl*)wrap(g);
		return S_OK;
	}

	/// <summary>The graph has a video window only once a renderer is in it.</summary>
	internal static int IGraphBuilder_QueryVideoWindow(IGraphBuilder* graph, IVideoWindow** window)
	{
		CaptureGraph g = unwrap<CaptureGraph>(graph);
		if (g == null || !g.Rendered)
		{
			return E_NOINTERFACE;
		}
		*window = (IVideoWindow*)wrap(g);
		return S_OK;
	}

	/// <summary>The video window and control calls only check that they got a graph.</summary>
	private static int withGraph(void* p)
	{
		return unwrap<CaptureGraph>(p) == null ? E_POINTER : S_OK;
	}

	internal static int IVideoWindow_put_Owner(IVideoWindow* window, IntPtr owner)
	{
		return withGraph(window);
	}

	internal static int IVideoWindow_put_WindowStyle(IVideoWindow* window, int style)
	{
		return withGraph(window);
	}

	internal static int IVideoWindow_put_Visible(IVideoWindow* window, int visible)
	{
		return withGraph(window);
	}

	internal static int IVideoWindow_SetWindowPosition(IVideoWindow* window, int left, int top, int width, int height)
	{
		return withGraph(window);
	}

	internal static int IMediaControl_Run(IMediaControl* control)
	{
		return withGraph(control);
	}

	internal static int IMediaControl_Stop(IMediaControl* control)
	{
		return withGraph(control);
	}

	// ---- credential store ----

	/// <summary>A filter ending in '*' matches target names by prefix.</summary>
	internal static int CredEnumerateW(char* filter, uint flags, uint* count, CREDENTIALW*** credentials)
	{
		string f = filter == null ? "*" : new string(filter);
		List<Credential> found = Machine.Credentials.FindAll(c =>
			f.EndsWith("*") ? c.Target.StartsWith(f.Substring(0, f.Length - 1), StringComparison.OrdinalIgnoreCase)
				: string.Equals(c.Target, f, StringComparison.OrdinalIgnoreCase));
		if (found.Count == 0)
		{
			lastError = 1168; // ERROR_NOT_FOUND
			return 0;
		}
		CREDENTIALW** array = (CREDENTIALW**)Marshal.AllocHGlobal(sizeof(CREDENTIALW*) * found.Count);
		List<IntPtr> blocks = new List<IntPtr>();
		for (int i = 0; i < found.Count; i++)
		{
			CREDENTIALW* c = (CREDENTIALW*)Marshal.AllocHGlobal(sizeof(CREDENTIALW));
			byte[] blob = System.Text.Encoding.Unicode.GetBytes(found[i].Password);
			c->Flags = 0;
			c->Type = 1; // CRED_TYPE_GENERIC
			c->TargetName = (char*)Marshal.StringToHGlobalUni(found[i].Target);
			c->UserName = (char*)Marshal.StringToHGlobalUni(found[i].UserName);
			c->CredentialBlobSize = (uint)blob.Length;
			c->CredentialBlob = (byte*)Marshal.AllocHGlobal(blob.Length + 1);
			Marshal.Copy(blob, 0, (IntPtr)c->CredentialBlob, blob.Length);
			blocks.AddRange(new[] { (IntPtr)c, (IntPtr)c->TargetName, (IntPtr)c->UserName, (IntPtr)c->CredentialBlob });
			array[i] = c;
		}
		lock (credentialBlocks)
		{
			credentialBlocks[(IntPtr)array] = blocks;
		}
		*count = (uint)found.Count;
		*credentials = array;
		return 1;
	}

	private static readonly Dictionary<IntPtr, List<IntPtr>> credentialBlocks = new Dictionary<IntPtr, List<IntPtr>>();

	internal static void CredFree(void* buffer)
	{
		List<IntPtr> blocks;
		lock (credentialBlocks)
		{
			if (!credentialBlocks.TryGetValue((IntPtr)buffer, out blocks))
			{
				return;
			}
			credentialBlocks.Remove((IntPtr)buffer);
		}
		blocks.ForEach(Marshal.FreeHGlobal);
		Marshal.FreeHGlobal((IntPtr)buffer);
	}

	// ---- mmio file reading ----

	/// <summary>Opens the file for reading; null when it cannot be opened.</summary>
	internal static HMMIO__* mmioOpenW(char* fileName, void* info, uint flags)
	{
		try
		{
			// flags and info are ignored: the file is always opened read-only, unlike mmioOpen
			// with MMIO_WRITE or MMIO_CREATE.
			return (HMMIO__*)wrap(new FileStream(new string(fileName), FileMode.Open, FileAccess.Read, FileShare.Read));
		}
		catch (Exception)
		{
			return null;
		}
	}

	/// <summary>Returns the bytes read, 0 at the end of the file, -1 on an error.</summary>
	internal static int mmioRead(HMMIO__* hmmio, sbyte* buffer, int count)
	{
		FileStream file = unwrap<FileStream>(hmmio);
		if (file == null || count < 0)
		{
			return -1;
		}
		byte[] data = new byte[count];
		int read = file.Read(data, 0, count);
		Marshal.Copy(data, 0, (IntPtr)buffer, read);
		return read;
	}

	/// <summary>Returns the new position, or -1 on an error.</summary>
	internal static int mmioSeek(HMMIO__* hmmio, int offset, int origin)
	{
		FileStream file = unwrap<FileStream>(hmmio);
		if (file == null)
		{
			return -1;
		}
		try
		{
			return (int)file.Seek(offset, (SeekOrigin)origin);
		}
		catch (IOException)
		{
			return -1;
		}
	}

	internal static uint mmioClose(HMMIO__* hmmio, uint flags)
	{
		FileStream file = unwrap<FileStream>(hmmio);
		if (file == null)
		{
			return 260; // MMIOERR_CANNOTCLOSE
		}
		file.Dispose();
		Release(hmmio);
		return 0;
	}
}
