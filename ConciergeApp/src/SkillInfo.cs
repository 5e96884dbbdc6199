namespace ConciergeApp {
	/// <summary>
	/// 依頼・会議のスキル情報を表現するクラスです。
	/// </summary>
	public class SkillInfo {

		/// <summary>
		/// インスタンスを生成します。
		/// </summary>
		/// <param name="name">スキル名（スキルを指定しない依頼は "dummy" または空文字）</param>
		public SkillInfo(string name) {
			Name = name;
		}

		/// <summary>スキル名</summary>
		public string Name { get; set; }

		public override string ToString() {
			return Name;
		}
	}
}
