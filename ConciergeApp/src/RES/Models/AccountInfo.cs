namespace RES.Models
{
    /// <summary>
    /// クライアント情報送信後のアカウント情報
    /// </summary>
    public class AccountInfo
    {
    }
}
