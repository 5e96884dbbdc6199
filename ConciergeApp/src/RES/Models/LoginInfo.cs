namespace RES.Models
{
    /// <summary>
    /// ログイン情報
    /// </summary>
    public class LoginInfo
    {
        public string name;         //!< ログインユーザ名
        /// <summary>
        /// Not in the service's answer: set by the client from the sign-in (session cookie) and
        /// the token request.
        /// </summary>
        public string session_id;
        public string access_token;
    }
}
