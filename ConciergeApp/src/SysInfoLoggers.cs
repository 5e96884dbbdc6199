/*
 * Writes a system report to the "SystemInfo" log4net logger. Info captures the output of
 * systeminfo.exe and removes the registered owner, organization and product id read from the
 * registry. It then appends the user's country, the default language and whether Arial has bold
 * italic, and logs everything as a single entry. Each step has its own exception handler so one
 * failure does not stop the rest, but if systeminfo.exe cannot run, nothing is logged.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Drawing;
using Microsoft.Win32;
using System.Drawing.Text;

namespace ConciergeApp
{
	/// <summary>
	/// SysInfoのロガークラス
	/// </summary>
	class SysInfoLoggers
	{
		private log4net.ILog sysInfoBiz;

		[DllImport("kernel32.dll", CallingConvention = CallingConvention.StdCall, ExactSpelling=true, SetLastError=true)]
		static extern int GetUserGeoID(GEOCLASS geoClass);

		[DllImport("kernel32.dll")]
		static extern int GetUserDefaultLCID();

		[DllImport("kernel32.dll")]
		static extern int GetGeoInfo(int geoid, int geoType, System.Text.StringBuilder lpGeoData, int cchData, int langid);

		[DllImport("kernel32.dll")]
		static extern int GetLocaleInfo(int Locale, int LCType, System.Text.StringBuilder lpLCData, int cchData);

		private const int GEO_FRIENDLYNAME = 8;

		private enum GEOCLASS
		{
			NATION = 16,
			REGION = 14
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SysInfoLoggers()
		{
			sysInfoBiz = log4net.LogManager.GetLogger("SystemInfo");
		}
		
		/// <summary>Infoログ出力する</summary>
		public void Info()
		{
			//systeminfoの記録
			string logText = string.Empty;
			//systeminfoコマンドの記録を試行。
			try
			{
				string command = "systeminfo.exe";
				using (Process proc = new Process())
				{
					proc.StartInfo.FileName = command;
					proc.StartInfo.CreateNoWindow = true;
					proc.StartInfo.UseShellExecute = false;
					proc.StartInfo.RedirectStandardOutput = true;
					proc.Start();
					// Standard output is read to the end before WaitForExit, so a full output pipe
					// cannot leave the child process blocked while this side waits.
					logText = proc.StandardOutput.ReadToEnd();
					proc.WaitForExit();
				}
			}
			catch(Exception)
			{
				return;
			}

			//データを省略
			try
			{
				// getKeyValue returns null for a missing value, and Replace then throws. The catch
				// leaves the text unchanged, as it also does for a value that is not a string.
				logText = logText.Replace(getKeyValue("RegisteredOwner"), "");
			}
			catch(Exception)
			{
			}

			try
			{
				logText = logText.Replace(getKeyValue("RegisteredOrganization"), "");
			}
			catch(Exception)
			{
			}

			try
			{
				logText = logText.Replace(getKeyValue("ProductId"), "");
			}
			catch(Exception)
			{
			}

			try
			{
				// Labels are padded to 25 characters, the length of the longest label, so the
				// three values start in the same column.
				int maxLength = "Default program language:".Length;
				logText += "System Location:".PadRight(maxLength) + getLocationValue() + "\r\n";
				logText += "Default program language:".PadRight(maxLength) + getLocaleValue() + "\r\n";
				logText += "Is Arial font file exist:".PadRight(maxLength) + checkArialFont() + "\r\n";
			}
			catch(Exception)
			{
			}

			//最後にsysinfo内容をSysinfoログに書き込む
			sysInfoBiz.Info(logText);
		}

		/// <summary>
		/// ユーザーの地域設定から取得した国名
		/// </summary>
		/// <returns>"United States"等</returns>
		private string getLocationValue()
		{
			string value = string.Empty;
			try
			{
				// ロケーション情報の取得
				int country = GetUserGeoID(GEOCLASS.NATION);
				int langid = GetUserDefaultLCID();
				StringBuilder cname = new StringBuilder(100);
				// Writes the friendly name of the user's nation into a 100-character buffer, in
				// the language of the user's default locale.
				GetGeoInfo(country, GEO_FRIENDLYNAME, cname, cname.Capacity, langid);
				//値を格納
				value = cname.ToString().Trim();
			}
			catch(Exception)
			{
			}
			return value;
		}


		private string getLocaleValue()
		{
			string value = string.Empty;
			try
			{
				//デフォルトのプログラムの言語を取得。
				StringBuilder pwszBuffer = new StringBuilder(255);

				int LOCALE_USER_DEFAULT = 0x400;
				int LOCALE_SLANGUAGE = 0x00000002;

				// Reads the language name of the user-default locale into a 255-character buffer;
				// the result is trimmed.
				GetLocaleInfo(
					LOCALE_USER_DEFAULT,
					LOCALE_SLANGUAGE,
					pwszBuffer,
					255);

				value = pwszBuffer.ToString().Trim();
			}
			catch(Exception)
			{
			}
			return value;
		}

		private List<string> getInstalledFontsList(int preBlankLength)
		{
			List<string> fontsList = new List<string>();
			try
			{
				InstalledFontCollection fonts = new InstalledFontCollection();
				foreach(FontFamily family in fonts.Families)
				{
					// Each family name is indented by preBlankLength spaces, so 4 gives four
					// spaces and 0 still gives one. A failure returns the names gathered so far.
					fontsList.Add(" ".PadLeft(preBlankLength) + family.Name);
				}
			}
			catch(Exception)
			{
			}
			return fontsList;
		}

		/// <summary>
		/// Arialフォントの確認
		/// </summary>
		private string checkArialFont()
		{
			//フォントが存在するかを確認する。
			foreach(FontFamily family in FontFamily.Families)
			{
				// Returns YES only for a family named exactly "Arial" that reports bold italic as
				// available; an Arial without that style counts as missing.
				if(family.Name.Equals("Arial")&& family.IsStyleAvailable(FontStyle.Bold | FontStyle.Italic))
				{
					return "YES";
				}
			}
			return "NO";
		}

		
		/// <summary>Registryから、キーのバリューを取得する関数</summary>
		/// <param name="keyName">ターゲットのKey名</param>
		/// <returns>Registryから取得した、レジストリキーの値</returns>
		private string getKeyValue(string keyName)
		{
			//台帳から、値を取得するロジック

			string key = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";
			string value = null;
			 
			try{

			 
				// OpenSubKey returns null when the key is absent, and the resulting
				// NullReferenceException is the only one caught here, so the method returns null.
				// Other errors reach the caller.
				RegistryKey regKey = Registry.LocalMachine.OpenSubKey(key);
				
				 
				value = (string)regKey.GetValue(keyName); 
				regKey.Close();
			 
			}catch(NullReferenceException)
			{
			}
			return value;
		}
	}

}
