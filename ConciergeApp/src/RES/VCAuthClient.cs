using System;
using log4net;
using static RES.Util;
using static vc_cli.AuthorizationClient;

namespace RES
{
    /// <summary>
    /// ビデオ会議サービスの認証クライアント
    /// </summary>
    public class VCAuthClient : IVCAuthClient
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(VCAuthClient));

        private readonly ClientInfo client;
        private readonly ProxySetting? proxy;
        /// <summary>
        /// Sent by AuthAuthorize and expected back by AuthorizeCallback.
        /// </summary>
        private string state;

        public VCAuthClient(ClientInfo client, ProxySetting? proxy)
        {
            this.client = client;
            this.proxy = proxy;
        }

        /// <summary>
        /// Returns the identity provider's URL that the service redirects to.
        /// </summary>
        public string AuthAuthorize()
        {
            state = Guid.NewGuid().ToString("N");
            IHttpClient http = new HttpClient();
            http.CreateRequest(client.Endpoint + "/oauth/authorize", "GET", null,
                Params("response_type", "code", "client_id", client.ClientId, "redirect_uri", client.RedirectUri, "scope", client.Scope, "state", state), proxy);
            return redirect(http);
        }

        /// <summary>
        /// Opens the identity provider's URL with the sign-in session; returns the service's
        /// callback URL.
        /// </summary>
        public string IdPAuthorize(string url, string sessionId)
        {
            IHttpClient http = new HttpClient();
            http.CreateRequest(url, "GET", null, null, proxy);
            http.AddCookie(SessionCookieName, sessionId);
            return redirect(http);
        }

        /// <summary>
        /// Opens the service's callback URL; returns the authorization code of its redirect.
        /// </summary>
        public string AuthorizeCallback(string url)
        {
            IHttpClient http = new HttpClient();
            http.CreateRequest(url, "GET", null, null, proxy);
            string location = redirect(http);
            if (GetQueryValue(location, "state") != state)
                throw new AuthorizationClientException(AuthorizationError.UNEXPECTED_STATE, location);
            string code = GetQueryValue(location, "code");
            if (code == null) throw new AuthorizationClientException(AuthorizationError.NO_AUTHORIZATION_CODE, location);
            if (log.IsInfoEnabled) log.Info("got authorization code");
            return code;
        }

        private static string redirect(IHttpClient http)
        {
            string location = http.RequestAndGetRedirectLocation();
            if (location == null) throw new AuthorizationClientException(AuthorizationError.NO_LOCATION_HEADER, "no Location");
            return location;
        }
    }
}
