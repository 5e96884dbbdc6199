namespace ConciergeApp {
	/// <summary>
	/// 会議中の画面シェアの状態。会議状態が持ち、会議ウィンドウとそのポップアップが読みます。
	/// </summary>
	public interface IConferenceAttributes {
		/// <summary>自分が画面シェア中かどうか</summary>
		bool IsScreenSharing { get; }
	}
}
