using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Reflection;
using log4net;

public partial class CAudioPlayer : IDisposable
{
 protected unsafe CWaveFile* m_pWaveFile;

 protected uint m_WaveDataStartPosition;

 protected unsafe IDirectSound8* m_DxDevice;

 protected unsafe IDirectSoundBuffer* m_DxBuffer;

 protected uint m_DxBufferSize;

 protected unsafe byte* m_DataBuff;

 protected uint m_DataSize;

 protected AutoResetEvent m_Event;

 protected Thread m_Thread;

 protected bool m_IsPlay;

 protected uint m_WritePos;

 protected bool m_WaveEnd;

 protected int m_EndDelay;

 private static ILog log;

 public unsafe CAudioPlayer()
	{
		m_pWaveFile = null;
		m_WaveDataStartPosition = 0u;
		m_DxDevice = null;
		m_DxBuffer = null;
		m_DxBufferSize = 0u;
		m_DataBuff = null;
		m_DataSize = 0u;
		m_Event = null;
		m_Thread = null;
		m_IsPlay = false;
		m_WritePos = 0u;
		m_WaveEnd = false;
		m_EndDelay = 0;
	}

	/// <summary>
	/// Does nothing unless playback is running, so calling it repeatedly or before playing is
	/// harmless.
	/// </summary>
	public virtual void stop()
	{
		if (m_IsPlay)
		{
			StopSoundOutput();
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool IsPlay()
	{
		return m_IsPlay;
	}

	/// <summary>
	/// Closes the sound output first, then frees the wave file and data buffer. Each pointer is
	/// nulled after freeing, so calling this again skips what is already gone.
	/// </summary>
	protected unsafe void StopSoundOutput()
	{
		CloseSoundOutputDevice();
		CWaveFile* waveFile = m_pWaveFile;
		if (waveFile != null)
		{
			Module1.destructWaveFile(waveFile);
			Module1.delete(waveFile);
			m_pWaveFile = null;
		}
		byte* dataBuff = m_DataBuff;
		if (dataBuff != null)
		{
			Module1.deleteArray(dataBuff);
			m_DataBuff = null;
		}
	}

	[HandleProcessCorruptedStateExceptions]
	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			this.stop();
			return;
		}
		this.stop();
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	static CAudioPlayer()
	{
		log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
	}
}
