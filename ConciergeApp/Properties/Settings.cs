using System;
using System.Globalization;
using System.Windows;

namespace ConciergeApp.Properties
{
    public sealed partial class Settings
    {
        /// <summary>
        /// The conference window's last state, stored by name in ConferenceWindowStateName so the
        /// settings load where the window types are absent.
        /// </summary>
        public WindowState ConferenceWindowState
        {
            get { return (WindowState)Enum.Parse(typeof(WindowState), ConferenceWindowStateName); }
            set { ConferenceWindowStateName = value.ToString(); }
        }

        /// <summary>
        /// The conference window's last bounds ("left,top,width,height" or "Empty"), stored as
        /// text in ConferenceWindowRectText for the same reason.
        /// </summary>
        public Rect ConferenceWindowRect
        {
            get { return Rect.Parse(ConferenceWindowRectText); }
            set { ConferenceWindowRectText = value.ToString(CultureInfo.InvariantCulture); }
        }
    }
}
