using System;
using System.Diagnostics;

namespace ConciergeApp
{
	/// <summary>
	/// DirectXのロガークラス
	/// </summary>
	class DirectXLoggers
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public DirectXLoggers()
		{
		}
		
		/// <summary>InfoLog出力する</summary>
		public void Info()
		{
			// コマンド
			string command = "dxdiag";

			// 出力ファイルのパス
			string filePath = Environment.GetEnvironmentVariable(Properties.Settings.Default.LocalUserAppDataPathWithoutVersion) + "\\DxDiag.log";

			// ProcessStartInfo
			ProcessStartInfo startInfo = new ProcessStartInfo()
			{
				FileName = command,
				CreateNoWindow = true,
				UseShellExecute = false,
				RedirectStandardOutput = true,
				Arguments = "/t \"" + filePath + "\""
			};

			// The process is started without waiting; dxdiag writes its report to the file on its
			// own afterwards, and disposing releases only this side's handles.
			Process proc = new Process();
			proc.StartInfo = startInfo;

			//DxDiagの記録。
			try
			{
				proc.Start();
			}
			catch(Exception)
			{
			}
			proc.Dispose();
		}
	}
}
