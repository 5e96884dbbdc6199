using System.Collections.Generic;
using ConciergeApp.Utility;
using Target = ConciergeApp.Utility.SwitchCameraListItemModel.SwitchCameraTarget;

namespace ConciergeApp.UI.Popups
{
	/// <summary>
	/// 自分のカメラの切り替え一覧（使用中のカメラ、他のカメラ、カメラオフ）
	/// </summary>
	public partial class SwitchCameraListPopup : ListPopup
	{
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(SwitchCameraListPopup));

		private readonly Properties.Settings settings = Properties.Settings.Default;

		public SwitchCameraListPopup(IAppContext appContext, IConferenceCameraAttributes confCameraAttributes)
		{
			InitializeComponent();
			this.appContext = appContext;

			// The camera in use is the main one; every other camera is offered as a sub camera.
			List<SwitchCameraListItemModel> items = new List<SwitchCameraListItemModel>();
			foreach (CDevice camera in CDevice.getCameraList())
			{
				// Matched by device path, the key the settings store. While the camera is muted,
				// only the Camera off row is marked current.
				bool inUse = camera.Path == settings.CameraDevice;
				items.Add(new SwitchCameraListItemModel(camera.Name, camera.Path, inUse ? Target.Main : Target.Sub, inUse && !settings.CameraMute));
			}
			// The Camera off row has no device path.
			items.Add(new SwitchCameraListItemModel((string)FindResource("CameraOffLabel"), null, Target.Mute, settings.CameraMute));
			CameraListBox.ItemsSource = items;
		}

		/// <summary>
		/// 選んだカメラに切り替える。カメラのミュートは ConferenceWindow が設定変更から会議へ反映する。
		/// </summary>
		protected override bool select(object selected)
		{
			SwitchCameraListItemModel item = (SwitchCameraListItemModel)selected;
			if (log.IsInfoEnabled)
				log.InfoFormat("SwitchCameraList selected: {0} ({1})", item.deviceName, item.switchCameraTarget);

			if (item.switchCameraTarget == Target.Mute)
			{
				// The stored device is left as it is. Picking a camera later clears the mute.
				settings.CameraMute = true;
			}
			else
			{
				// cameraType holds the device path for own cameras.
				try
				{
					// The conference switches first. Settings change only if it succeeds, so a
					// failure returns false and leaves both unchanged.
					appContext.Conference.setCameraDevice(item.cameraType);
				}
				catch (System.Exception ex)
				{
					if (log.IsErrorEnabled)
						log.ErrorFormat("Exception on Conference.setCameraDevice(): {0}({1})", ex.GetType(), ex.Message);
					return false;
				}
				settings.CameraDevice = item.cameraType;
				settings.CameraMute = false;
			}
			return true;
		}
	}
}
