/*
 * Logs the host's network setup to the "IPConfig" log4net logger. Info clears the result fields,
 * which are instance state and so are guarded by a per-instance lock. getNetworkInfo then fills
 * the adapter fields from the first active wired or wireless adapter, and getProxyInfo fills the
 * proxy fields from application settings. Info finally writes the caller's timing text and one
 * labelled line per field. Callers can test IsInfoEnabled first to skip the network queries when
 * Info logging is off.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;

namespace ConciergeApp
{
	/// <summary>
	/// IPConfigのロガークラス
	/// </summary>
	class IPConfigLoggers
	{
		private log4net.ILog ipConfigBiz;
		private string m_wire = string.Empty;
		private string m_proxy = string.Empty;
		private string m_proxy_info = string.Empty;
		private string m_ipv4Address = string.Empty;
		private string m_ipv6Address = string.Empty;
		private string m_dhcp_enable = string.Empty;
		private string m_dns_address = string.Empty;
		private string m_dhcp_address = string.Empty;
		private string m_dg_address = string.Empty;
		/// <summary>
		/// Guards every field above; Info holds it for the whole reset, gather and write sequence.
		/// </summary>
		private object lockObj = new object();
	   
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public IPConfigLoggers()
		{
			ipConfigBiz = log4net.LogManager.GetLogger("IPConfig");
		}
	
		/// <summary>Infoログ出力可能な場合、trueを返す</summary>
		public bool IsInfoEnabled
		{
			get
			{
				return ipConfigBiz.IsInfoEnabled;
			}
		}

		/// <summary>
		/// InfoOut
		/// </summary>
		/// <param name="timing">ログ出力実施タイミング</param>
		public void Info(string timing)
		{
			lock(lockObj)
			{
				// Any exception while gathering or writing is swallowed, so Info never throws and
				// the log may hold only the lines written before the failure.
				try
				{
					// Cleared on each call so that a field this run does not reach, for example
					// when no adapter is active, logs empty instead of an old value.
					m_wire = string.Empty;
					m_proxy = string.Empty;
					m_proxy_info = string.Empty;
					m_ipv4Address = string.Empty;
					m_ipv6Address = string.Empty;
					m_dhcp_enable = string.Empty;
					m_dns_address = string.Empty;
					m_dhcp_address = string.Empty;
					m_dg_address = string.Empty;

					//ネットワーク情報の取得。ネットワーク情報の記録。
					getNetworkInfo();
					//プロキシの情報取得。プロキシ情報の記録。
					getProxyInfo();

					//ログへの出力
					writeLog(timing);
					writeLog("Ethernet or wireless:" + m_wire);
					writeLog("Proxy Setting:" + m_proxy);
					writeLog("Proxy Information:" + m_proxy_info);
					writeLog("IPv4 Address:" + m_ipv4Address);
					writeLog("IPv6 Address:" + m_ipv6Address);
					writeLog("DHCP Enable:" + m_dhcp_enable);
					writeLog("DNS Server Address:" +m_dns_address);
					writeLog("DHCP Server Address:" +m_dhcp_address);
					writeLog("Default Gateway Address:" +m_dg_address);
				}
				catch { }
			}
		}

		/// <summary>ファイルに記録</summary>
		/// <param name="logDetail">記録するログ内容</param>
		private void writeLog(string logDetail)
		{
			ipConfigBiz.Info(logDetail);
		}

		/// <summary>プロキシ情報を取得</summary>
		private void getProxyInfo()
		{
			//プロキシ情報
			if(Properties.Settings.Default.ProxyType == ProxyType.Manual)
			{
				m_proxy = ("manual");
				// Logged as host and port joined by a slash; for example, host "proxy" with port
				// 8080 gives "proxy/8080". Any ProxyType other than Manual leaves the information
				// empty.
				m_proxy_info = Properties.Settings.Default.ProxyHost + "/" + Properties.Settings.Default.ProxyPort.ToString();
			}
			else
			{
				m_proxy = ("no_proxy");
			}
		}

		/// <summary> ネットワーク情報を取得</summary>
		private void getNetworkInfo()
		{
			//ネットワーク情報の取得。
			NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();
			// Adapters are checked in the order GetAllNetworkInterfaces returns them. Only
			// adapters that are Up and of Ethernet or Wi-Fi type count, and the first such adapter
			// ends the loop through the break at the end of its branch.
			foreach(NetworkInterface networkInterface in adapters)
			{
				//有線
				bool isEthernet = networkInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet && networkInterface.OperationalStatus == OperationalStatus.Up;
				//無線
				bool isWireless = networkInterface.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 && networkInterface.OperationalStatus == OperationalStatus.Up;
				if(isEthernet)
				{
					m_wire = "wired";
					IPInterfaceProperties ipProperties = networkInterface.GetIPProperties();
					
					//IPアドレスが割り振られていない場合
					if(ipProperties.UnicastAddresses.Count <= 0)
					{
						// With no unicast address the scan stops here. Only the wired label is
						// set, every address field stays empty, and later adapters are not
						// examined.
						break;
					}
					UnicastIPAddressInformationCollection unicastAddresses = ipProperties.UnicastAddresses;

					//IPアドレスの取得
					foreach(UnicastIPAddressInformation unicastAddress in unicastAddresses)
					{
						//IPv4
						if(unicastAddress.Address.AddressFamily == AddressFamily.InterNetwork)
						{
							// If an adapter has several addresses of one family, the last one in
							// the collection is kept.
							m_ipv4Address = (unicastAddress.Address.ToString());
						}
						//IPv6
						if(unicastAddress.Address.AddressFamily == AddressFamily.InterNetworkV6)
						{
							m_ipv6Address = (unicastAddress.Address.ToString());
						}
					}

					//IPv4 Properties
					IPv4InterfaceProperties ipv4Properties = ipProperties.GetIPv4Properties();

					//DHCPの情報。
					if(ipv4Properties.IsDhcpEnabled)
					{
						m_dhcp_enable = ("DHCP");
					}
					else
					{
						m_dhcp_enable = ("Static");
					}

					//DNS
					foreach(IPAddress addr in ipProperties.DnsAddresses)
					{
						// Each DNS, DHCP server and gateway entry is prefixed with CRLF, so they
						// print one per line below their label. An empty collection leaves the
						// field empty.
						m_dns_address += "\r\n" + addr.ToString();
					}

					//DHCP
					foreach(IPAddress addr in ipProperties.DhcpServerAddresses)
					{
						m_dhcp_address += "\r\n" + addr.ToString();
					}
					
					//デフォルトゲートウェイアドレス
					foreach(GatewayIPAddressInformation addr in ipProperties.GatewayAddresses)
					{
						m_dg_address += "\r\n" + addr.Address.ToString();
					}

					break;
				}
				else if(isWireless)
				{
					// Follows the same steps as the wired branch; only the label in the result
					// differs.
					m_wire = "wireless";
					IPInterfaceProperties ipProperties = networkInterface.GetIPProperties();
					
					//IPアドレスが割り振られていない場合
					if(ipProperties.UnicastAddresses.Count <= 0)
					{
						break;
					}
					UnicastIPAddressInformationCollection unicastAddresses = ipProperties.UnicastAddresses;

					//IPアドレスの取得
					foreach(UnicastIPAddressInformation unicastAddress in unicastAddresses)
					{
						//IPv4
						if(unicastAddress.Address.AddressFamily == AddressFamily.InterNetwork)
						{
							m_ipv4Address = (unicastAddress.Address.ToString());
						}
						//IPv6
						else if(unicastAddress.Address.AddressFamily == AddressFamily.InterNetworkV6)
						{
							m_ipv6Address = (unicastAddress.Address.ToString());
						}
					}

					//IPv4 Properties
					IPv4InterfaceProperties ipv4Properties = ipProperties.GetIPv4Properties();

					//DHCPの情報。
					if(ipv4Properties.IsDhcpEnabled)
					{
						m_dhcp_enable = ("DHCP");
					}
					else
					{
						m_dhcp_enable = ("Static");
					}

					//DNS
					foreach(IPAddress addr in ipProperties.DnsAddresses)
					{
						m_dns_address += "\r\n" + addr.ToString();
					}

					//DHCP
					foreach(IPAddress addr in ipProperties.DhcpServerAddresses)
					{
						m_dhcp_address += "\r\n" + addr.ToString();
					}
					
					//デフォルトゲートウェイアドレス
					foreach(GatewayIPAddressInformation addr in ipProperties.GatewayAddresses)
					{
						m_dg_address += "\r\n" + addr.Address.ToString();
					}

					break;
				}

			}
		}
	}
}
