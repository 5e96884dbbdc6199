namespace ConciergeApp.Utility
{
    /// <summary>
    /// スキル情報を扱うインターフェース。
    /// </summary>
    public interface ISkill
    {
        /// <summary>
        /// コード名
        /// </summary>
        string Code { get; }
        
        /// <summary>
        /// スキル情報の説明文
        /// </summary>
        string Description { get; }
    }
}
