using System;

namespace ConciergeApp
{
	/// <summary>
	/// プロキシの種別
	/// </summary>
	public enum ProxyType
	{
		/// <summary>プロキシを使わない</summary>
		None,
		/// <summary>ホスト・ポートを手入力で指定する</summary>
		Manual,
		/// <summary>システム(IE)のプロキシ設定に従う</summary>
		UseIeSetting
	}

	/// <summary>
	/// プロキシ設定を扱うインターフェース。
	/// </summary>
	public interface IProxySetting
	{
		ProxyType Type { get; set; }
		string Host { get; set; }
		/// <summary>
		/// Has no setter; the port is set through PortString.
		/// </summary>
		int Port { get; }
		string PortString { get; set; }
		string UserName { get; set; }
		string Password { get; set; }
		bool IsValid { get; }

		/// <summary>設定ファイルへ保存する</summary>
		void Save();

		/// <summary>設定ファイルから読み直す</summary>
		void Reload();

		/// <summary>接続先に使うプロキシを返す（使わないときは無効な設定）</summary>
		vc_cli.HttpProxySetting GetHttpProxySetting(Uri destination);
	}
}
