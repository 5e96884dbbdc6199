using System;
using System.Collections.Generic;

namespace vc_cli
{
    /// <summary>
    /// <para>English:Base class of the exceptions of this library.</para>
    /// <para>Japanese:このライブラリの例外の基底クラス。</para>
    /// </summary>
    public class VCException : Exception
    {
        public VCException() : base() { }

        public VCException(string message) : base(message) { }

        /// <summary>
        /// Holds no native resource; the client exceptions call it when their constructor fails.
        /// </summary>
        protected virtual void Dispose(bool disposing) { }
    }

    /// <summary>
    /// <para>English:An exception of the session.</para>
    /// <para>Japanese:セッションの例外。</para>
    /// </summary>
    public class SessionException : VCException
    {
        public enum SessionError
        {
            INTERNAL_ERROR,
            LOGIN_NETWORK_ERROR,
            LOGIN_CONFLICT,
            LOGIN_PROXY_AUTHENTICATION_REQUIRED,
            LOGIN_REQUEST_TIMEOUT,
            LOGIN_TIMEOUT,
            LOGIN_TIMED_OUT,
            SESSION_ERROR_EXCLUSIVE,
        }

        public enum SessionDetailError
        {
            CONTACT_ERROR_UNKNOWN,
        }

        private SessionError error;

        public SessionException(SessionError error, SessionDetailError detailError, string detailMessage)
            : base(detailMessage)
        {
            this.error = error;
        }

        public SessionError getError() => error;
    }

    /// <summary>
    /// <para>English:An exception of the conference.</para>
    /// <para>Japanese:会議の例外。</para>
    /// </summary>
    public class ConferenceException : VCException
    {
        public enum ConferenceError
        {
            INTERNAL_ERROR,
        }

        public enum ConferenceDetailError
        {
            CONFERENCE_ERROR_UNKNOWN,
        }

        private ConferenceError error;

        public ConferenceException(ConferenceError error, ConferenceDetailError detailError, string detailMessage)
            : base(detailMessage)
        {
            this.error = error;
        }

        public ConferenceError getError() => error;
    }

    /// <summary>
    /// <para>English:Token given by the authorization, used to log in.</para>
    /// <para>Japanese:ログインに使う認可トークン。</para>
    /// </summary>
    public class AuthToken
    {
        private string accessToken;

        public AuthToken(string accessToken)
        {
            this.accessToken = accessToken;
        }

        public string getAccessToken() => accessToken;
    }

    /// <summary>
    /// <para>English:Proxy setting of the HTTP connections.</para>
    /// <para>Japanese:HTTP接続のプロキシ設定。</para>
    /// </summary>
    public class HttpProxySetting
    {
        private string host;
        private int port;
        private bool enabled;
        private string username;
        private string password;
        private bool authenticationEnabled;

        public HttpProxySetting(string host, int port, bool enabled)
            : this(host, port, enabled, "", "", false)
        {
        }

        public HttpProxySetting(string host, int port, bool enabled, string username, string password, bool authenticationEnabled)
        {
            this.host = host;
            this.port = port;
            this.enabled = enabled;
            this.username = username;
            this.password = password;
            this.authenticationEnabled = authenticationEnabled;
        }

        public string getHost() => host;
        public int getPort() => port;
        public bool isEnabled() => enabled;
        public string getUsername() => username;
        public string getPassword() => password;
        public bool isAuthenticationEnabled() => authenticationEnabled;
    }

    /// <summary>
    /// <para>English:Attributes of a recording source.</para>
    /// <para>Japanese:録画ソースの属性。</para>
    /// </summary>
    public class RecorderSourceAttribute
    {
        public enum AttributeGroup
        {
        }

        public class UserID
        {
        }
    }
}

namespace vc_cli.AuthClient
{
    /// <summary>
    /// <para>English:Error of the authorization clients.</para>
    /// <para>Japanese:認可クライアントのエラー。</para>
    /// </summary>
    public enum AuthError
    {
        /// <summary>
        /// Numbered like AuthorizationClient.AuthorizationError up to its count, which casts into
        /// this enum by number; the last two lie past every AuthorizationError value.
        /// </summary>
        INVALID_CLIENT,
        INVALID_GRANT,
        INVALID_REQUEST,
        INVALID_RESPONSE,
        INVALID_SCOPE,
        NETWORK_ERROR,
        PROXY_AUTH_ERROR,
        TIMEOUT,
        UNAUTHORIZED_CLIENT,
        UNKNOWN_ERROR,
        UNSUPPORTED_GRANT_TYPE,
        WEB_PROTOCOL_ERROR = 20,
        INVALID_PARAM = 21,
    }

    public class AuthClientException : VCException
    {
        private AuthError error;

        public AuthClientException(AuthError error, string detailMessage)
            : base(detailMessage)
        {
            bool stored = false;
            try
            {
                this.error = error;
                stored = true;
            }
            finally
            {
                if (!stored)
                    base.Dispose(true);
            }
        }

        public AuthError getError() => error;
    }
}
