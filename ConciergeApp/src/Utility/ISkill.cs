/*
 * Defines skill info and Skill, a value whose identity is its code alone.
 */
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

namespace ConciergeApp.Utility
{
    /// <summary>
    /// スキル情報。コードが同じなら同じスキルとみなす。
    /// </summary>
    public class Skill : ISkill
    {
        public Skill(string code, string description)
        {
            Code = code;
            Description = description;
        }

        public string Code { get; private set; }

        public string Description { get; private set; }

        /// <summary>
        /// Compares Code only, so the same code with different descriptions is equal. Any ISkill
        /// counts, and null or a non-ISkill gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            ISkill other = obj as ISkill;
            return other != null && Code == other.Code;
        }

        /// <summary>
        /// Hashes Code alone to match Equals, and a null code hashes to 0.
        /// </summary>
        public override int GetHashCode()
        {
            return Code == null ? 0 : Code.GetHashCode();
        }

        public override string ToString()
        {
            // Text output shows the code, not the description.
            return Code;
        }
    }
}
