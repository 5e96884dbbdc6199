/*
 * Writes audio and camera device details to the "DeviceInfo" log4net logger. Each Info call first
 * clears the per-call string fields. During a meeting it then resolves the devices chosen in the
 * settings; otherwise it joins every microphone, speaker and camera name that the CDevice lists
 * return. It writes the caller's timing text as a header line, followed by one line per category.
 * Any exception is swallowed, so Info never throws.
 */
using System.Collections.Generic;
using System.Linq;
using vc_cli;
using System.IO;

namespace ConciergeApp
{
	/// <summary>
	/// DeviceInfoのロガークラス
	/// </summary>
	class DeviceInfoLoggers
	{
		private log4net.ILog devBiz;
		private string m_mic_dev_list = string.Empty;
		private string m_spk_dev_list = string.Empty;
		private string m_cam_dev_list = string.Empty;
		private string m_sel_mic_dev = string.Empty;
		private string m_sel_spk_ringing_dev = string.Empty;
		private string m_sel_spk_talking_dev = string.Empty;
		private string m_sel_cam_dev = string.Empty;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public DeviceInfoLoggers()
		{
			devBiz = log4net.LogManager.GetLogger("DeviceInfo");
		}

		//引数のpathの値の名前で返す
		private string getSelectedDeviceName(CDevice.CList deviceList,string selectedPath)
		{
			foreach(CDevice device in deviceList)
			{
				if(device.Path == selectedPath)
				{
					return device.Name;
				}
			}
			return "";
		}
		/// <summary>
		/// Infoをログに記録。
		/// </summary>
		/// <param name="timing">ログ出力前処理のタイミング</param>
		/// <param name="settings">設定情報のclass</param>
		/// <param name="isInMeeting">インミーティングかどうか</param>
		public void Info(string timing, Properties.Settings settings, bool isInMeeting)
		{
			try{
				// Reset first so that values from a previous call never appear in this call's
				// output.
				m_mic_dev_list = string.Empty;
				m_spk_dev_list = string.Empty;
				m_cam_dev_list = string.Empty;
				m_sel_mic_dev = string.Empty;
				m_sel_spk_ringing_dev = string.Empty;
				m_sel_spk_talking_dev = string.Empty;
				m_sel_cam_dev = string.Empty;

				//インミーティング状態の場合、選択中のデバイスを出力
				if(isInMeeting)
				{
					m_sel_mic_dev = getSelectedDeviceName(CDevice.getMicList(),settings.MicDevice);
					// Unlike the other three settings, the ringing speaker setting holds a name.
					// It is therefore checked by Name, and the setting itself is logged when a
					// device with that name is present.
					m_sel_spk_ringing_dev = CDevice.getSpeakerList().Any(x => x.Name == settings.SpeakerDeviceForRinging) ? settings.SpeakerDeviceForRinging:"";
					m_sel_spk_talking_dev = getSelectedDeviceName(CDevice.getSpeakerList(), settings.SpeakerDeviceForTalking);
					m_sel_cam_dev = getSelectedDeviceName(CDevice.getCameraList(),settings.CameraDevice);

					//ログに記録
					writeLog(timing);
					writeLog("Selected Microphone Device:" + m_sel_mic_dev);
					writeLog("Selected Ringing Speaker Device:" + m_sel_spk_ringing_dev);
					writeLog("Selected Talking Speaker Device:" + m_sel_spk_talking_dev);
					writeLog("Selected Camera Device:" + m_sel_cam_dev);
				}
				//インミーティング状態でない場合は、使用可能なデバイスを出力
				else
				{
					// Micのデバイスリスト
					foreach(CDevice device in CDevice.getMicList())
					{
						// Each name is preceded by CRLF, so the list starts on the line after its
						// label with one device per line.
						m_mic_dev_list += "\r\n" + device.Name;
					}
					// Speakerのデバイスリスト
					foreach(CDevice device in CDevice.getSpeakerList())
					{
						m_spk_dev_list += "\r\n" + device.Name;
					}
					// Cameraのデバイスリスト
					foreach(CDevice device in CDevice.getCameraList())
					{
						m_cam_dev_list += "\r\n" + device.Name;
					}

					//ログに記録
					writeLog(timing);
					writeLog("Microphone Device List:" + m_mic_dev_list);
					writeLog("Speaker Device List:" + m_spk_dev_list);
					writeLog("Camera Device List:" + m_cam_dev_list);
				}
			}catch{
			}
		}

		/// <summary>ファイルに記録</summary>
		/// <param name="logDetail">記録するログ内容</param>
		private void writeLog(string logDetail)
		{
			devBiz.Info(logDetail);
		}
	}
}
