using System;

/// <summary>
/// Carries the raw multimedia result code alongside the message.
/// </summary>
public class CMMMSysException : Exception
{
 protected uint m_result;

 public CMMMSysException(string message, uint result)
		: base(message)
	{
		m_result = result;
	}
}
