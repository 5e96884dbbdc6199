/*
 * Holds one entry of a camera-switch list: device name, camera type, the target the entry switches
 * to (main, sub or mute), whether it is a setting entry, and a sub-camera connection flag. The
 * Icon property picks the button image from the target and device name each time it is read.
 */
using System;
using ConciergeApp.UI;
using System.Windows.Media;

namespace ConciergeApp.Utility
{
    public class SwitchCameraListItemModel
    {
        public enum SwitchCameraTarget
        {
            Main,
            Sub,
            Mute
        }

        public SwitchCameraTarget switchCameraTarget { get; protected set; }
        public bool IsSetting { get; protected set; }
        public string deviceName { get; protected set; }
        public string cameraType { get; protected set; }
        public bool IsSubCameraConnecting { get; protected set; }
        public string ID { get; protected set; }
        protected const string MAIN_CAMERA_IMAGE_PATH = "pack://application:,,,/ConciergeApp;component/Resources/Image/CameraButton_On_Concierge.png";
        protected const string SUB_CAMERA_IMAGE_PATH = "pack://application:,,,/ConciergeApp;component/Resources/Image/thetaButton.png";
        protected const string MUTE_CAMERA_IMAGE_PATH = "pack://application:,,,/ConciergeApp;component/Resources/Image/CameraButton_Off_Concierge.png";
        protected const string CAMERA_DEVICE_THETA_LABEL = "THETA";
      
        /// <summary>
        /// Main shows the camera-on image; Sub shows the dedicated image only for THETA devices and
        /// the camera-on image otherwise; Mute, or any other target, gets the camera-off image.
        /// </summary>
        public ImageSource Icon
        {
            get
            {
                if (switchCameraTarget == SwitchCameraTarget.Main)
                {
                    return UIHelper.getBitmapImage(MAIN_CAMERA_IMAGE_PATH);
                }
                else if (switchCameraTarget == SwitchCameraTarget.Sub)
                {
                    // string.Contains is ordinal and case-sensitive, so a device named "Theta"
                    // gets the main-camera image.
                    if (deviceName.Contains(CAMERA_DEVICE_THETA_LABEL))
                    {
                        //THETAは専用アイコンカラー
                        return UIHelper.getBitmapImage(SUB_CAMERA_IMAGE_PATH);
                    }
                    else
                    {
                        return UIHelper.getBitmapImage(MAIN_CAMERA_IMAGE_PATH);
                    }
                }
                return UIHelper.getBitmapImage(MUTE_CAMERA_IMAGE_PATH);
            }
        }


        /// <summary>
        /// The sub-camera connection flag is given explicitly here.
        /// </summary>
        public SwitchCameraListItemModel(string deviceName, string cameraType, SwitchCameraTarget cameraTarget, bool IsSetting, bool IsSubCameraConnected)
        {
            this.deviceName = deviceName;
            this.cameraType = cameraType;
            this.switchCameraTarget = cameraTarget;
            this.IsSetting = IsSetting;
            this.IsSubCameraConnecting = IsSubCameraConnected;
        }

        /// <summary>
        /// Without the flag, the item is treated as having its sub camera connected.
        /// </summary>
        public SwitchCameraListItemModel(string deviceName, string cameraType, SwitchCameraTarget cameraTarget, bool IsSetting)
        {
            this.deviceName = deviceName;
            this.cameraType = cameraType;
            this.switchCameraTarget = cameraTarget;
            this.IsSetting = IsSetting;
            this.IsSubCameraConnecting = true;
        }


    }
}
