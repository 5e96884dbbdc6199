using System;

public partial class CDevice
{
	private const uint DEVICE_STATE_ACTIVE = 1u;

	/// <summary>
	/// Active audio endpoints of one direction, named by their friendly name, with the endpoint
	/// id as the path. Never throws and never returns null: a failure is logged and the list
	/// holds the devices read before it.
	/// </summary>
	internal unsafe static CList getSoundDeviceList(EDataFlow dataFlow)
	{
		CList list = new CList();
		IMMDeviceCollection* collection = null;
		try
		{
			int hr = Module1.EnumAudioEndpoints(dataFlow, DEVICE_STATE_ACTIVE, &collection);
			if (hr < 0)
			{
				if (log.IsErrorEnabled)
				{
					log.ErrorFormat("EnumAudioEndpoints failed. hr=0x{0:X8}", hr);
				}
				return list;
			}
			uint count = 0u;
			hr = Module1.IMMDeviceCollection_GetCount(collection, &count);
			for (uint i = 0u; hr >= 0 && i < count; i++)
			{
				IMMDevice* device = null;
				hr = Module1.IMMDeviceCollection_Item(collection, i, &device);
				if (hr < 0)
				{
					break;
				}
				char* id = null;
				char* name = null;
				hr = Module1.IMMDevice_GetId(device, &id);
				if (hr >= 0)
				{
					hr = Module1.IMMDevice_GetFriendlyName(device, &name);
				}
				if (hr >= 0)
				{
					list.Add(new string(name), new string(id));
				}
				Module1.CoTaskMemFree(name);
				Module1.CoTaskMemFree(id);
				Module1.Release(device);
			}
			if (hr < 0 && log.IsErrorEnabled)
			{
				log.ErrorFormat("Reading the audio endpoints failed. hr=0x{0:X8}", hr);
			}
		}
		catch (Exception ex)
		{
			if (log.IsErrorEnabled)
			{
				log.ErrorFormat("getSoundDeviceList: {0}", ex);
			}
		}
		finally
		{
			Module1.Release(collection);
		}
		return list;
	}

	/// <summary>
	/// Video input devices, named by their friendly name, with the device path as the path.
	/// Never throws and never returns null, like the sound lists.
	/// </summary>
	public unsafe static CList getCameraList()
	{
		CList list = new CList();
		IEnumMoniker* monikers = null;
		try
		{
			int hr = Module1.CreateVideoInputEnumerator(&monikers);
			// S_FALSE with no enumerator means no camera.
			if (hr != 0)
			{
				if (hr < 0 && log.IsErrorEnabled)
				{
					log.ErrorFormat("CreateClassEnumerator failed. hr=0x{0:X8}", hr);
				}
				return list;
			}
			IMoniker* moniker = null;
			while (Module1.IEnumMoniker_Next(monikers, &moniker) == 0)
			{
				char* name = null;
				char* path = null;
				fixed (char* friendlyName = "FriendlyName", devicePath = "DevicePath")
				{
					if (Module1.IMoniker_ReadProperty(moniker, friendlyName, &name) >= 0
						&& Module1.IMoniker_ReadProperty(moniker, devicePath, &path) >= 0)
					{
						list.Add(new string(name), new string(path));
					}
				}
				Module1.CoTaskMemFree(name);
				Module1.CoTaskMemFree(path);
				Module1.Release(moniker);
			}
		}
		catch (Exception ex)
		{
			if (log.IsErrorEnabled)
			{
				log.ErrorFormat("getCameraList: {0}", ex);
			}
		}
		finally
		{
			Module1.Release(monikers);
		}
		return list;
	}
}
