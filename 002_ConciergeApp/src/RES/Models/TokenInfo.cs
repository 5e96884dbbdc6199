namespace RES.Models
{
    /// <summary>
    /// OAuthトークン
    /// </summary>
    public class TokenInfo
    {
        public string access_token;
        public string token_type;
        public string refresh_token;
        public int expires_in; //!< 有効期間(秒)
    }
}
