using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using ConciergeApp.Utility;
using static ConciergeApp.States.Event;
using Target = ConciergeApp.Utility.SwitchCameraListItemModel.SwitchCameraTarget;

namespace ConciergeApp.UI.Popups
{
	/// <summary>
	/// ゲストのカメラの切り替え一覧（メインカメラ、サブカメラ）
	/// </summary>
	public partial class SwitchGuestCameraListPopup : Popup
	{
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(SwitchGuestCameraListPopup));

		private readonly IAppContext appContext;

		public SwitchGuestCameraListPopup(IAppContext appContext, IConferenceCameraAttributes confCameraAttributes)
		{
			InitializeComponent();
			this.appContext = appContext;

			// The sub camera can be chosen only while the guest has one connected.
			Target current = confCameraAttributes.GuestCameraTarget;
			CameraListBox.ItemsSource = new List<SwitchCameraListItemModel>
			{
				new SwitchCameraListItemModel(confCameraAttributes.GuestMainCameraName, "main", Target.Main, current == Target.Main),
				new SwitchCameraListItemModel(confCameraAttributes.GuestSubCameraName ?? "", "sub", Target.Sub, current == Target.Sub,
					!string.IsNullOrEmpty(confCameraAttributes.GuestSubCameraName)),
			};
		}

		/// <summary>
		/// ボタンの上に開く
		/// </summary>
		public void Show(Button target)
		{
			PlacementTarget = target;
			IsOpen = true;
		}

		public void Close()
		{
			IsOpen = false;
		}

		/// <summary>
		/// 選んだカメラへの切り替えを通知する（イベントの付加情報は選んだ項目）
		/// </summary>
		private void onCameraListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			SwitchCameraListItemModel item = CameraListBox.SelectedItem as SwitchCameraListItemModel;
			if (item == null)
				return;

			if (log.IsInfoEnabled)
				log.InfoFormat("SwitchGuestCameraList selected: {0} ({1})", item.deviceName, item.switchCameraTarget);

			appContext.triggerEvent(EventType.UISwitchGuestCamera, item);
			Close();
		}
	}
}
