using System;
using System.Runtime.InteropServices;
using System.Threading;

public partial class CAudioPlayer
{
	private const uint DSSCL_PRIORITY = 2;
	private const uint DSBCAPS_CTRLPOSITIONNOTIFY = 0x100;
	private const uint DSBCAPS_GETCURRENTPOSITION2 = 0x10000;
	private const uint DSBCAPS_GLOBALFOCUS = 0x8000;
	private const uint DSBPLAY_LOOPING = 1;

	/// <summary>
	/// Refills of silence between the end of the wave and its next start.
	/// </summary>
	private const int END_DELAY = 1;

	private string m_DevicePath;

	private Guid m_DeviceGuid;

	private bool m_DeviceFound;

	/// <summary>
	/// Plays the wave file on the output device with this name, over and over until stop().
	/// An empty or unknown name plays on the default output. Whatever was playing stops first.
	/// A file that is not a wave throws CMMMSysException; a device failure throws
	/// CAudioPlayerException with its HRESULT. Either way nothing is left playing.
	/// </summary>
	public unsafe virtual void play(string fileName, string deviceName)
	{
		stop();
		IntPtr name = Marshal.StringToHGlobalUni(fileName);
		CWaveFile* waveFile = (CWaveFile*)Module1.@new((uint)sizeof(CWaveFile));
		try
		{
			Module1.constructWaveFile(waveFile, (char*)(void*)name);
		}
		catch (Exception)
		{
			Module1.delete(waveFile);
			throw;
		}
		finally
		{
			Marshal.FreeHGlobal(name);
		}
		m_pWaveFile = waveFile;
		m_WaveDataStartPosition = waveFile->m_dataOffset;
		m_WaveEnd = false;
		m_EndDelay = 0;
		try
		{
			OpenSoundOutputDevice(deviceName);
			m_WritePos = 0u;
			FillBuffer();
			FillBuffer();
			checkResult(Module1.IDirectSoundBuffer_Play(m_DxBuffer, 0u, 0u, DSBPLAY_LOOPING), "IDirectSoundBuffer::Play");
			m_IsPlay = true;
			m_Thread = new Thread(ThreadProc);
			m_Thread.IsBackground = true;
			m_Thread.Start();
		}
		catch (Exception)
		{
			StopSoundOutput();
			throw;
		}
		if (log.IsInfoEnabled)
		{
			log.InfoFormat("play: file={0}, device={1}", fileName, deviceName);
		}
	}

	private static int checkResult(int hr, string method)
	{
		if (hr < 0)
		{
			if (log.IsFatalEnabled)
			{
				log.FatalFormat("{0} failed. hr=0x{1:X8}", method, hr);
			}
			throw new CAudioPlayerException(method + " failed", hr);
		}
		return hr;
	}

	private unsafe int FindDevice(Guid* guid, char* description, char* module, void* context)
	{
		if (guid != null && new string(module) == m_DevicePath)
		{
			m_DeviceGuid = *guid;
			m_DeviceFound = true;
			return 0;
		}
		return 1;
	}

	/// <summary>
	/// Opens the device and a streaming buffer of one second, in two halves; a notification at
	/// the end of each half signals m_Event so the thread refills the half just played.
	/// </summary>
	protected unsafe void OpenSoundOutputDevice(string deviceName)
	{
		// The name is the speaker list's (duplicates numbered); DirectSound names the device by its
		// endpoint id, which is the list's path.
		CDevice speaker = string.IsNullOrEmpty(deviceName) ? null : CDevice.getSpeakerList().Find(d => d.Name == deviceName);
		m_DevicePath = speaker?.Path;
		m_DeviceFound = false;
		if (speaker != null)
		{
			checkResult(Module1.DirectSoundEnumerateW(FindDevice, null), "DirectSoundEnumerate");
		}
		Guid guid = m_DeviceGuid;
		IDirectSound8* device = null;
		checkResult(Module1.DirectSoundCreate8(m_DeviceFound ? &guid : null, &device, null), "DirectSoundCreate8");
		m_DxDevice = device;
		checkResult(Module1.IDirectSound8_SetCooperativeLevel(m_DxDevice, Module1.GetDesktopWindow(), DSSCL_PRIORITY), "IDirectSound8::SetCooperativeLevel");

		WAVEFORMATEX format = m_pWaveFile->m_format;
		uint halfAlign = Math.Max(1u, (uint)format.nBlockAlign);
		m_DataSize = Math.Max(halfAlign, format.nAvgBytesPerSec / 2 / halfAlign * halfAlign);
		m_DxBufferSize = m_DataSize * 2;
		DSBUFFERDESC desc = default(DSBUFFERDESC);
		desc.dwSize = (uint)sizeof(DSBUFFERDESC);
		desc.dwFlags = DSBCAPS_CTRLPOSITIONNOTIFY | DSBCAPS_GETCURRENTPOSITION2 | DSBCAPS_GLOBALFOCUS;
		desc.dwBufferBytes = m_DxBufferSize;
		desc.lpwfxFormat = &format;
		IDirectSoundBuffer* buffer = null;
		checkResult(Module1.IDirectSound8_CreateSoundBuffer(m_DxDevice, &desc, &buffer, null), "IDirectSound8::CreateSoundBuffer");
		m_DxBuffer = buffer;
		m_DataBuff = Module1.newArray(m_DataSize);

		m_Event = new AutoResetEvent(false);
		IDirectSoundNotify* notify = null;
		checkResult(Module1.IDirectSoundBuffer_QueryNotify(m_DxBuffer, &notify), "QueryInterface(IDirectSoundNotify)");
		try
		{
			DSBPOSITIONNOTIFY* positions = stackalloc DSBPOSITIONNOTIFY[2];
			void* hEvent = (void*)m_Event.SafeWaitHandle.DangerousGetHandle();
			positions[0].dwOffset = m_DataSize - 1;
			positions[0].hEventNotify = hEvent;
			positions[1].dwOffset = m_DxBufferSize - 1;
			positions[1].hEventNotify = hEvent;
			checkResult(Module1.IDirectSoundNotify_SetNotificationPositions(notify, 2u, positions), "IDirectSoundNotify::SetNotificationPositions");
		}
		finally
		{
			Module1.Release(notify);
		}
	}

