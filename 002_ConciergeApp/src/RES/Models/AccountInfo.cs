namespace RES.Models
{
    /// <summary>
    /// クライアント情報送信後のアカウント情報
    /// </summary>
    public class AccountInfo
    {
        public string udc_id;       //!< 連絡先ID (cid)
        public string name;         //!< 表示名
        public string mail_address; //!< メールアドレス
        public string app_version;  //!< 送信したアプリバージョン
    }
}
