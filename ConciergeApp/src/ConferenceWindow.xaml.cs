/*
 * Runs the in-conference window. It builds a caption from the current request, hosts the native
 * video area, and forwards audio and camera setting changes to AppContext.Conference while the
 * conference is Active. The ConferenceState dependency property gates the UI: its callback enables
 * or disables the window, the writing and guest camera buttons and the invitation button window,
 * and setSwitchCameraAndWritingAppIcon enables what the conference supports. Three list popups are
 * each owned by one field and closed by a 100 ms polling timer once the pointer leaves. Most user
 * actions end in AppContext.triggerEvent rather than changing state here.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using ConciergeApp.UI;
using log4net;
using static ConciergeApp.States.Event;
using ConciergeApp.UI.Popups;
using ConciergeApp.UI.DigitalCanvas;

namespace ConciergeApp
{
    /// <summary>
    /// ConferenceWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ConferenceWindow : BaseWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Shared by the nested command classes as well, which log through this outer static
        /// logger.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(ConferenceWindow));
        private const int VIDEO_AREA_RATIO_WIDTH = 4;
        private const int VIDEO_AREA_RATIO_HEIGHT = 3;

        /// <summary>
        /// Built once in the constructor. It raises no change notification, so later changes to the
        /// request never reach the caption.
        /// </summary>
        public string DisplayContactName { get; set; }
        /// <summary>
        /// IsWritingOn DependencyProperty
        /// </summary>
        public static readonly DependencyProperty IsWritingOnProperty =  DependencyProperty.Register("IsWritingOn", typeof(Boolean), typeof(ConferenceWindow));

        public bool IsWritingOn
        {
            get { return (bool)GetValue(IsWritingOnProperty); }
            set
            {
                this.SetValue(IsWritingOnProperty, value);
            }
        }

        /// <summary>
        /// Handed to every ShareScreenListPopup created in openShareScreenListBoxPopup.
        /// </summary>
        public IConferenceAttributes ConfAttributes { get; protected set; }

        /// <summary>
        /// Handed to both the switch camera and the guest camera list popups when they are created.
        /// </summary>
        public IConferenceCameraAttributes ConfCameraAttributes { get; protected set; }
 

        protected Dictionary<string, Dictionary<string, string>> settingCameraList { get; set; }

        /// <summary>
        /// Created and shown in onWindowLoaded. Its Visibility is what onClickExitButton tests to
        /// decide whether holding is in progress, and the Leaving state puts a new invitation
        /// button window inside its JoinInvitationListBase.
        /// </summary>
        private HoldingWindow holdingWindow;

        /// <summary>
        /// 帯域幅タイマ
        /// </summary>
        private System.Windows.Threading.DispatcherTimer bandwidthTimer;

        // 画面シェア用リストポップアップ表示制御関連
        private DispatcherTimer mTimerCloseShareScreenPopup;
        /// <summary>
        /// Set by openShareScreenListBoxPopup and cleared by closeShareScreenListBoxPopup; the
        /// hover, click and timer handlers all treat non-null as "popup is showing".
        /// </summary>
        private ShareScreenListPopup mShareScreenListPopup;

        // 会議経過時間タイマー関連
        private DispatcherTimer conferenceTimer;
        /// <summary>
        /// Set by conferenceTimerStart; every tick subtracts it from DateTime.Now to get the
        /// elapsed time that is displayed.
        /// </summary>
        private DateTime conferenceTimerStartedAt;

        // カメラ切り替え用リストボックスポップアップ表示制御関連
        protected DispatcherTimer mTimerCloseSwitchCameraListPopup;
        /// <summary>
        /// Same pairing as the share screen fields: openSwitchCameraListBoxPopup sets the popup,
        /// closeSwitchCameraListBoxPopup closes it, stops the timer and clears both.
        /// </summary>
        protected SwitchCameraListPopup mSwitchCameraListPopup;

        // ゲストカメラ切り替え用リストボックスポップアップ表示制御関連
        protected DispatcherTimer mTimerCloseSwitchGuestCameraListPopup;
        /// <summary>
        /// Same pairing again, driven by openSwitchGuestCameraListBoxPopup and
        /// closeSwitchGuestCameraListBoxPopup.
        /// </summary>
        protected SwitchGuestCameraListPopup mSwitchGuestCameraListPopup;

        /// <summary>
        /// 録画中フラグ変更デリゲートイベントハンドラ
        /// </summary>
        public delegate void NotifyIsRecordingPropertyChanged(bool isRecording);
        /// <summary>
        /// Optional single listener, called with the new value after PropertyChanged on every
        /// IsRecording assignment; it is still null when the constructor assigns false.
        /// </summary>
        public NotifyIsRecordingPropertyChanged NotifyIsRecordingPropertyChangedDelegate;
        private bool isRecording;
        /// <summary>
        /// The setter notifies even when the value does not change. Within this class only the
        /// constructor assigns it; the recording button merely reads it to pick which event to
        /// trigger.
        /// </summary>
        public bool IsRecording
        {
            get
            {
                return this.isRecording;
            }
            set
            {
                this.isRecording = value;
                this.NotifyPropertyChanged("IsRecording");

                if (NotifyIsRecordingPropertyChangedDelegate != null)
                    this.NotifyIsRecordingPropertyChangedDelegate(value);
            }
        }

        // カメラミュート用フラグ
        public bool IsCameraMute { get; protected set; }

        // INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The window is its own DataContext, so XAML bindings to plain properties such as
        /// IsRecording refresh only through this notification.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Wires everything that does not need the visual tree: caption, Settings subscription, and
        /// hover behaviour for the volume popups and the three list buttons. The
        /// Settings.PropertyChanged subscription made here is removed only in onWindowClosed.
        /// </summary>
        public ConferenceWindow(IAppContext appContext, IConferenceAttributes confAttributes, IConferenceCameraAttributes confCameraAttribute)
            : base(appContext, null)
        {
            InitializeComponent();
            DataContext = this;

            AppContext = appContext;
            ConfAttributes = confAttributes;
            ConfCameraAttributes = confCameraAttribute;
            LeaveCommand = new LeaveCommandImpl(appContext);
            SettingCommand = new SettingCommanImpl(appContext, this);

            // Caption example: with a JoinRequest whose guest is shown as "Guest A" and a skill
            // named "Support", the result is the LabelConferenceDoing text followed by " - Guest A
            // (Support)".
            DisplayContactName = Properties.Resources.LabelConferenceDoing + " - ";
            // A JoinRequest supplies its guest contact's display name; any other request type
            // supplies its own UserName.
            JoinRequest joinRequest = appContext.CurrentRequest as JoinRequest;
            if (joinRequest == null)
            {
                DisplayContactName += appContext.CurrentRequest.UserName;
            }
            else
            {
                DisplayContactName += joinRequest.GuestContact.DisplayName;
            }

            // The skill suffix is added only when a skill exists, its name is non-empty and that
            // name differs from ServiceRequest.DUMMY_SKILL.
            if (appContext.CurrentRequest.Skill != null)
            {
                if (!String.IsNullOrEmpty(appContext.CurrentRequest.Skill.Name) && appContext.CurrentRequest.Skill.Name != ServiceRequest.DUMMY_SKILL) 
                    DisplayContactName += " (" + AppContext.CurrentRequest.Skill.Name + ")";
            }

            // Shown until the first tick of the conference timer, one second after
            // conferenceTimerStart is called.
            ConferenceTime.Content = "00:00:00";
            Settings.PropertyChanged += onSettingsPropertyChanged;
            // Assigning IsRecording here runs its setter, so PropertyChanged for it fires before
            // any outside listener can have subscribed.
            IsWritingOn = false;
            IsRecording = false;

            // Copied once; later camera mute changes are handled in onSettingsPropertyChanged and
            // are not written back into this property.
            IsCameraMute = Settings.CameraMute;

            // ポップアップ表示機能
            System.Windows.Controls.Primitives.Popup[] popups = {MicVolumePopup, SpeakerVolumePopup };
            // Each popup's Tag must hold the FrameworkElement that opens it on hover; otherwise
            // the cast or the event subscription throws during construction.
            foreach (System.Windows.Controls.Primitives.Popup popup in popups)
            {
                var child = (System.Windows.FrameworkElement)popup.Tag;
                child.MouseEnter += (object sender, MouseEventArgs e) => { popup.IsOpen = true; };
                child.MouseLeave += (object sender, MouseEventArgs e) =>
                {
                    // Each mouse leave starts its own 500 ms timer. It keeps polling while the
                    // pointer is over the popup, and once it is not, closes the popup and stops
                    // itself.
                    DispatcherTimer timer = new DispatcherTimer();
                    timer.Tick += (object _s, EventArgs _e) => { if (!popup.IsMouseOver) { popup.IsOpen = false; timer.Stop(); } };
                    timer.Tag = popup;
                    timer.Interval = new TimeSpan(0, 0, 0, 0, 500);
                    timer.Start();
                };
            }

            // 画面シェア一覧ボタン
            this.ShareScreenButton.MouseEnter += (object sender, MouseEventArgs e) => {
                // Opens only when no share screen popup exists, so re-entering the button does not
                // rebuild a list that is already open.
                if (mShareScreenListPopup == null)
                {
                    openShareScreenListBoxPopup();
                }
            };
            this.ShareScreenButton.MouseLeave += (object sender, MouseEventArgs e) =>
            {
                // Any earlier close timer is stopped and replaced, so one share screen close timer
                // at most is running at a time.
                if (mTimerCloseShareScreenPopup != null)
                {
                    mTimerCloseShareScreenPopup.Stop();
                    mTimerCloseShareScreenPopup = null;
                }

                mTimerCloseShareScreenPopup = new DispatcherTimer();
                // Polls every 100 ms and closes the popup once the pointer is not over it; the
                // close call also stops and clears this timer. With no popup the tick simply
                // returns.
                mTimerCloseShareScreenPopup.Tick += (object _s, EventArgs _e) => {
                    if (mShareScreenListPopup == null)
                        return;
                    if (!mShareScreenListPopup.IsMouseOver) {
                        closeShareScreenListBoxPopup();
                    }
                };
                // The tick reads the field rather than this Tag, so it checks whichever popup is
                // current when it fires.
                mTimerCloseShareScreenPopup.Tag = mShareScreenListPopup;
                mTimerCloseShareScreenPopup.Interval = new TimeSpan(0, 0, 0, 0, 100);
                mTimerCloseShareScreenPopup.Start();
            };

            setSwitchCameraButtonMouseEvent();
            setSwitchGuestCameraButtonMouseEvent();
        }

        /// <summary>
        /// カメラ切り替えボタンにポップアップイベントを設定する
        /// </summary>
        private void setSwitchCameraButtonMouseEvent()
        {
            // カメラ切り替えボタンポップアップ設定
            this.SwitchCameraButton.MouseEnter += (object sender, MouseEventArgs e) => {
                // Unlike the share screen button, hover always calls open, which closes and
                // recreates any popup already showing.
                openSwitchCameraListBoxPopup();
            };
            this.SwitchCameraButton.MouseLeave += (object sender, MouseEventArgs e) =>
            {
                // Same 100 ms close polling as the share screen button, applied to the switch
                // camera popup.
                if (mTimerCloseSwitchCameraListPopup != null)
                {
                    mTimerCloseSwitchCameraListPopup.Stop();
                    mTimerCloseSwitchCameraListPopup = null;
                }

                mTimerCloseSwitchCameraListPopup = new DispatcherTimer();
                mTimerCloseSwitchCameraListPopup.Tick += (object _s, EventArgs _e) => {
                    if (mSwitchCameraListPopup == null)
                        return;
                    if (!mSwitchCameraListPopup.IsMouseOver)
                    {
                        closeSwitchCameraListBoxPopup();
                    }
                };
                mTimerCloseSwitchCameraListPopup.Tag = mSwitchCameraListPopup;
                mTimerCloseSwitchCameraListPopup.Interval = new TimeSpan(0, 0, 0, 0, 100);
                mTimerCloseSwitchCameraListPopup.Start();
            };
        }

        /// <summary>
        /// ゲストカメラ切り替えボタンにポップアップイベントを設定する
        /// </summary>
        private void setSwitchGuestCameraButtonMouseEvent()
        {
            // ゲストカメラ切り替えボタンポップアップ設定
            this.SwitchGuestCameraButton.MouseEnter += (object sender, MouseEventArgs e) => {
                openSwitchGuestCameraListBoxPopup();
            };
            this.SwitchGuestCameraButton.MouseLeave += (object sender, MouseEventArgs e) =>
            {
                // Same 100 ms close polling, applied to the guest camera popup.
                if (mTimerCloseSwitchGuestCameraListPopup != null)
                {
                    mTimerCloseSwitchGuestCameraListPopup.Stop();
                    mTimerCloseSwitchGuestCameraListPopup = null;
                }

                mTimerCloseSwitchGuestCameraListPopup = new DispatcherTimer();
                mTimerCloseSwitchGuestCameraListPopup.Tick += (object _s, EventArgs _e) => {
                    if (mSwitchGuestCameraListPopup == null)
                        return;
                    if (!mSwitchGuestCameraListPopup.IsMouseOver)
                    {
                        closeSwitchGuestCameraListBoxPopup();
                    }
                };
                mTimerCloseSwitchGuestCameraListPopup.Tag = mSwitchGuestCameraListPopup;
                mTimerCloseSwitchGuestCameraListPopup.Interval = new TimeSpan(0, 0, 0, 0, 100);
                mTimerCloseSwitchGuestCameraListPopup.Start();
            };
        }

        // Initialized
        private void onWindowInitialized(object sender, EventArgs e)
        {
            // Restores the state saved by onWindowClosed, which saves only Maximized or Normal, so
            // this never restores a minimized window.
            WindowState = Settings.ConferenceWindowState;
        }

        // Loaded (ウィンドウを表示したタイミングで実施したい処理はこちらに記述)
        private void onWindowLoaded(object sender, RoutedEventArgs e)
        {
            // The native video host is created on Loaded, and the SizeChanged subscription is
            // added only after it, so the resize handler finds controlHost set.
            controlHost = CControlHost.create(VideoArea);
            VideoAreaHandle = controlHost.Handle;

            VideoArea.SizeChanged += onVideoAreaSizeChanged;

            if (log.IsDebugEnabled)
            {
                log.DebugFormat("onWindowLoaded: VideoAreaHandle={0}, Size=({1},{2})",
                    VideoAreaHandle.ToString(),
                    VideoArea.ActualWidth,
                    VideoArea.ActualHeight);
            }


            // The interval comes from Settings; each tick refreshes the bandwidth icons and
            // labels, and onWindowClosed stops the timer.
            bandwidthTimer = new System.Windows.Threading.DispatcherTimer();
            bandwidthTimer.Interval = Settings.GetBandwidthIntervale;
            bandwidthTimer.Tick += bandwidthTimer_Tick;
            bandwidthTimer.Start();

            // Cleared and assigned back to the same object, so the property ends unchanged while
            // its setter runs twice.
            var currentRequest = AppContext.CurrentRequest;
            AppContext.CurrentRequest = null;
            AppContext.CurrentRequest = currentRequest;

            // ホールドウィンドウ表示
            holdingWindow = new HoldingWindow(AppContext);

            // ウィンドウを画面に表示する
            holdingWindow.Show(HoldingScreenBase);

            // The button window is placed inside holdingWindow's JoinInvitationListBase, so it has
            // to be created after holdingWindow.
            JoinInvitationButtonWindow joinInvitationButtonWindow = new JoinInvitationButtonWindow(AppContext);
            // The invitation button is enabled only while the conference is Active, which it may
            // already be when this window loads.
            joinInvitationButtonWindow.JoinInvitationListOpenButton.IsEnabled = (ConferenceState == ConferenceStates.Active);

            // ウィンドウを画面に表示する
            joinInvitationButtonWindow.Show(holdingWindow.JoinInvitationListBase);
        }

        /// <summary>
        /// Undoes the constructor's Settings subscription and the Loaded size subscription, stops
        /// both timers, saves window placement and closes companion windows.
        /// </summary>
        private void onWindowClosed(object sender, EventArgs e)
        {
            VideoArea.SizeChanged -= onVideoAreaSizeChanged;

            Settings.PropertyChanged -= onSettingsPropertyChanged;

            conferenceTimerStop();
            if (bandwidthTimer != null)
            {
                bandwidthTimer.Stop();
            }
            // Maximized saves only the state, so ConferenceWindowRect keeps the last Normal
            // bounds; Minimized matches no case and saves nothing.
            switch (WindowState)
            {
                case System.Windows.WindowState.Maximized:
                    Settings.ConferenceWindowState = WindowState;
                    break;
                case System.Windows.WindowState.Normal:
                    Settings.ConferenceWindowState = WindowState;
                    Settings.ConferenceWindowRect = new Rect(Left, Top, ActualWidth, ActualHeight);
                    break;
            }

            // Companion windows are located by type among Application.Current.Windows; only the
            // first window of each type is closed.
            JoinInvitationListWindow joinInvitationListWindow = Enumerable.OfType<JoinInvitationListWindow>(Application.Current.Windows).FirstOrDefault();
            if (joinInvitationListWindow != null)
            {
                joinInvitationListWindow.Close();
            }

            DigitalCanvasToolbox canvasToolbox = Enumerable.OfType<DigitalCanvasToolbox>(Application.Current.Windows).FirstOrDefault();
            if (canvasToolbox != null)
            {
                canvasToolbox.Close();
            }
        }

        /// <summary>
        /// While minimized, the base closing handling is skipped entirely.
        /// </summary>
        protected override void onWindowClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (WindowState == WindowState.Minimized) return;
            base.onWindowClosing(e);
        }

        /// <summary>
        /// Returns the bounds stored by onWindowClosed the last time the window closed in Normal
        /// state.
        /// </summary>
        protected override Rect getWindowRect()
        {
            return Settings.ConferenceWindowRect;
        }

        /// <summary>
        /// Keeps the native host the same size as VideoArea and passes the size on to the
        /// conference truncated to integers: 640.6 x 480.4 becomes 640 x 480.
        /// </summary>
        private void onVideoAreaSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (controlHost != null)
            {
                controlHost.Width = e.NewSize.Width;
                controlHost.Height = e.NewSize.Height;
                AppContext.Conference.setSize((int)e.NewSize.Width, (int)e.NewSize.Height);
            }
        }

        /// <summary>
        /// Changes are dropped while the settings dialog is open and whenever the conference is not
        /// Active; in the dialog case SettingCommanImpl applies the results through
        /// setConferenceSettings instead.
        /// </summary>
        private void onSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ignoreSettingEvent || ConferenceState != ConferenceStates.Active)
                return;

            // An exception from any conference call is logged and swallowed, so one failed setting
            // does not stop later changes from being handled.
            try
            {
                switch (e.PropertyName)
                {
                    case "CameraMute":
                        if (log.IsInfoEnabled)
                            log.InfoFormat("ConferenceWindow CameraMute Button On Click. Mute:{0}", Settings.CameraMute);
                        // Besides muting the camera, a UI event is raised: UISelfVideoOff when
                        // muted, UISelfVideoOn otherwise.
                        AppContext.Conference.setCameraMute(Settings.CameraMute);
                        if (Settings.CameraMute)
                        {
                            AppContext.triggerEvent(EventType.UISelfVideoOff);
                        }
                        else
                        {
                            AppContext.triggerEvent(EventType.UISelfVideoOn);
                        }
                        break;
                    case "MicVolume":
                        if (log.IsInfoEnabled)
                            log.InfoFormat("ConferenceWindow MicVolume Change. Volume:{0}", Settings.MicVolume);
                        AppContext.Conference.setMicrophoneVolume(Settings.MicVolume);
                        // Changing the volume also writes false to MicMute when it was set, so a
                        // volume change ends a mute in the settings.
                        if (Settings.MicMute)
                            Settings.MicMute = false;
                        break;
                    case "MicMute":
                        if (log.IsInfoEnabled)
                            log.InfoFormat("ConferenceWindow MicMute Button On Click. Mute:{0}", Settings.MicMute);
                        AppContext.Conference.setMicrophoneMute(Settings.MicMute);
                        break;
                    case "SpeakerVolumeForTalking":
                        if (log.IsInfoEnabled)
                            log.InfoFormat("ConferenceWindow SpeakerVolumeForTalking Change. Volume:{0}", Settings.SpeakerVolumeForTalking);
                        AppContext.Conference.setSpeakerVolume(Settings.SpeakerVolumeForTalking);
                        // Same rule for the speaker: a volume change clears SpeakerMuteForTalking
                        // when it was set.
                        if (Settings.SpeakerMuteForTalking)
                            Settings.SpeakerMuteForTalking = false;
                        break;
                    case "SpeakerMuteForTalking":
                        if (log.IsInfoEnabled)
                            log.InfoFormat("ConferenceWindow SpeakerMuteForTalking Button On Click. Mute:{0}", Settings.SpeakerMuteForTalking);
                        AppContext.Conference.setSpeakerMute(Settings.SpeakerMuteForTalking);
                        break;
                }
            }
            catch (Exception ex)
            {
                if (log.IsErrorEnabled)
                    log.ErrorFormat("Exception on Changing conference settings: {0}({1})",
                        ex.GetType(), ex.Message);
            }
        }


        // Members
        private CControlHost controlHost;

        public IntPtr VideoAreaHandle { get; protected set; }

        /// <summary>
        /// True only during SettingCommanImpl.Execute; onSettingsPropertyChanged returns early
        /// while it is set.
        /// </summary>
        private bool ignoreSettingEvent = false;


        #region action call back

        // action
        public LeaveCommandImpl LeaveCommand { get; protected set; }
        public SettingCommanImpl SettingCommand { get; protected set; }
        /// <summary>
        /// Opens the settings dialog with setting events suppressed. OK applies all settings
        /// through appContext.setConferenceSettings; cancel switches the conference back to the
        /// camera device stored in Settings.
        /// </summary>
        public class SettingCommanImpl : ICommand
        {
            private IAppContext appContext;
            private ConferenceWindow window;

            public SettingCommanImpl(IAppContext appContext, ConferenceWindow window)
            {
                this.appContext = appContext;
                this.window = window;
            }

            /// <summary>
            /// Always executable, and CanExecuteChanged ignores subscribers, so bound controls
            /// never need to re-query it.
            /// </summary>
            public bool CanExecute(object parameter)
            {
                return true;
            }

            public event EventHandler CanExecuteChanged { add { } remove { } }

            public void Execute(object parameter)
            {
                // Set before anything can throw; because the catch handles every Exception, the
                // reset at the end runs on both success and failure.
                window.ignoreSettingEvent = true;

                try
                {
                    // The conference is switched to this device name before the dialog opens; the
                    // cancel branch switches it back to window.Settings.CameraDevice.
                    appContext.Conference.setCameraDevice("Dummy camera device");

                    var settingWindow = new SettingWindow(appContext, window);

                    if (log.IsInfoEnabled)
                        log.Info("ConferenceWindow Setting Button On Click");

                    if (log.IsInfoEnabled)
                        log.Info("SettingWindow Window Open");

                    // A true dialog result applies the settings; false takes the cancel branch.
                    if (appContext.showDialog(settingWindow).Value)
                    {
                        appContext.setConferenceSettings();
                    }
                    else
                    {
                        appContext.Conference.setCameraDevice(window.Settings.CameraDevice);
                    }
                }
                catch (Exception e)
                {
                    if (log.IsErrorEnabled)
                        log.ErrorFormat("Exception on Conference.setCameraDevice(): {0}({1})",
                            e.GetType(), e.Message);
                }
                
                window.ignoreSettingEvent = false;
            }
        }

        /// <summary>
        /// Asks for confirmation and triggers UILeaveConference only on OK; nothing else about
        /// leaving happens in this class.
        /// </summary>
        public class LeaveCommandImpl : ICommand
        {
            private IAppContext appContext;

            public LeaveCommandImpl(IAppContext appContext)
            {
                this.appContext = appContext;
            }

            public bool CanExecute(object parameter)
            {
                return true;
            }

            public event EventHandler CanExecuteChanged { add { } remove { } }

            public void Execute(object parameter)
            {
                if (log.IsInfoEnabled)
                    log.Info("ConferenceWindow Disconnect Button On Click");

                // The confirmation is owned by the application's main window rather than by this
                // conference window.
                MessageBoxResult result = appContext.showPopupOKCancel(Application.Current.MainWindow,
                    Properties.Resources.MessageConferenceFinishConfirm,
                    Properties.Resources.LabelUpdateConfirm,
                    Properties.Resources.LabelCommonOk,
                    Properties.Resources.LabelCommonCancel,
                    IconType.Information
                );
                if (result == MessageBoxResult.OK)
                {
                    appContext.triggerEvent(EventType.UILeaveConference);
                }
            }
        }



        #endregion

        /// <summary>
        /// Only read within this class; every change runs onConferenceStateChanged, which drives
        /// the window's enabled state and cursor.
        /// </summary>
        public ConferenceStates ConferenceState
        {
            get { return (ConferenceStates)GetValue(ConferenceStateProperty); }
            set { SetValue(ConferenceStateProperty, value); }
        }

        /// <summary>
        /// Defaults to Unknown. The callback runs only when the value actually changes, and Unknown
        /// has no case in its switch, so it changes nothing.
        /// </summary>
        public static readonly DependencyProperty ConferenceStateProperty
            = DependencyProperty.Register("ConferenceState", typeof(ConferenceStates), typeof(ConferenceWindow),
            new PropertyMetadata(ConferenceStates.Unknown, onConferenceStateChanged));

        public enum ConferenceStates
        {
            Unknown,
            Connecting,
            Active,
            Leaving,
        }

        /// <summary>
        /// Static callback for every ConferenceState change; it casts the sender back to the window
        /// and looks up the companion windows by type.
        /// </summary>
        private static void onConferenceStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            log.DebugFormat("onConferenceStateChanged({0})", (ConferenceStates)e.NewValue);
            ConferenceWindow window = (ConferenceWindow)d;

            JoinInvitationButtonWindow joinInvitationButtonWindow = Enumerable.OfType<JoinInvitationButtonWindow>(Application.Current.Windows).FirstOrDefault();
            JoinInvitationListWindow joinInvitationListWindow = Enumerable.OfType<JoinInvitationListWindow>(Application.Current.Windows).FirstOrDefault();

            switch ((ConferenceStates)e.NewValue)
            {
                // Active enables the window but disables the writing, clear and guest camera
                // buttons; setSwitchCameraAndWritingAppIcon turns them on when the conference
                // supports them.
                case ConferenceStates.Active:
                    window.IsEnabled = true;
                    window.Cursor = Cursors.Arrow;
                    window.HandWritingButton.IsEnabled = false;
                    window.HandWritingClearButton.IsEnabled = false;
                    window.SwitchGuestCameraButton.IsEnabled = false;
                    if (joinInvitationButtonWindow != null)
                    {
                        joinInvitationButtonWindow.JoinInvitationListOpenButton.IsEnabled = true;
                    }
                    break;
                case ConferenceStates.Connecting:
                    window.IsEnabled = false;
                    window.Cursor = Cursors.Wait;
                    if (joinInvitationButtonWindow != null)
                    {
                        joinInvitationButtonWindow.JoinInvitationListOpenButton.IsEnabled = false;
                    }
                    break;
                // Leaving also closes an open invitation list and shows a fresh, disabled button
                // window in the holding window's JoinInvitationListBase; with no list open, the
                // existing button window is just disabled.
                case ConferenceStates.Leaving: 
                    window.IsEnabled = false;
                    window.Cursor = Cursors.Wait;
                    if (joinInvitationButtonWindow != null)
                    {
                        joinInvitationButtonWindow.JoinInvitationListOpenButton.IsEnabled = false;
                    }
                    if (joinInvitationListWindow != null)
                    {
                        joinInvitationListWindow.Close();
                        JoinInvitationButtonWindow waitJoinInvitationButtonWindow = new JoinInvitationButtonWindow(window.AppContext);
                        waitJoinInvitationButtonWindow.Show(window.holdingWindow.JoinInvitationListBase);
                        waitJoinInvitationButtonWindow.JoinInvitationListOpenButton.IsEnabled = false;
                    }
                    break;
            };
        }

        #region タイマ処理

        /// <summary>
        /// 会議経過時間タイマー開始
        /// </summary>
        public void conferenceTimerStart()
        {
            // Each call creates a new timer and resets the start time. Example: 3725 s after the
            // start the span is 1 h 2 min 5 s, shown as 01:02:05.
            conferenceTimer = new DispatcherTimer();
            conferenceTimer.Tick += (object _s, EventArgs _e) =>
            {
                TimeSpan conferenceTimerElapsedTime = DateTime.Now - conferenceTimerStartedAt;
                ConferenceTime.Content = String.Format("{0:00}:{1:00}:{2:00}",
                    conferenceTimerElapsedTime.Hours, conferenceTimerElapsedTime.Minutes, conferenceTimerElapsedTime.Seconds);
            };
            conferenceTimer.Interval = new TimeSpan(0, 0, 1);
            conferenceTimerStartedAt = DateTime.Now;
            conferenceTimer.Start();
        }

        /// <summary>
        /// 会議経過時間タイマー停止
        /// </summary>
        public void conferenceTimerStop()
        {
            // Does nothing when conferenceTimerStart has never run.
            if(conferenceTimer != null)
                conferenceTimer.Stop();
        }

        /// <summary>
        /// 帯域幅タイマイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bandwidthTimer_Tick(object sender, EventArgs e)
        {
            // Only an Active conference is queried; in any other state the icons show level 0 and
            // both labels show "-- kbps".
            if (this.ConferenceState == ConferenceStates.Active)
            {
                var bandwidth = this.AppContext.Conference.getBandwidth();

                int availSend = bandwidth.getAvailSendBw();
                int availReceive = bandwidth.getAvailRecvBw();
                // Values are capped at 2000 before the level and label are computed, so a label
                // never shows more than 2000 kbps.
                if (availSend >= 2000)
                    availSend = 2000;
                if (availReceive >= 2000)
                    availReceive = 2000;

                // Level is min(value / 400 + 1, 5) with integer division: 0 gives 1, 1000 gives 3,
                // and 1600 to 2000 give 5. The name selects an application BitmapImage resource
                // such as NetworkUpLevel3.
                string imageUp = "NetworkUpLevel" + Math.Min(availSend / 400 + 1, 5);
                string imageDown = "NetworkDownLevel" + Math.Min(availReceive / 400 + 1, 5);

                this.bandwidthRecvImage.Source = (BitmapImage)Application.Current.FindResource(imageDown);
                this.bandwidthSendImage.Source = (BitmapImage)Application.Current.FindResource(imageUp);
                
                // Zero or negative values are shown as 0 kbps while the icon still uses the level
                // computed above.
                int bandwidthRecvLabelNum = 0;
                if (availReceive > 0)
                {
                    bandwidthRecvLabelNum = availReceive;
                }
                int bandwidthSendLabelNum = 0;
                if (availSend > 0)
                {
                    bandwidthSendLabelNum = availSend;
                }

                this.bandwidthRecvLabel.Content = String.Format("{0} kbps", bandwidthRecvLabelNum);
                this.bandwidthSendLabel.Content = String.Format("{0} kbps", bandwidthSendLabelNum);
            }
            else
            {
                this.bandwidthRecvImage.Source = (BitmapImage)Application.Current.FindResource("NetworkDownLevel0");
                this.bandwidthSendImage.Source = (BitmapImage)Application.Current.FindResource("NetworkUpLevel0");
                this.bandwidthRecvLabel.Content = "-- kbps";
                this.bandwidthSendLabel.Content = "-- kbps";
            }
        }

        #endregion

        /// <summary>
        /// Not called within this class. It enables the writing buttons when DisplayNum is 0 or
        /// more and the guest camera button when a guest sub camera name exists; it only enables,
        /// and the Active state disables them again.
        /// </summary>
        public void setSwitchCameraAndWritingAppIcon()
        {
            if (AppContext.Conference.DisplayNum > -1)
            {
                this.HandWritingButton.IsEnabled = true;
                this.HandWritingClearButton.IsEnabled = true;
            }
            if (!String.IsNullOrEmpty(AppContext.Conference.GuestSubCameraName))
            {
                this.SwitchGuestCameraButton.IsEnabled = true;
            }
        }

        #region 画面シェア

        /// <summary>
        /// 画面シェアボタンイベント
        /// </summary>
        private void onShareScreenButtonClicked(object sender, RoutedEventArgs e)
        {
            if (log.IsInfoEnabled)
                log.Info("ConferenceWindow ShareScreen Button On Clicked");

            // Because hovering already opens the popup, a click that follows a hover finds it open
            // and closes it.
            if (this.mShareScreenListPopup != null)
            {
                closeShareScreenListBoxPopup();
            }
            else
            {                
                openShareScreenListBoxPopup();
            }

        }

        /// <summary>
        /// 共有可能デスクトップ一覧リストボックス・ポップアップを開く
        /// </summary>
        private void openShareScreenListBoxPopup()
        {
            // Any open popup and any pending close timer are removed first, so after this only one
            // share screen popup exists and no earlier timer can close it.
            if (this.mShareScreenListPopup != null)
            {
                closeShareScreenListBoxPopup();
            }
            if (this.mTimerCloseShareScreenPopup != null)
            {
                this.mTimerCloseShareScreenPopup.Stop();
                this.mTimerCloseShareScreenPopup = null;
            }

            this.mShareScreenListPopup = new UI.Popups.ShareScreenListPopup(AppContext, ConfAttributes);
            this.mShareScreenListPopup.Show(ShareScreenButton);
        }
        /// <summary>
        /// 共有可能デスクトップ一覧リストボックス・ポップアップを閉じる
        /// </summary>
        public void closeShareScreenListBoxPopup()
        {
            // Clearing the field is what lets the next hover open a new popup, since MouseEnter
            // opens only when it is null.
            if (this.mShareScreenListPopup == null)
                return;

            if (this.mTimerCloseShareScreenPopup != null)
            {
                this.mTimerCloseShareScreenPopup.Stop();
                this.mTimerCloseShareScreenPopup = null;
            }
            this.mShareScreenListPopup.Close();
            this.mShareScreenListPopup = null;
        }

        #endregion

        #region カメラ切り替え

        /// <summary>
        /// カメラ切り替えボタンクリック
        /// </summary>
        private void onSwitchCameraButtonClicked(object sender, RoutedEventArgs e)
        {
            // Hovering has already recreated the popup, so a click after a hover normally takes
            // this closing branch.
            if (this.mSwitchCameraListPopup != null)
            {
                if (log.IsInfoEnabled)
                    log.Info("ConferenceWindow SwitchCamera Button On Clicked and SwitchCameraListPopup opened");
                // 開いていたらポップアップを閉じる
                closeSwitchCameraListBoxPopup();
            }
            else
            {
                if (log.IsInfoEnabled)
                    log.Info("ConferenceWindow SwitchCamera Button On Clicked and SwitchCameraListPopup closed");
                // 閉じていたらポップアップを開く
                openSwitchCameraListBoxPopup();
            }

        }

        /// <summary>
        /// カメラ切り替えリストボックス・ポップアップを開く
        /// </summary>
        private void openSwitchCameraListBoxPopup()
        {
            // Same replace-then-show sequence as the share screen popup, built from
            // ConfCameraAttributes and anchored to SwitchCameraButton.
            if (this.mSwitchCameraListPopup != null)
            {
                closeSwitchCameraListBoxPopup();
            }
            if (this.mTimerCloseSwitchCameraListPopup != null)
            {
                this.mTimerCloseSwitchCameraListPopup.Stop();
                this.mTimerCloseSwitchCameraListPopup = null;
            }

            this.mSwitchCameraListPopup = new UI.Popups.SwitchCameraListPopup(AppContext, ConfCameraAttributes);
            this.mSwitchCameraListPopup.Show(SwitchCameraButton);
        }
        /// <summary>
        /// カメラ切り替えリストボックス・ポップアップを閉じる
        /// </summary>
        public void closeSwitchCameraListBoxPopup()
        {
            // Same teardown as closeShareScreenListBoxPopup: stop the close timer, close the popup
            // and clear the field.
            if (this.mSwitchCameraListPopup == null)
                return;

            if (this.mTimerCloseSwitchCameraListPopup != null)
            {
                this.mTimerCloseSwitchCameraListPopup.Stop();
                this.mTimerCloseSwitchCameraListPopup = null;
            }
            this.mSwitchCameraListPopup.Close();
            this.mSwitchCameraListPopup = null;
        }

        #endregion

        #region ゲストカメラ切り替え

        /// <summary>
        /// ゲストカメラ切り替えボタンクリック
        /// </summary>
        private void onSwitchGuestCameraButtonClicked(object sender, RoutedEventArgs e)
        {
            if (log.IsInfoEnabled)
                log.Info("ConferenceWindow SwitchGuestCamera Button On Clicked");

            // As with the switch camera button, a click after a hover finds the popup open and
            // closes it.
            if (this.mSwitchGuestCameraListPopup != null)
            {
                if (log.IsInfoEnabled)
                    log.Info("ConferenceWindow SwitchGuestCamera Button On Clicked and SwitchCameraListPopup opened");
                // 開いていたらポップアップを閉じる
                closeSwitchGuestCameraListBoxPopup();
            }
            else
            {
                if (log.IsInfoEnabled)
                    log.Info("ConferenceWindow SwitchGuestCamera Button On Clicked and SwitchCameraListPopup closed");
                // 閉じていたらポップアップを開く
                openSwitchGuestCameraListBoxPopup();
            }

        }

        /// <summary>
        /// ゲストカメラ切り替えリストボックス・ポップアップを開く
        /// </summary>
        private void openSwitchGuestCameraListBoxPopup()
        {
            // Same replace-then-show sequence, anchored to SwitchGuestCameraButton.
            if (this.mSwitchGuestCameraListPopup != null)
            {
                closeSwitchGuestCameraListBoxPopup();
            }
            if (this.mTimerCloseSwitchGuestCameraListPopup != null)
            {
                this.mTimerCloseSwitchGuestCameraListPopup.Stop();
                this.mTimerCloseSwitchGuestCameraListPopup = null;
            }

            this.mSwitchGuestCameraListPopup = new UI.Popups.SwitchGuestCameraListPopup(AppContext, ConfCameraAttributes);
            this.mSwitchGuestCameraListPopup.Show(SwitchGuestCameraButton);
        }
        /// <summary>
        /// ゲストカメラ切り替えリストボックス・ポップアップを閉じる
        /// </summary>
        public void closeSwitchGuestCameraListBoxPopup()
        {
            // Same teardown as the other two popups.
            if (this.mSwitchGuestCameraListPopup == null)
                return;

            if (this.mTimerCloseSwitchGuestCameraListPopup != null)
            {
                this.mTimerCloseSwitchGuestCameraListPopup.Stop();
                this.mTimerCloseSwitchGuestCameraListPopup = null;
            }
            this.mSwitchGuestCameraListPopup.Close();
            this.mSwitchGuestCameraListPopup = null;
        }

        #endregion

        #region ホールディング

        /// <summary>
        /// ゲスト音声待機ボタンクリック
        /// </summary>
        private void onStartHoldingButtonClicked(object sender, RoutedEventArgs e)
        {
            if (log.IsInfoEnabled)
                log.Info("ConferenceWindow StartHolding Button On Clicked");

            // Triggers the holding event, then starts the holding window's timer and shows it;
            // that visibility is later read by onClickExitButton to decide on UIEndHolding.
            AppContext.triggerEvent(EventType.UIStartHolding);
            holdingWindow.startHoldingTimer();

            holdingWindow.Visibility = System.Windows.Visibility.Visible;
        }

        #endregion

        #region 手書き機能

        private void onClickedClearWriting(object sender, RoutedEventArgs e)
        {
            // The button only raises UIClearWriting and does nothing else.
            AppContext.triggerEvent(EventType.UIClearWriting);
        }
        private void onPreviewKeyDownAtWritingButton(object sender, KeyEventArgs e)
        {
            // Return and Space are marked handled, so those keys do not reach the writing button
            // as presses; the event is then passed to the window's own OnPreviewKeyDown.
            if (e.Key == Key.Return || e.Key == Key.Space)
                e.Handled = true;

            base.OnPreviewKeyDown(e);
        }

        private void onPreviewMouseDownAtWritingButton(object sender, MouseButtonEventArgs e)
        {
            // Second and later clicks of a multi-click are swallowed, so a double click acts as a
            // single toggle.
            if (1 < e.ClickCount)
            {
                if (log.IsInfoEnabled)
                    log.InfoFormat("multiple click happened. click count is = {0}", e.ClickCount);

                e.Handled = true;
            }
        }

        private void onClickedWriting(object sender, RoutedEventArgs e)
        {
            // Reads IsWritingOn at click time: true triggers UIStartWriting, false triggers
            // UIEndWriting.
            if (IsWritingOn){
                this.AppContext.triggerEvent(EventType.UIStartWriting);
            }else{
                this.AppContext.triggerEvent(EventType.UIEndWriting);
            }
        }

        #endregion

        #region 録画

        private void onRecordingButtonClicked(object sender, RoutedEventArgs e)
        {
            if (log.IsInfoEnabled)
                log.InfoFormat("ConferenceWindow Recording Button On Clicked. IsRecording:{0}", IsRecording);

            // The click only requests a change: IsRecording selects stop or start, and the flag
            // itself is left as it is.
            AppContext.triggerEvent(IsRecording ? EventType.UIStopRecordingConference : EventType.UIStartRecordingConference);
        }

        #endregion

        #region ゲストカメラ関連

        private void onPreviewMouseDownAtSwitchGuestCameraButton(object sender, MouseButtonEventArgs e)
        {
            // Same multi-click suppression as the writing button, but logged without checking
            // IsInfoEnabled.
            if (1 < e.ClickCount)
            {
                log.InfoFormat("multiple click happened at SwitchGuestCameraButton. click count is = {0}", e.ClickCount);
                e.Handled = true;
            }
        }

        #endregion

        private void onClickMinimizeButton(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Declared with new, so it replaces the base method only when called through this type. On
        /// OK, holding is ended first when the holding window is visible, then application exit is
        /// requested.
        /// </summary>
        protected new void onClickExitButton(object sender, EventArgs e)
        {
            if (log.IsInfoEnabled)
                log.Info("ConferenceWindow Exit Button On Clicked");

            // OkCancelDialogを表示
            MessageBoxResult result = AppContext.showPopupExit(this);

            if (result == MessageBoxResult.OK)
            {
                // ホールド中であれば解除の通知
                if (Visibility.Visible.Equals(holdingWindow.Visibility))
                {
                    AppContext.triggerEvent(EventType.UIEndHolding);
                }

                // 終了通知
                AppContext.triggerEvent(EventType.UIExitApplication);
            }
        }

        private void onClickMaximizeButton(object sender, RoutedEventArgs e)
        {
            // Normal becomes Maximized; Maximized and Minimized both become Normal.
            switch (WindowState)
            {
                case System.Windows.WindowState.Normal:
                    WindowState = WindowState.Maximized;
                    break;
                default:
                    WindowState = WindowState.Normal;
                    break;
            }
        }

        /// <summary>
        /// Companion windows only mirror minimized or not: a Maximized conference window maps to
        /// Normal for them.
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            WindowState nextWindowState;
            if (WindowState == WindowState.Minimized)
            {
                nextWindowState = WindowState.Minimized;
            }
            else
            {
                nextWindowState = WindowState.Normal;
            }
            accordingToConferenceWindow(nextWindowState);
        }

        // 会議中ウィンドウと合わせる
        private void accordingToConferenceWindow(WindowState nextWindowState)
        {
            // Each companion window found by type takes the new state and then repositions itself
            // through followTargetWindow.
            JoinInvitationButtonWindow joinInvitationButtonWindow = Enumerable.OfType<JoinInvitationButtonWindow>(Application.Current.Windows).FirstOrDefault();
            if (joinInvitationButtonWindow != null)
            {
                joinInvitationButtonWindow.WindowState = nextWindowState;
                joinInvitationButtonWindow.followTargetWindow();
            }

            JoinInvitationListWindow joinInvitationListWindow = Enumerable.OfType<JoinInvitationListWindow>(Application.Current.Windows).FirstOrDefault();
            if (joinInvitationListWindow != null)
            {
                joinInvitationListWindow.WindowState = nextWindowState;
                joinInvitationListWindow.followTargetWindow();
            }
        }

        private void VideoAreaBase_SizeChanged(object sender, SizeChangedEventArgs e)
        {

        }
    }
}