	/// <summary>
	/// Writes the next half of the buffer at m_WritePos: samples while the wave lasts, then
	/// silence for m_EndDelay refills, after which the wave starts again.
	/// </summary>
	protected unsafe void FillBuffer()
	{
		uint filled = 0u;
		if (m_WaveEnd)
		{
			if (--m_EndDelay <= 0)
			{
				Module1.seekWaveFile(m_pWaveFile, m_WaveDataStartPosition);
				m_WaveEnd = false;
			}
		}
		else
		{
			filled = Module1.readWaveFile(m_pWaveFile, m_DataBuff, m_DataSize);
			if (filled < m_DataSize)
			{
				m_WaveEnd = true;
				m_EndDelay = END_DELAY;
			}
		}
		// 8-bit samples are unsigned, so their silence is 0x80.
		byte silence = (byte)(m_pWaveFile->m_format.wBitsPerSample == 8 ? 0x80 : 0);
		for (uint i = filled; i < m_DataSize; i++)
		{
			m_DataBuff[i] = silence;
		}

		void* p1 = null;
		void* p2 = null;
		uint b1 = 0u;
		uint b2 = 0u;
		checkResult(Module1.IDirectSoundBuffer_Lock(m_DxBuffer, m_WritePos, m_DataSize, &p1, &b1, &p2, &b2, 0u), "IDirectSoundBuffer::Lock");
		Buffer.MemoryCopy(m_DataBuff, p1, b1, b1);
		if (p2 != null)
		{
			Buffer.MemoryCopy(m_DataBuff + b1, p2, b2, b2);
		}
		checkResult(Module1.IDirectSoundBuffer_Unlock(m_DxBuffer, p1, b1, p2, b2), "IDirectSoundBuffer::Unlock");
		m_WritePos = (m_WritePos + m_DataSize) % m_DxBufferSize;
	}

	/// <summary>
	/// Refills a half each time m_Event is signalled, until the playing flag is cleared. A
	/// failure ends the streaming and is logged; stop() still frees everything.
	/// </summary>
	protected void ThreadProc()
	{
		try
		{
			while (m_IsPlay)
			{
				m_Event.WaitOne();
				if (!m_IsPlay)
				{
					break;
				}
				FillBuffer();
			}
		}
		catch (Exception ex)
		{
			if (log.IsErrorEnabled)
			{
				log.ErrorFormat("Streaming the wave failed: {0}", ex);
			}
		}
	}

	/// <summary>
	/// Clears the playing flag, wakes and joins the thread, then stops and releases the buffer
	/// and the device. What is already released is skipped.
	/// </summary>
	protected unsafe void CloseSoundOutputDevice()
	{
		m_IsPlay = false;
		if (m_Thread != null)
		{
			m_Event.Set();
			m_Thread.Join();
			m_Thread = null;
		}
		if (m_DxBuffer != null)
		{
			Module1.IDirectSoundBuffer_Stop(m_DxBuffer);
			Module1.Release(m_DxBuffer);
			m_DxBuffer = null;
		}
		if (m_DxDevice != null)
		{
			Module1.Release(m_DxDevice);
			m_DxDevice = null;
		}
		if (m_Event != null)
		{
			m_Event.Close();
			m_Event = null;
		}
	}
}
