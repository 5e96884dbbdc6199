using System;
using System.Runtime.InteropServices;

/// <summary>
/// A RIFF/WAVE file opened for reading: its format and where its data lies. The native half of
/// CAudioPlayer reads the samples through it.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public unsafe struct CWaveFile
{
	public HMMIO__* m_hmmio;

	public WAVEFORMATEX m_format;

	/// <summary>File offset of the first sample.</summary>
	public uint m_dataOffset;

	public uint m_dataSize;

	/// <summary>Bytes of the data chunk read so far.</summary>
	public uint m_readSize;
}

internal static unsafe partial class Module1
{
	private const uint MMIOERR_CANNOTOPEN = 259;
	private const uint MMIOERR_CANNOTREAD = 261;
	private const uint MMIOERR_CANNOTSEEK = 263;
	private const uint MMIOERR_CHUNKNOTFOUND = 265;

	private static uint fourCC(string id)
	{
		return (uint)(id[0] | id[1] << 8 | id[2] << 16 | id[3] << 24);
	}

	private static void readExactly(CWaveFile* wave, void* buffer, int size)
	{
		int read = mmioRead(wave->m_hmmio, (sbyte*)buffer, size);
		if (read < 0)
		{
			throw new CMMMSysException("mmioRead failed", MMIOERR_CANNOTREAD);
		}
		if (read < size)
		{
			throw new CMMMSysException("Not a RIFF/WAVE file", MMIOERR_CHUNKNOTFOUND);
		}
	}

	/// <summary>
	/// Opens the file and finds its "fmt " and "data" chunks, leaving the file at the first
	/// sample. A file that cannot be opened or is not a RIFF/WAVE file with both chunks throws
	/// CMMMSysException, with the file already closed.
	/// </summary>
	internal static void constructWaveFile(CWaveFile* wave, char* fileName)
	{
		*wave = default(CWaveFile);
		wave->m_hmmio = mmioOpenW(fileName, null, 0);
		if (wave->m_hmmio == null)
		{
			throw new CMMMSysException("mmioOpen failed", MMIOERR_CANNOTOPEN);
		}
		try
		{
			uint* header = stackalloc uint[3];
			readExactly(wave, header, 12);
			if (header[0] != fourCC("RIFF") || header[2] != fourCC("WAVE"))
			{
				throw new CMMMSysException("Not a RIFF/WAVE file", MMIOERR_CHUNKNOTFOUND);
			}
			bool hasFormat = false;
			while (true)
			{
				readExactly(wave, header, 8);
				uint size = header[1];
				if (header[0] == fourCC("data") && hasFormat)
				{
					int position = mmioSeek(wave->m_hmmio, 0, 1);
					if (position < 0)
					{
						throw new CMMMSysException("mmioSeek failed", MMIOERR_CANNOTSEEK);
					}
					wave->m_dataOffset = (uint)position;
					wave->m_dataSize = size;
					return;
				}
				uint skip = size + (size & 1);
				if (header[0] == fourCC("fmt "))
				{
					if (size < 16)
					{
						throw new CMMMSysException("Broken fmt chunk", MMIOERR_CHUNKNOTFOUND);
					}
					int formatSize = (int)Math.Min(size, (uint)sizeof(WAVEFORMATEX));
					readExactly(wave, &wave->m_format, formatSize);
					if (formatSize < sizeof(WAVEFORMATEX))
					{
						wave->m_format.cbSize = 0;
					}
					skip -= (uint)formatSize;
					hasFormat = true;
				}
				if (skip != 0 && mmioSeek(wave->m_hmmio, (int)skip, 1) < 0)
				{
					throw new CMMMSysException("mmioSeek failed", MMIOERR_CANNOTSEEK);
				}
			}
		}
		catch (Exception)
		{
			destructWaveFile(wave);
			throw;
		}
	}

	internal static void destructWaveFile(CWaveFile* wave)
	{
		if (wave->m_hmmio != null)
		{
			mmioClose(wave->m_hmmio, 0);
			wave->m_hmmio = null;
		}
	}

	/// <summary>
	/// Reads up to size bytes of samples and returns how many were read; 0 at the end of the data.
	/// </summary>
	internal static uint readWaveFile(CWaveFile* wave, byte* buffer, uint size)
	{
		uint count = Math.Min(size, wave->m_dataSize - wave->m_readSize);
		if (count == 0)
		{
			return 0;
		}
		int read = mmioRead(wave->m_hmmio, (sbyte*)buffer, (int)count);
		if (read < 0)
		{
			throw new CMMMSysException("mmioRead failed", MMIOERR_CANNOTREAD);
		}
		wave->m_readSize += (uint)read;
		if (read < count)
		{
			// The file ended before the size its data chunk gave.
			wave->m_dataSize = wave->m_readSize;
		}
		return (uint)read;
	}

	/// <summary>Goes back to the sample at the given file offset.</summary>
	internal static void seekWaveFile(CWaveFile* wave, uint position)
	{
		if (mmioSeek(wave->m_hmmio, (int)position, 0) < 0)
		{
			throw new CMMMSysException("mmioSeek failed", MMIOERR_CANNOTSEEK);
		}
		wave->m_readSize = position - wave->m_dataOffset;
	}

	internal static void* @new(uint size)
	{
		return (void*)Marshal.AllocHGlobal((int)size);
	}

	internal static void delete(void* p)
	{
		Marshal.FreeHGlobal((IntPtr)p);
	}

	internal static byte* newArray(uint size)
	{
		return (byte*)Marshal.AllocHGlobal((int)size);
	}

	internal static void deleteArray(void* p)
	{
		Marshal.FreeHGlobal((IntPtr)p);
	}
}
