using System.Collections.Generic;

namespace RES.Models
{
    /// <summary>
    /// コンシェルジュのスキル
    /// </summary>
    public class ConciergeSkills
    {
        public List<string> skills; //!< スキルコード

        /// <summary>
        /// The skill codes; empty, never null, when the service gave none.
        /// </summary>
        public List<string> SkillList()
        {
            return new List<string>(skills ?? new List<string>());
        }
    }
}
