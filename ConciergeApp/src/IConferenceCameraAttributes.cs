using SwitchCameraTarget = ConciergeApp.Utility.SwitchCameraListItemModel.SwitchCameraTarget;

namespace ConciergeApp {
	/// <summary>
	/// 会議中のカメラの状態。会議状態が持ち、カメラ切り替えのポップアップが読みます。
	/// </summary>
	public interface IConferenceCameraAttributes {
		/// <summary>ゲストのメインカメラ名（機器情報が来るまでは null）</summary>
		string GuestMainCameraName { get; }

		/// <summary>ゲストのサブカメラ名（ないときは null か空文字）</summary>
		string GuestSubCameraName { get; }

		/// <summary>ゲストが今使っているカメラ</summary>
		SwitchCameraTarget GuestCameraTarget { get; }
	}
}
