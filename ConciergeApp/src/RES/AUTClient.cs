using System;
using System.Net;
using log4net;
using RES.Models;
using vc_cli.AuthClient;
using static RES.Util;

namespace RES
{
    /// <summary>
    /// 認証サービスのクライアント
    /// </summary>
    public class AUTClient : IAUTClient
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(AUTClient));

        private readonly ClientInfo client;
        private readonly ProxySetting? proxy;

        public AUTClient(ClientInfo client, ProxySetting? proxy)
        {
            this.client = client;
            this.proxy = proxy;
        }

        /// <summary>
        /// Returns the session id that the service sets as a cookie.
        /// </summary>
        public string LoginMailAddress(string tenantId, string mailaddress, string password)
        {
            return login(tenantId, "mailaddress", mailaddress, password);
        }

        public string LoginUserId(string tenantId, string userId, string password)
        {
            return login(tenantId, "user_id", userId, password);
        }

        /// <summary>
        /// Returns the authorization code from the redirect of the authorize request.
        /// </summary>
        public string OAuthProviderAuthorize(string sessionId)
        {
            IHttpClient http = new HttpClient();
            http.CreateRequest(client.Endpoint + "/oauth/authorize", "GET", null,
                Params("response_type", "code", "client_id", client.ClientId, "redirect_uri", client.RedirectUri, "scope", client.Scope), proxy);
            http.AddCookie(SessionCookieName, sessionId);
            string code = http.RequestAndGetRedirectLocation("code");
            if (code == null) throw new AuthClientException(AuthError.WEB_PROTOCOL_ERROR, "no authorization code");
            return code;
        }

        /// <summary>
        /// Returns the access token.
        /// </summary>
        public string OAuthProviderToken(string code)
        {
            return RequestToken(client, code, proxy).access_token;
        }

        /// <summary>
        /// Signs in with the mail address and fetches the login information with the token got
        /// for it.
        /// </summary>
        public LoginInfo LoginInfo(string mailAddress, string password)
        {
            string sessionId = LoginMailAddress(null, mailAddress, password);
            string token = OAuthProviderToken(OAuthProviderAuthorize(sessionId));
            LoginInfo info = GetJSON<LoginInfo>(client.ConsoleUri + "/api/login_info", token, proxy);
            info.session_id = sessionId;
            info.access_token = token;
            return info;
        }

        /// <summary>
        /// Sends the app version; a failed request is tried again up to retryCount times.
        /// </summary>
        public AccountInfo UploadClientInfo(string token, string app_version, int retryCount)
        {
            for (int i = 0; ; i++)
            {
                try
                {
                    IHttpClient http = new HttpClient();
                    http.CreateRequest(client.ConsoleUri + "/api/client_info", "POST", JSONContentType,
                        Params("app_version", app_version, "os_version", Environment.OSVersion.VersionString), proxy);
                    http.AddBearerHeader(token);
                    return FromJSON<AccountInfo>(http.RequestAndGetJSONBody());
                }
                catch (WebException e) when (i < retryCount)
                {
                    if (log.IsWarnEnabled) log.WarnFormat("UploadClientInfo failed ({0}), retry {1}", e.Message, i + 1);
                }
            }
        }

        /// <summary>
        /// Wrong credentials get no session cookie and give INVALID_PARAM.
        /// </summary>
        private string login(string tenantId, string idName, string id, string password)
        {
            IHttpClient http = new HttpClient();
            http.CreateRequest(client.Endpoint + "/login/" + idName, "POST", FormContentType,
                Params("tenant_id", tenantId, idName, id, "password", password), proxy);
            string sessionId = http.RequestAndGetCookieValue(SessionCookieName);
            if (string.IsNullOrEmpty(sessionId)) throw new AuthClientException(AuthError.INVALID_PARAM, "sign-in failed");
            if (log.IsInfoEnabled) log.InfoFormat("signed in by {0}", idName);
            return sessionId;
        }
    }
}
