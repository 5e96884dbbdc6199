using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ConciergeApp.UI
{
	/// <summary>
	/// 会議中の設定画面（カメラ・マイク・スピーカーの機器、ミュート、音量）。
	/// Edits are written to the settings only on OK; the caller then applies them to the
	/// conference.
	/// </summary>
	public partial class SettingWindow : BaseWindow
	{
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(SettingWindow));

		private readonly CVideoPreview videoPreview;

		public SettingWindow(IAppContext appContext, ConferenceWindow window)
			: base(appContext, window)
		{
			InitializeComponent();
			videoPreview = new CVideoPreview(CameraPreviewArea);
			// The preview needs the shown window, so it starts on Loaded.
			Loaded += (object sender, RoutedEventArgs e) => onCameraSelectionChanged(sender, null);
			// The preview is disposed whenever the window closes, after OK or Cancel alike.
			Closed += (object sender, EventArgs e) => videoPreview.Dispose();

			// Devices are kept by path, except the ringing speaker, which is played by name.
			selectDevice(MicComboBox, CDevice.getMicList(), device => device.Path == Settings.MicDevice);
			selectDevice(SpeakerComboBox, CDevice.getSpeakerList(), device => device.Path == Settings.SpeakerDeviceForTalking);
			// Both speaker boxes share one device list. If nothing matches, the first device is
			// selected, and OK then saves that device.
			selectDevice(RingingSpeakerComboBox, CDevice.getSpeakerList(), device => device.Name == Settings.SpeakerDeviceForRinging);
			selectDevice(CameraComboBox, CDevice.getCameraList(), device => device.Path == Settings.CameraDevice);

			MicMuteCheckBox.IsChecked = Settings.MicMute;
			MicVolumeSlider.Value = Settings.MicVolume;
			SpeakerMuteCheckBox.IsChecked = Settings.SpeakerMuteForTalking;
			SpeakerVolumeSlider.Value = Settings.SpeakerVolumeForTalking;
		}

		/// <summary>
		/// 機器一覧を設定し、条件に合う機器（なければ先頭）を選ぶ
		/// </summary>
		private static void selectDevice(ComboBox comboBox, CDevice.CList devices, Func<CDevice, bool> isSelected)
		{
			comboBox.ItemsSource = devices;
			// With no match the first device is chosen. With an empty list the selection is null.
			comboBox.SelectedItem = devices.FirstOrDefault(isSelected) ?? devices.FirstOrDefault();
		}

		/// <summary>
		/// 選択中の機器の値（未選択なら現在の値）
		/// </summary>
		private static string selectedDevice(ComboBox comboBox, Func<CDevice, string> value, string current)
		{
			CDevice device = comboBox.SelectedItem as CDevice;
			// A null selection, as with an empty list, keeps the stored value rather than clearing
			// it.
			return device == null ? current : value(device);
		}

		/// <summary>
		/// 選んだカメラのプレビューを表示する
		/// </summary>
		private void onCameraSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Selection changes raised while the constructor fills the boxes come before Loaded
			// and are ignored. The Loaded handler then starts the first preview.
			if (!IsLoaded)
				return;

			CDevice camera = CameraComboBox.SelectedItem as CDevice;
			// The previous preview is released before any new start, even when no camera is
			// selected.
			videoPreview.release();
			if (camera == null)
				return;

			try
			{
				videoPreview.start(camera.Path);
			}
			catch (ComOperationFailedException ex)
			{
				if (log.IsErrorEnabled)
					log.ErrorFormat("Exception on CVideoPreview.start(): {0}({1})", ex.GetType(), ex.Message);
			}
		}

		private void onOkButtonClick(object sender, RoutedEventArgs e)
		{
			if (log.IsInfoEnabled)
				log.Info("SettingWindow OK Button On Click");

			Settings.CameraDevice = selectedDevice(CameraComboBox, device => device.Path, Settings.CameraDevice);
			Settings.MicDevice = selectedDevice(MicComboBox, device => device.Path, Settings.MicDevice);
			Settings.SpeakerDeviceForTalking = selectedDevice(SpeakerComboBox, device => device.Path, Settings.SpeakerDeviceForTalking);
			Settings.SpeakerDeviceForRinging = selectedDevice(RingingSpeakerComboBox, device => device.Name, Settings.SpeakerDeviceForRinging);
			// An indeterminate (null) check box counts as not muted.
			Settings.MicMute = MicMuteCheckBox.IsChecked == true;
			// Slider values are doubles, and the cast truncates them: 49.7 is saved as 49.
			Settings.MicVolume = (int)MicVolumeSlider.Value;
			Settings.SpeakerMuteForTalking = SpeakerMuteCheckBox.IsChecked == true;
			Settings.SpeakerVolumeForTalking = (int)SpeakerVolumeSlider.Value;

			// Settings are already written at this point. Setting DialogResult closes a window
			// shown with ShowDialog.
			DialogResult = true;
		}

		private void onCancelButtonClick(object sender, RoutedEventArgs e)
		{
			if (log.IsInfoEnabled)
				log.Info("SettingWindow Cancel Button On Click");

			DialogResult = false;
		}
	}
}
