namespace RES
{
    /// <summary>
    /// OAuthクライアント情報
    /// </summary>
    public class ClientInfo
    {
        /// <summary>
        /// consoleUri is the base of the service's JSON API and may be null; useBasicAuth sends the
        /// client id and secret of a token request in a basic header instead of the form.
        /// </summary>
        public ClientInfo(string clientId, string clientSecret, string redirectUri, string endpoint, string consoleUri, string scope, bool useBasicAuth)
        {
            ClientId = clientId;
            ClientSecret = clientSecret;
            RedirectUri = redirectUri;
            Endpoint = endpoint;
            ConsoleUri = consoleUri;
            Scope = scope;
            UseBasicAuth = useBasicAuth;
        }

        public string ClientId { get; private set; }
        public string ClientSecret { get; private set; }
        public string RedirectUri { get; private set; }
        public string Endpoint { get; private set; }
        public string ConsoleUri { get; private set; }
        public string Scope { get; private set; }
        public bool UseBasicAuth { get; private set; }
    }
}
