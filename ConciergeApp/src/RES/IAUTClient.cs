/*
 * Declares the authentication service client: login by mail address or user ID within a tenant,
 * the OAuth authorize and token steps, login info lookup, and client info upload with a retry
 * count.
 */
using RES.Models;

namespace RES
{
    /// <summary>
    /// 認証サービスのクライアント
    /// </summary>
    public interface IAUTClient
    {
        string LoginMailAddress(string tenantId, string mailaddress, string password);
        string LoginUserId(string tenantId, string userId, string password);
        string OAuthProviderAuthorize(string sessionId);
        string OAuthProviderToken(string code);
        LoginInfo LoginInfo(string mailAddress, string password);
        AccountInfo UploadClientInfo(string token, string app_version, int retryCount);
    }
}
