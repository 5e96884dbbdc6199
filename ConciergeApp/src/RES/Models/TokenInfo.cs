namespace RES.Models
{
    /// <summary>
    /// OAuthトークン
    /// </summary>
    public class TokenInfo
    {
        public string access_token;
    }
}
