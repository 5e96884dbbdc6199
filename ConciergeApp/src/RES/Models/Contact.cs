namespace RES.Models
{
    /// <summary>
    /// サービスに登録された連絡先
    /// </summary>
    public class Contact
    {
        public string udc_id; //!< 連絡先ID (cid)
        public string name;   //!< 表示名
        public string role;   //!< 役割
    }
}
