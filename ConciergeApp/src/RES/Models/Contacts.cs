using System.Collections.Generic;

namespace RES.Models
{
    /// <summary>
    /// 連絡先一覧
    /// </summary>
    public class Contacts
    {
        /// <summary>
        /// A public field rather than a property, so it is null until assigned.
        /// </summary>
        public List<Contact> contacts;
    }
}
