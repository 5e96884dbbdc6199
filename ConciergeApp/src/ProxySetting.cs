/*
 * Holds the user's proxy choice (none, the system/IE setting, or a manual host, port and
 * credentials), loads it from and stores it to the application settings, and turns it into a
 * vc_cli.HttpProxySetting for a given destination. The constructor calls Reload, which copies the
 * settings into the properties, and Save writes them back, passing the password through
 * CryptoService in both directions. Every setter raises PropertyChanged for a bound view, and the
 * Type, Host and PortString setters also rerun validate to keep IsValid current.
 */
using System;
using System.ComponentModel;
using log4net;
using ConciergeApp.Properties;
using ConciergeApp.Utility;
using System.Net;

namespace ConciergeApp
{
	public class ProxySetting : IProxySetting, INotifyPropertyChanged
	{
		private static readonly ILog log = LogManager.GetLogger(typeof(ProxySetting));

		#region fields

		private ProxyType type;
		private string host;
		private string portString;
		/// <summary>
		/// Set to Settings.Default by the constructor; Reload and Save go through this reference.
		/// </summary>
		protected ConciergeApp.Properties.Settings settings;
		private bool isValid;

		#endregion // fields

		#region constructor

		public ProxySetting()
		{
			settings = ConciergeApp.Properties.Settings.Default;
			// Type is set first, so each later setter validates against the loaded type.
			Reload();
		}

		#endregion // constructor

		public void Save()
		{
			settings.ProxyType = Type;
			settings.ProxyHost = Host;
			settings.ProxyPort = Port;
			settings.ProxyUserName = UserName;
			settings.ProxyPassword = CryptoService.encrypt(Password);
			settings.Save();
		}

		public void Reload()
		{
			Type = settings.ProxyType;
			Host = settings.ProxyHost;
			// The port is stored as an int but edited as text, so it passes through PortString
			// here and back through Port in Save.
			PortString = settings.ProxyPort.ToString();
			UserName = settings.ProxyUserName;
			Password = CryptoService.decrypt(settings.ProxyPassword);
		}

		public vc_cli.HttpProxySetting GetHttpProxySetting(Uri destination)
		{
			vc_cli.HttpProxySetting proxySetting = null;

			switch (Type)
			{
			case ProxyType.UseIeSetting:
				var systemProxy = WebRequest.GetSystemWebProxy();
				// The IE proxy is read only when the system proxy does not bypass this
				// destination; an empty host from CIEProxySetting leaves proxySetting null.
				if (!systemProxy.IsBypassed(destination))
				{
					var ieProxy = new CIEProxySetting();
					ieProxy.InitializeIEProxySetting(destination);
					if (0 < ieProxy.host.Length)
					{
						if (ieProxy.userName.Length == 0)
						{
							// Windows認証のみ
							proxySetting = new vc_cli.HttpProxySetting(ieProxy.host, ieProxy.port, true);
						}
						else
						{
							// ユーザ認証
							proxySetting = new vc_cli.HttpProxySetting(ieProxy.host, ieProxy.port, true,
								ieProxy.userName, ieProxy.password, true);
						}
					}
				}
				break;
			case ProxyType.Manual:
				// Manual mode uses Host and Port even when IsValid is false, so a non-numeric
				// PortString yields port 0 here.
				if (UserName.Length == 0)
				{
					// 認証なし
					proxySetting = new vc_cli.HttpProxySetting(Host, Port, true);
				}
				else
				{
					// 認証あり
					proxySetting = new vc_cli.HttpProxySetting(Host, Port, true, UserName, Password, true);
				}
				break;
			case ProxyType.None:
				break;
			}

			// if destination is bypassed by IE proxy, use no (=direct) proxy.
			proxySetting = proxySetting ?? new vc_cli.HttpProxySetting("", 0, false);

			if (log.IsInfoEnabled)
			{
				if (proxySetting.isEnabled())
				{
					log.InfoFormat("Using proxy: {0}:{1} {2} auth", 
						proxySetting.getHost(), 
						proxySetting.getPort(),
						proxySetting.isAuthenticationEnabled() ? "with" : "without");
				}
				else
				{
					log.InfoFormat("Using proxy: None");
				}
			}

			return proxySetting;
		}

