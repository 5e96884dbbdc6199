/*
 * Holds a proxy host, port and optional credentials, set only by the constructor, and turns them
 * into a WebProxy; HttpClient applies it only when its nullable setting has a value.
 */
using System.Net;

namespace RES
{
    /// <summary>
    /// HTTP通信で使うプロキシ設定
    /// </summary>
    public struct ProxySetting
    {
        public ProxySetting(string host, int port, string userName, string password)
        {
            Host = host;
            Port = port;
            UserName = userName;
            Password = password;
        }

        public string Host { get; private set; }
        public int Port { get; private set; }
        public string UserName { get; private set; }
        public string Password { get; private set; }

        /// <summary>
        /// Credentials are given only when a user name is set.
        /// </summary>
        public IWebProxy ToWebProxy()
        {
            var proxy = new WebProxy(Host, Port);
            // A null or empty user name leaves Credentials unset, so any Password is then ignored.
            if (!string.IsNullOrEmpty(UserName)) proxy.Credentials = new NetworkCredential(UserName, Password);
            return proxy;
        }
    }
}
