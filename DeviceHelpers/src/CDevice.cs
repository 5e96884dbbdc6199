using System;
using System.Collections.Generic;
using System.Reflection;
using log4net;

public partial class CDevice
{
 public class CList : List<CDevice>
 {
  protected List<string> names;

  public CList()
		{
			names = null;
		}

  /// <summary>
  /// Duplicate names get a numbered suffix so every entry is unique. For example, "Mic", "Mic" and
  /// "Mic" become "Mic", "Mic(1)" and "Mic(2)".
  /// </summary>
  public void Add(string name, string path)
		{
			// The name list is created on first use.
			if (names == null)
			{
				names = new List<string>();
			}
			string uniqueName = name;
			int suffix = 1;
			if (names.Contains(name))
			{
				do
				{
					uniqueName = string.Format("{0}({1})", name, suffix);
					suffix++;
				}
				while (names.Contains(uniqueName));
			}
			Add(new CDevice(uniqueName, path));
			names.Add(uniqueName);
		}
 }

 protected string m_name;

 protected string m_path;

 private static ILog log;

 internal CDevice(string name, string path)
	{
		m_name = name;
		m_path = path;
	}

	public static CList getSpeakerList()
	{
		// eRender selects output endpoints, and eCapture selects input endpoints.
		return getSoundDeviceList(EDataFlow.eRender);
	}

	public static CList getMicList()
	{
		return getSoundDeviceList(EDataFlow.eCapture);
	}

	public string Name
	{
		get
		{
			return m_name;
		}
	}

	public string Path
	{
		get
		{
			return m_path;
		}
	}

	static CDevice()
	{
		log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
	}
}
