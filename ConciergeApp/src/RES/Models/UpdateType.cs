namespace RES.Models
{
    /// <summary>
    /// アップデート種別
    /// </summary>
    public enum UpdateType
    {
        /// <summary>
        /// Ordered by strength: None 0, Need 1, Force 2, so numeric comparisons rely on this order.
        /// </summary>
        None, //!< 更新なし
        Need, //!< 更新あり
        Force //!< 強制更新
    }
}