		#region property accessors

		public ProxyType Type
		{
			get { return this.type; }
			set
			{
				this.type = value;
				validate();
				if (PropertyChanged != null)
				{
					// MVVMなのでViewとの通信
					PropertyChanged(this, new PropertyChangedEventArgs("Type"));
				}
			}
		}

		public string Host
		{
			get { return this.host; }
			set
			{
				this.host = value;
				validate();
				if (PropertyChanged != null)
				{
					// MVVMなのでViewとの通信
					PropertyChanged(this, new PropertyChangedEventArgs("Host"));
				}
			}
		}

		public int Port
		{
			get
			{
				int val;
				// Text that does not parse, including null or empty, gives 0 with a warning;
				// parsed numbers outside 1 to 65535, such as 70000, are returned unchanged, since
				// only validate checks the range.
				if (!int.TryParse(PortString, out val))
				{
					if (log.IsWarnEnabled)
					{
						log.WarnFormat("Port is invalid string: '{0}'", PortString);
					}
					return 0;
				}
				return val;
			}
		}

		public string PortString
		{
			get { return this.portString; }
			set
			{
				this.portString = value;
				validate();
				if (PropertyChanged != null)
				{
					// MVVMなのでViewとの通信
					PropertyChanged(this, new PropertyChangedEventArgs("PortString"));
				}
			}
		}

		#region UserName

		protected string mUserName;
		/// <summary>
		/// The UserName and Password setters skip validate, so credentials never change IsValid.
		/// </summary>
		public string UserName
		{
			get
			{
				return mUserName;
			}
			set
			{
				mUserName = value;

				if (PropertyChanged != null)
				{
					// MVVMなのでViewとの通信
					PropertyChanged(this, new PropertyChangedEventArgs("UserName"));
				}
			}
		}

		#endregion // UserName

		#region Password

		protected string mPassword;
		public string Password
		{
			get
			{
				return mPassword;
			}
			set
			{
				mPassword = value;

				if (PropertyChanged != null)
				{
					// MVVMなのでViewとの通信
					PropertyChanged(this, new PropertyChangedEventArgs("Password"));
				}
			}
		}

		#endregion // Password

		#endregion // property accessors

		#region validation

		private void validate()
		{
			switch (Type)
			{
			// These modes use no host or port, so they are valid whatever Host and PortString
			// hold.
			case ProxyType.None:
			case ProxyType.UseIeSetting:
				IsValid = true;
				break;

			case ProxyType.Manual:
				{
					// A null, empty or malformed name gives Unknown and fails, while DNS names and
					// IP addresses pass.
					bool hostIsValid = (Uri.CheckHostName(Host) != UriHostNameType.Unknown);

					bool portIsValid = false;
					int val = -1;
					if (int.TryParse(this.PortString, out val))
					{
						// The bounds are inclusive, so 1 and 65535 pass and 0 does not.
						if ((1 <= val) && (val <= 65535))
						{
							portIsValid = true;
						}
					}

					IsValid = hostIsValid && portIsValid;
				}
				break;

			}
		}

		#endregion // validation

		#region property accessor

		public bool IsValid
		{
			get { return this.isValid; }
			protected set
			{
				// The event fires only when the value flips, so repeated validation with the same
				// result raises nothing.
				if (isValid != value)
				{
					isValid = value;
					if (PropertyChanged != null)
					{
						PropertyChanged(this, new PropertyChangedEventArgs("IsValid"));
					}
				}
			}
		}

		#endregion // property accessor

		#region implementations of INotifyPropertyChanged

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion // implementations of INotifyPropertyChanged
	}
}
