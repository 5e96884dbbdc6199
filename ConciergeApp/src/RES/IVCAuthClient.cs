/*
 * Declares the video conference sign-in steps: authorize, IdP authorize with a session, and
 * callback.
 */
namespace RES
{
    /// <summary>
    /// ビデオ会議サービスの認証クライアント
    /// </summary>
    public interface IVCAuthClient
    {
        string AuthAuthorize();
        string IdPAuthorize(string url, string sessionId);
        string AuthorizeCallback(string url);
    }
}
