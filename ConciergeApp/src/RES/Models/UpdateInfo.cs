using System;
using System.Globalization;

namespace RES.Models
{
    /// <summary>
    /// アップデート情報
    /// </summary>
    public class UpdateInfo
    {
        public string version;      //!< 最新バージョン
        public string download_uri; //!< 更新のダウンロード先
        public string force_date;   //!< この日時以降は強制更新 (省略可)

        /// <summary>
        /// None when the running version is not older than the latest; otherwise Force from
        /// force_date on, and Need before it or without it.
        /// </summary>
        public UpdateType GetUpdateType(Version current, DateTime now)
        {
            if (string.IsNullOrEmpty(version) || current >= new Version(version)) return UpdateType.None;
            if (!string.IsNullOrEmpty(force_date) && now >= DateTime.Parse(force_date, CultureInfo.InvariantCulture)) return UpdateType.Force;
            return UpdateType.Need;
        }
    }
}
