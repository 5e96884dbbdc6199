using System;
using System.Text;

public partial class CIEProxySetting
{
	/// <summary>
	/// Takes the user name and password stored for the proxy (_host:_port). Internet Explorer 7
	/// and later keep them in the credential store under "Microsoft_WinInet_host:port"; for
	/// earlier versions none is read. Without a stored account both stay empty strings.
	/// </summary>
	protected unsafe void initializeAccount([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool isIE7OrLater)
	{
		_userName = "";
		_password = "";
		if (!isIE7OrLater)
		{
			if (log.IsInfoEnabled)
			{
				log.Info("No stored proxy account before IE7");
			}
			return;
		}
		string target = string.Format("Microsoft_WinInet_{0}:{1}", _host, _port);
		uint count = 0u;
		CREDENTIALW** credentials = null;
		fixed (char* filter = "Microsoft_WinInet_*")
		{
			if (Module1.CredEnumerateW(filter, 0u, &count, &credentials) == 0)
			{
				if (log.IsInfoEnabled)
				{
					log.InfoFormat("CredEnumerate found no account. error={0}", Module1.GetLastError());
				}
				return;
			}
		}
		try
		{
			for (uint i = 0u; i < count; i++)
			{
				CREDENTIALW* credential = credentials[i];
				string targetName = new string(credential->TargetName);
				// A target may carry a realm after the host and port ("host:port/realm").
				if (targetName.Equals(target, StringComparison.OrdinalIgnoreCase)
					|| targetName.StartsWith(target + "/", StringComparison.OrdinalIgnoreCase))
				{
					_userName = credential->UserName == null ? "" : new string(credential->UserName);
					_password = Encoding.Unicode.GetString(credential->CredentialBlob, (int)credential->CredentialBlobSize);
					break;
				}
			}
		}
		finally
		{
			Module1.CredFree(credentials);
		}
	}
}
