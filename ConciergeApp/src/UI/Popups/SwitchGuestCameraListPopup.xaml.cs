using System.Collections.Generic;
using ConciergeApp.Utility;
using static ConciergeApp.States.Event;
using Target = ConciergeApp.Utility.SwitchCameraListItemModel.SwitchCameraTarget;

namespace ConciergeApp.UI.Popups
{
	/// <summary>
	/// ゲストのカメラの切り替え一覧（メインカメラ、サブカメラ）
	/// </summary>
	public partial class SwitchGuestCameraListPopup : ListPopup
	{
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(SwitchGuestCameraListPopup));

		public SwitchGuestCameraListPopup(IAppContext appContext, IConferenceCameraAttributes confCameraAttributes)
		{
			InitializeComponent();
			this.appContext = appContext;

			// The sub camera can be chosen only while the guest has one connected.
			Target current = confCameraAttributes.GuestCameraTarget;
			// For the guest, "main" and "sub" take the place of a device path. The sub row's last
			// argument is false when no sub camera name is reported.
			CameraListBox.ItemsSource = new List<SwitchCameraListItemModel>
			{
				new SwitchCameraListItemModel(confCameraAttributes.GuestMainCameraName, "main", Target.Main, current == Target.Main),
				new SwitchCameraListItemModel(confCameraAttributes.GuestSubCameraName ?? "", "sub", Target.Sub, current == Target.Sub,
					!string.IsNullOrEmpty(confCameraAttributes.GuestSubCameraName)),
			};
		}

		/// <summary>
		/// 選んだカメラへの切り替えを通知する（イベントの付加情報は選んだ項目）
		/// </summary>
		protected override bool select(object selected)
		{
			SwitchCameraListItemModel item = (SwitchCameraListItemModel)selected;
			if (log.IsInfoEnabled)
				log.InfoFormat("SwitchGuestCameraList selected: {0} ({1})", item.deviceName, item.switchCameraTarget);

			// The whole item is sent, so the receiver gets both the target and the name.
			appContext.triggerEvent(EventType.UISwitchGuestCamera, item);
			return true;
		}
	}
}
