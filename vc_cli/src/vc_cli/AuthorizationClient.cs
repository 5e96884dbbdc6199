using System;

namespace vc_cli
{
    /// <summary>
    /// <para>English:a class to manage the communication with the authorization server.</para>
    /// <para>Japanese:承認サーバとの通信を管理するクラス。</para>
    /// </summary>
    public partial class AuthorizationClient : IDisposable
    {
        /// <summary>
        /// Native object pointer, released through ReleaseUnmanagedResources on both explicit
        /// disposal and finalization.
        /// </summary>
        unsafe internal vc.AuthorizationClient* m_vcAuthorizationClient;

        /// <summary>
        /// <para>English:an error for authorization.</para>
        /// <para>Japanese:認証のエラー。</para>
        /// </summary>
        public enum AuthorizationError
        {
            /// <summary>
            /// Values run consecutively from 0, so NO_AUTHORIZATION_CODE is 19. The exception
            /// constructor casts these to AuthClient.AuthError by number, so inserting or
            /// reordering a member shifts every later value and breaks that mapping.
            /// </summary>
            INVALID_CLIENT = 0,//!< <para>English:Cliend authentication failed</para><para>Japanese:クライアント認証に失敗。</para>
            INVALID_GRANT = INVALID_CLIENT+1,//!< <para>English:Invalid grant</para><para>Japanese:クライアント認証に失敗。</para>
            INVALID_REQUEST = INVALID_GRANT+1,//!< <para>English:Invalid request</para><para>Japanese:無効なリクエスト。</para>
            INVALID_RESPONSE = INVALID_REQUEST + 1,//!< <para>English:Invalid response</para><para>Japanese:無効な返信。</para>
            INVALID_SCOPE = INVALID_RESPONSE + 1,//!< <para>English:Invalid scope</para><para>Japanese:無効な範囲。</para>
            NETWORK_ERROR = INVALID_SCOPE + 1,//!< <para>English:Network Error</para><para>Japanese:ネットワークエラー。</para>
            PROXY_AUTHENTICATION_FAILED = NETWORK_ERROR + 1,//!< <para>English:Proxy authentication failed</para><para>Japanese:プロキシ認証に失敗。</para>
            TIME_OUT = PROXY_AUTHENTICATION_FAILED + 1,//!< <para>English:Timeout</para><para>Japanese:タイムアウト。</para>
            UNAUTHORIZED_CLIENT = TIME_OUT + 1,//!< <para>English:Unauthorized client</para><para>Japanese:未認証のクライアント。</para>
            UNKNOWN_ERROR = UNAUTHORIZED_CLIENT + 1,//!< <para>English:An unknown error</para><para>Japanese:未知のエラー。</para>
            UNSUPPORTED_GRANT_TYPE = UNKNOWN_ERROR + 1,//!< <para>English:Unsupported grant type</para><para>Japanese:サポートされていない担保タイプ。</para>
            /// <summary>
            /// Equals 11. The members below it continue from 12, so a range check against this
            /// value leaves them out.
            /// </summary>
            AUTH_ERROR_COUNT = UNSUPPORTED_GRANT_TYPE + 1,//!< <para>English:Number of errors</para><para>Japanese:エラー数。</para>
            ACCESS_DENIED = AUTH_ERROR_COUNT + 1,//!< <para>English:Access denied</para><para>Japanese:アクセスが拒否されました。</para>
            UNSUPPORTED_RESPONSE_TYPE = ACCESS_DENIED + 1,//!< <para>English:Unsupported response type</para><para>Japanese:サポートされていない応答タイプ。</para>
            SERVER_ERROR = UNSUPPORTED_RESPONSE_TYPE + 1,//!< <para>English:Server Error</para><para>Japanese:サーバーエラー。</para>
            TEMPORARILY_UNAVAILABLE = SERVER_ERROR + 1,//!< <para>English:Can not communicate with the authorization server</para><para>Japanese:承認サーバと通信できません。</para>
            NO_LOCATION_HEADER = TEMPORARILY_UNAVAILABLE + 1,//!< <para>English:Unable to retrieve Location from the authorization server</para><para>Japanese:承認サーバからLocationを取得できません。</para>
            NO_QUERY_PARAMETER = NO_LOCATION_HEADER + 1,//!< <para>English:No query parameter</para><para>Japanese:承認サーバのURLにクエリパラメータが含まれていません。</para>
            UNEXPECTED_STATE = NO_QUERY_PARAMETER + 1,//!< <para>English:Got state which differing from SDK state</para><para>Japanese:SDKのstateと異なっているstateを取得しました。</para>
            NO_AUTHORIZATION_CODE = UNEXPECTED_STATE + 1//!< <para>English:Unable to retrieve authorization_code from the authorization server</para><para>Japanese:承認サーバからauthorization_code取得できません。</para>
        }

        /// <summary>
        /// <para>English:An exception to have the type of Callback error.</para>
        /// <para>Japanese:コールバックエラーの種類を持つ例外。</para>
        /// </summary>
        public class AuthorizationClientException : AuthClient.AuthClientException
        {
            /// <summary>
            /// Keeps the original value as well, so getError returns this enum type while the base
            /// class gets the cast value.
            /// </summary>
            public AuthorizationClientException(AuthorizationError error, string detailMessage)
                : base((AuthClient.AuthError)error, detailMessage)
            {
                m_authorizationError = error;
            }

            /// <summary>
            /// <para>English:Gets the type of error.</para>
            /// <para>Japanese:エラーの種類を取得。</para>
            /// </summary>
            /// <returns>
            /// <para>English:Error type enumeration.</para>
            /// <para>Japanese:エラー種類の列挙。</para>
            /// </returns>
            public AuthorizationError getError()
            {
                return m_authorizationError;
            }

            private AuthorizationError m_authorizationError;
        }

        #region IDisposable_pattern
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        unsafe protected virtual void Dispose(bool disposing)
        {
            // Both branches release the same native resources, so explicit disposal and
            // finalization behave alike.
            if (disposing)
            {
                ReleaseUnmanagedResources();
            }
            else 
            {
                ReleaseUnmanagedResources();
            }
        }
        public void Dispose()
        {
            // Suppressing finalization after the release stops the finalizer from releasing the
            // native object a second time.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        private void ReleaseManagedResources()
        {
            ReleaseUnmanagedResources();
        }

        /// <summary>
        /// Destroys the native client once; a second call finds the pointer cleared.
        /// </summary>
        unsafe private void ReleaseUnmanagedResources()
        {
            if (null != m_vcAuthorizationClient)
            {
                vc.Client.destroy(m_vcAuthorizationClient);
                m_vcAuthorizationClient = null;
            }
        }

        #region IDisposable_pattern
        /// <summary>
        /// Runs only when Dispose was never called, and then releases native resources on the
        /// finalizer thread.
        /// </summary>
        ~AuthorizationClient()
        {
            Dispose(false);
        }
        #endregion
    }
}
