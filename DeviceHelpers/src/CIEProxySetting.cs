using System;
using Microsoft.Win32;
using System.Net;
using log4net;

/// <summary>
/// プロキシ設定、ユーザ名、パスワードを取得するクラス。
/// </summary>
public partial class CIEProxySetting
{
 /// <summary>
	/// ログクラス
	/// </summary>
 protected static ILog log;

 /// <summary>
	/// プロキシのホストアドレス
	/// </summary>
 protected string _host;

 /// <summary>
	/// プロキシのポート番号
	/// </summary>
 protected int _port;

 /// <summary>
	/// プロキシのユーザ名
	/// </summary>
 protected string _userName;

 /// <summary>
	/// プロキシのパスワード
	/// </summary>
 protected string _password;

	static CIEProxySetting()
	{
		log = LogManager.GetLogger("CIEProxySetting");
	}

	public CIEProxySetting()
	{
		_password = "";
		_userName = "";
		_host = "";
		_port = 0;
	}

	/// <summary>
	/// IEのプロキシ設定、ユーザ名、パスワードからCIEProxySettingのメンバを初期化する。
	/// </summary>
	public void InitializeIEProxySetting(Uri uri)
	{
		try
		{
			// If the system proxy bypasses this uri, GetProxy returns the uri itself, so host and
			// port become the destination's. On an exception they keep their earlier values.
			IWebProxy proxy = WebRequest.GetSystemWebProxy();
			Uri proxyUri = proxy.GetProxy(uri);
			_host = proxyUri.Host;
			_port = proxyUri.Port;
		}
		catch (Exception ex)
		{
			log.FatalFormat("Exception occurred in IWebProxy: {0}", ex.Message);
		}
		string version;
		using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Internet Explorer"))
		{
			version = (string)key.GetValue("Version");
		}
		if (log.IsInfoEnabled)
		{
			log.InfoFormat("IE version={0}", version);
		}
		// Only the major version counts. For example, "11.0.9600" gives 11, so the flag is true.
		// "6.0.2900" gives false.
		string[] versionParts = version.Split(new char[] { '.' });
		bool isIE7OrLater = 7 <= Convert.ToInt32(versionParts[0]);
		initializeAccount(isIE7OrLater);
	}

	public string host
	{
		get
		{
			return _host;
		}
	}

	public int port
	{
		get
		{
			return _port;
		}
	}

	public string userName
	{
		get
		{
			return _userName;
		}
	}

	public string password
	{
		get
		{
			return _password;
		}
	}
}
