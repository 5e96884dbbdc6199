using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using log4net;
using vc_cli;

using ConciergeApp.Utility;
using ConciergeApp.UI.DigitalCanvas;
using ConciergeApp.UI.Popups;
using SwitchCameraTarget = ConciergeApp.Utility.SwitchCameraListItemModel.SwitchCameraTarget;

namespace ConciergeApp.States
{
    /// <summary>
    /// 会議中状態
    /// Opens the conference window, starts the conference into its video area and drives it from
    /// Connecting through Active to Leaving; on the conference's end the service history is
    /// recorded and the state returns to standby. It also holds the screen-share and camera
    /// attributes that the window's popups read.
    /// </summary>
    public class InConferenceState : State, IConferenceAttributes, IConferenceCameraAttributes, Conference.ShareStatusCallback
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(InConferenceState));

        /// <summary>
        /// Extended status keys read by a colleague who joins this conference
        /// (StartingConferenceState): the conference id and its skill.
        /// </summary>
        protected const string CONF_ID_KEY = "conf_id";
        /// <summary>
        /// Both keys are set in onConferenceActive and removed on every exit.
        /// </summary>
        protected const string SKILL_KEY = "mip_chat";

        protected ConferenceWindow window;
        protected DigitalCanvasToolbox canvasToolbox;
        /// <summary>
        /// Bounds the wait for Active and, once leaving, the wait for the end.
        /// </summary>
        protected DispatcherTimer connectingTimer;
        protected DispatcherTimer deviceInfoTimer;
        /// <summary>
        /// Set on entry and reset when the conference becomes Active. History is only saved after
        /// Active, so its start time is the Active time.
        /// </summary>
        protected DateTime conferenceStartTime;
        /// <summary>
        /// Set once on Active and never cleared.
        /// </summary>
        protected bool isActive;
        /// <summary>
        /// Set by leave() or finish() and never cleared; later Active events and leave calls are
        /// ignored.
        /// </summary>
        protected bool isLeaving;
        /// <summary>
        /// Set only by finish(). It makes finish() run once, tells exit() the conference is already
        /// stopped, and gates the call back.
        /// </summary>
        protected bool isEnded;
        /// <summary>
        /// Makes finish() report the failure and offer a retry.
        /// </summary>
        protected bool hasConferenceError;

        public InConferenceState(State previousState)
            : base(StateType.InConference, previousState)
        {
        }

        #region IConferenceAttributes, IConferenceCameraAttributes

        public bool IsScreenSharing { get; protected set; }

        public string GuestMainCameraName { get { return appContext.Conference.GuestMainCameraName; } }
        public string GuestSubCameraName { get { return appContext.Conference.GuestSubCameraName; } }
        public SwitchCameraTarget GuestCameraTarget { get; protected set; }
        /// <summary>
        /// Held until the guest confirms; GuestCameraTarget changes only on
        /// SDKReceivedSwitchCameraSuccess.
        /// </summary>
        protected SwitchCameraTarget requestedGuestCameraTarget;

        #endregion

        public override void entry(Event e, IState previousState)
        {
            conferenceStartTime = DateTime.Now;
            // Each conference starts out showing the guest's main camera.
            GuestCameraTarget = SwitchCameraTarget.Main;
            // No device info from this conference's guest yet.
            appContext.Conference.setGuestDeviceInfo(-1, null, null);

            window = new ConferenceWindow(appContext, this, this);
            window.ConferenceState = ConferenceWindow.ConferenceStates.Connecting;
            // VideoAreaHandle exists from the window's Loaded on; this handler runs after the
            // window's own.
            window.Loaded += onConferenceWindowLoaded;
            window.Show();
            popupOwnerWindow = window;
            if (log.IsInfoEnabled)
            {
                log.Info("ConferenceWindow Window Open");
            }

            // Bounds the wait for Active. On timeout before Active an error is shown and the
            // conference is left.
            connectingTimer = startEventTimer(Event.EventType.AppConnectingTimeout, settings.ServiceResponseTimeout);
        }

        private void onConferenceWindowLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The saved devices, volumes and mutes, which the window's buttons show, go in first.
                appContext.setConferenceSettings();
                // Start failures go through the same SDKConferenceError path as SDK errors.
                appContext.Conference.startConference(window.VideoAreaHandle);
                // Sizes are truncated, e.g. 640.6 x 360.4 becomes 640 x 360.
                appContext.Conference.setSize((int)window.VideoArea.ActualWidth, (int)window.VideoArea.ActualHeight);
            }
            catch (Exception ex)
            {
                if (log.IsErrorEnabled)
                {
                    log.ErrorFormat("Exception on Conference.startConference(): {0}({1})", ex.GetType(), ex.Message);
                }
                appContext.triggerEvent(Event.EventType.SDKConferenceError);
            }
        }

        public override void exit(Event e, IState nextState)
        {
            // Stopped first so no timeout event is raised while leaving the state.
            stopTimers();
            // When finish() has run, the conference was already stopped there.
            if (!isEnded)
            {
                // Leaving for logout or exit: the conference is left without waiting for its end.
                try
                {
                    appContext.Conference.leave();
                    appContext.Conference.stopConference();
                }
                catch (Exception ex)
                {
                    if (log.IsWarnEnabled)
                    {
                        log.WarnFormat("Exception on leaving conference at exit: {0}({1})", ex.GetType(), ex.Message);
                    }
                }
            }
            // Removed whether or not the conference ended, so the keys don't outlive it.
            appContext.ExtendedPresence.Remove(CONF_ID_KEY);
            appContext.ExtendedPresence.Remove(SKILL_KEY);
            closeCanvas();
            window.Close();
            if (log.IsInfoEnabled)
            {
                log.Info("ConferenceWindow Window Close");
            }
        }

        public override IState handleEvent(Event e)
        {
            IState nextState = null;

            switch (e.Type)
            {
                case Event.EventType.SDKConferenceActive:
                    onConferenceActive(e as SDKConferenceActiveEvent);
                    break;

                case Event.EventType.AppConnectingTimeout:
                    // The same timer bounds two waits. After leave() it bounds the wait for the
                    // end, and the state finishes anyway. Before Active it bounds the connect, and
                    // the state leaves. Once Active and not leaving, it is ignored.
                    if (isLeaving)
                    {
                        if (log.IsWarnEnabled)
                        {
                            log.Warn("Conference did not end in time after leave.");
                        }
                        nextState = finish();
                    }
                    else if (!isActive)
                    {
                        if (log.IsInfoEnabled)
                        {
                            log.Info("Connecting Timeout happened at InConference");
                        }
                        appContext.showPopupOK(popupOwnerWindow, Properties.Resources.ErrorConferenceTimeout, Properties.Resources.LabelConferenceConference, Properties.Resources.LabelCommonOk, IconType.Error);
                        nextState = leave();
                    }
                    break;

                case Event.EventType.UILeaveConference:
                    nextState = leave();
                    break;

                case Event.EventType.SDKConferenceLeaving:
                    // Only the window changes; the state ends on SDKConferenceEnded.
                    window.ConferenceState = ConferenceWindow.ConferenceStates.Leaving;
                    break;

                case Event.EventType.SDKConferenceError:
                    if (log.IsInfoEnabled)
                    {
                        log.Info("Conference Error happened at InConference");
                    }
                    // Set before leave(), so finish(), whether reached directly or after the end
                    // event, offers the retry.
                    hasConferenceError = true;
                    nextState = leave();
                    break;

                case Event.EventType.SDKConferenceEnded:
                    nextState = finish();
                    break;

                case Event.EventType.UISendCallBySkill:
                    // Raised from the retry popup after the conference failed.
                    if (isEnded)
                    {
                        nextState = callBack();
                    }
                    break;

                // guest device info
                case Event.EventType.SDKReceivedDeviceInfo:
                    SDKReceivedDeviceInfoEvent deviceInfo = e as SDKReceivedDeviceInfoEvent;
                    // Stopped so AppTimeoutDeviceInfo isn't raised after the info has arrived.
                    stopTimer(ref deviceInfoTimer);
                    // Stored even before Active; onConferenceActive then finds DisplayNum > -1.
                    appContext.Conference.setGuestDeviceInfo(deviceInfo.DisplayNum, deviceInfo.GuestMainCameraName, deviceInfo.GuestSubCameraName);
                    // Entering Active disables the buttons again, so they are only set here once
                    // Active.
                    if (isActive)
                    {
                        window.setSwitchCameraAndWritingAppIcon();
                    }
                    break;

                case Event.EventType.AppTimeoutDeviceInfo:
                    if (log.IsWarnEnabled)
                    {
                        log.Warn("Guest device info did not arrive; guest camera and writing stay disabled.");
                    }
                    break;

                // holding
                case Event.EventType.UIStartHolding:
                    sendMessageToGuest(DirectMessage.createOther(appContext.ContactID, "start_holding"));
                    break;
                case Event.EventType.UIEndHolding:
                    sendMessageToGuest(DirectMessage.createOther(appContext.ContactID, "end_holding"));
                    break;

                // hand-writing
                case Event.EventType.UIStartWriting:
                    sendMessageToGuest(DirectMessage.createOther(appContext.ContactID, "start_writing"));
                    openCanvas();
                    break;
                case Event.EventType.UIEndWriting:
                    sendMessageToGuest(DirectMessage.createOther(appContext.ContactID, "end_writing"));
                    closeCanvas();
                    break;
                case Event.EventType.UIClearWriting:
                    sendMessageToGuest(DirectMessage.createOther(appContext.ContactID, "clear_writing"));
                    break;
                case Event.EventType.SDKReceivedEndWriting:
                case Event.EventType.SDKReceivedErrorWriting:
                    // The guest ended hand-writing or could not start it.
                    closeCanvas();
                    window.IsWritingOn = false;
                    break;
                case Event.EventType.UIStartShareDigitalCanvas:
                    // Shares the first open canvas window; when none is open, nothing is shared.
                    DigitalCanvas canvas = Application.Current.Windows.OfType<DigitalCanvas>().FirstOrDefault();
                    if (canvas != null)
                    {
                        startShare(canvas.WindowHandle);
                    }
                    break;

                // self video
                case Event.EventType.UISelfVideoOn:
                    sendMessageToGuest(DirectMessage.createOther(appContext.ContactID, "self_video_on"));
                    break;
                case Event.EventType.UISelfVideoOff:
                    sendMessageToGuest(DirectMessage.createOther(appContext.ContactID, "self_video_off"));
                    break;

                // guest camera
                case Event.EventType.UISwitchGuestCamera:
                    // The popup hands on the chosen list item.
                    requestedGuestCameraTarget = ((SwitchCameraListItemModel)e.AdditionalInfo).switchCameraTarget;
                    sendMessageToGuest(DirectMessage.createOther(appContext.ContactID, "switch_camera")
                        .put("camera", requestedGuestCameraTarget == SwitchCameraTarget.Sub ? "sub" : "main"));
                    break;
                case Event.EventType.SDKReceivedSwitchCameraSuccess:
                    GuestCameraTarget = requestedGuestCameraTarget;
                    break;

                // screen sharing
                case Event.EventType.UIStartScreenSharing:
                    UIStartScreenSharingEvent shareEvent = e as UIStartScreenSharingEvent;
                    long handle;
                    // A window is named by its handle as a number; a whole screen has no id.
                    if (!shareEvent.isScreenShare && long.TryParse(shareEvent.screenId, out handle))
                    {
                        startShare(new IntPtr(handle));
                    }
                    else
                    {
                        startShare(IntPtr.Zero);
                    }
                    break;
                case Event.EventType.UIEndScreenSharing:
                    try
                    {
                        // The result comes back through onRemoveShare; IsScreenSharing is cleared
                        // there or on SDKEndScreenSharing.
                        appContext.Conference.removeShare(this);
                    }
                    catch (Exception ex)
                    {
                        if (log.IsErrorEnabled)
                        {
                            log.ErrorFormat("Exception on Conference.removeShare(): {0}({1})", ex.GetType(), ex.Message);
                        }
                    }
                    break;
                case Event.EventType.SDKEndScreenSharing:
                    IsScreenSharing = false;
                    break;

                // recording
                case Event.EventType.UIStartRecordingConference:
                    startRecording();
                    break;
                case Event.EventType.UIStopRecordingConference:
                    // The recorder exists only after startRecording() has been called.
                    if (appContext.ConferenceRecorder != null)
                    {
                        appContext.ConferenceRecorder.stopRecordingConference();
                    }
                    break;
                case Event.EventType.SDKRecordingStarted:
                    window.IsRecording = true;
                    break;
                case Event.EventType.SDKRecordingCompleted:
                    onRecordingEnded((e as SDKRecordingCompletedEvent).errorMessage, true);
                    break;
                case Event.EventType.SDKRecorderException:
                    onRecordingEnded((e as SDKRecorderExceptionEvent).errorMessage, false);
                    break;

                // join invitations
                case Event.EventType.UIJoinInvitation:
                    // AdditionalInfo carries the invited colleague's contactid; the cancel below
                    // uses the same form.
                    sendMessage(e.AdditionalInfo as string, DirectMessage.createResponse(appContext.ContactID, "join_invitation", appContext.CurrentRequest.Skill, "call", ""));
                    break;
                case Event.EventType.UIJoinInvitationCancel:
                    sendMessage(e.AdditionalInfo as string, DirectMessage.createResponse(appContext.ContactID, "join_invitation", appContext.CurrentRequest.Skill, "cancel", ""));
                    break;
                case Event.EventType.SDKReceivedJoin:
                    // A colleague joins: the reply names this conference's skill and guest.
                    JSONObject joinMessage = e.AdditionalInfo as JSONObject;
                    // Replies to the sender named in the message's "from" field.
                    sendMessage(joinMessage.getString("from"), DirectMessage.createJoinResponse(appContext.ContactID,
                        appContext.CurrentRequest.Skill, guestCid()));
                    break;

                case Event.EventType.SDKContactPresenceChanged:
                    onContactPresenceChanged(e);
                    break;

                case Event.EventType.SDKStartScreenSharing:
                case Event.EventType.SDKInviteAccepted:
                case Event.EventType.SDKReceivedStartWriting:
                case Event.EventType.SDKReceivedClearWriting:
                case Event.EventType.SDKReceivedStartHolding:
                case Event.EventType.SDKReceivedEndHolding:
                case Event.EventType.SDKReceivedSwitchCameraError:
                case Event.EventType.SDKReceivedCancelCall:
                case Event.EventType.SDKReceivedRejectCall:
                    // Logged only; these events don't change this state.
                    if (log.IsInfoEnabled)
                    {
                        log.InfoFormat("{0} at InConference", e);
                    }
                    break;

                default:
                    // Events not handled here go to the base State.
                    nextState = base.handleEvent(e);
                    break;
            }
            return nextState;
        }

        protected override string getMessageBoxCaption()
        {
            return Properties.Resources.LabelConferenceConference;
        }

        /// <summary>
        /// Active: the window is enabled and the conference timer starts, and the conference id and
        /// skill are published for colleagues who join.
        /// </summary>
        protected void onConferenceActive(SDKConferenceActiveEvent e)
        {
            stopTimer(ref connectingTimer);
            // An Active that arrives after leave() has begun is neither shown nor published.
            if (isLeaving)
            {
                return;
            }
            isActive = true;
            // The conference time is counted from Active, not from entry.
            conferenceStartTime = DateTime.Now;
            window.ConferenceState = ConferenceWindow.ConferenceStates.Active;
            window.conferenceTimerStart();

            SkillInfo skill = appContext.CurrentRequest.Skill;
            // A missing conference id is published as "".
            appContext.ExtendedPresence[CONF_ID_KEY] = (e != null && e.confId != null) ? e.confId : "";
            // A "dummy" or missing skill is published as "".
            appContext.ExtendedPresence[SKILL_KEY] = (skill != null && skill.Name != ServiceRequest.DUMMY_SKILL) ? skill.Name : "";
            // Setting the presence sends it with the extended status.
            appContext.CurrentPresenceType = Session.PresenceStateType.PresenceStateTypeInMeeting;

            // Device info may arrive before Active. In that case the icons are set now; otherwise
            // the wait is bounded by deviceInfoTimer.
            if (appContext.Conference.DisplayNum > -1)
            {
                window.setSwitchCameraAndWritingAppIcon();
            }
            else
            {
                deviceInfoTimer = startEventTimer(Event.EventType.AppTimeoutDeviceInfo, settings.ServiceResponseTimeout);
            }
        }

        /// <summary>
        /// Leaves the conference and waits for its end; returns StandbyState only when leave fails.
        /// </summary>
        protected IState leave()
        {
            // Runs once; a second leave request (e.g. a click after an error) does nothing.
            if (isLeaving)
            {
                return null;
            }
            isLeaving = true;
            window.ConferenceState = ConferenceWindow.ConferenceStates.Leaving;
            window.conferenceTimerStop();
            closeCanvas();
            if (window.IsRecording)
            {
                appContext.ConferenceRecorder.stopRecordingConference();
            }
            stopTimer(ref connectingTimer);
            try
            {
                appContext.Conference.leave();
            }
            catch (Exception ex)
            {
                if (log.IsErrorEnabled)
                {
                    log.ErrorFormat("Exception on Conference.leave(): {0}({1})", ex.GetType(), ex.Message);
                }
                // When leave fails, no end event is awaited and the conference finishes at once.
                return finish();
            }
            // The timer is reused to bound the wait for SDKConferenceEnded.
            connectingTimer = startEventTimer(Event.EventType.AppConnectingTimeout, settings.ServiceResponseTimeout);
            return null;
        }

        /// <summary>
        /// The conference has ended: the service history is recorded, and after a failure a call
        /// back to the guest is offered.
        /// </summary>
        protected IState finish()
        {
            // Runs once; a later end event or timeout returns null.
            if (isEnded)
            {
                return null;
            }
            isEnded = true;
            // Marks leaving too, so a late Active is ignored.
            isLeaving = true;
            stopTimers();
            window.ConferenceState = ConferenceWindow.ConferenceStates.Leaving;
            window.conferenceTimerStop();
            closeCanvas();
            try
            {
                appContext.Conference.stopConference();
            }
            catch (Exception ex)
            {
                if (log.IsWarnEnabled)
                {
                    log.WarnFormat("Exception on Conference.stopConference(): {0}({1})", ex.GetType(), ex.Message);
                }
            }
            IsScreenSharing = false;

            // History is recorded only for a conference that reached Active.
            if (isActive)
            {
                saveServiceHistory();
            }

            if (hasConferenceError)
            {
                // Retry is offered only when a call-back contact is known; otherwise only an OK
                // popup is shown.
                if (appContext.CallBackContactId == null)
                {
                    appContext.showPopupOK(popupOwnerWindow, Properties.Resources.ErrorCommonConnectionFailed, Properties.Resources.LabelConferenceConference, Properties.Resources.LabelCommonOk, IconType.Error);
                }
                else if (appContext.showPopupOKCancel(popupOwnerWindow, Properties.Resources.ErrorCommonConnectionFailed, Properties.Resources.LabelConferenceConference,
                    Properties.Resources.LabelCommonRetry, Properties.Resources.LabelCommonCancel, IconType.Error) == MessageBoxResult.OK)
                {
                    // Stays in this state; the raised event reaches the isEnded branch, which
                    // calls back. Cancel or OK-only leads to StandbyState.
                    appContext.triggerEvent(Event.EventType.UISendCallBySkill);
                    return null;
                }
            }
            return new StandbyState(this);
        }

        /// <summary>
        /// Calls the guest back with the skill of the conference that ended.
        /// </summary>
        protected IState callBack()
        {
            string guestContactId = appContext.CallBackContactId;
            SkillInfo skill = appContext.CurrentRequest.Skill;
            // A null or empty skill name becomes "dummy", which ServiceRequest always accepts as a
            // skill.
            appContext.CurrentRequest = new CallBackRequest(guestContactId,
                (skill == null || string.IsNullOrEmpty(skill.Name)) ? ServiceRequest.DUMMY_SKILL : skill.Name,
                appContext, DateTime.Now);
            if (log.IsInfoEnabled)
            {
                log.InfoFormat("call back contactId={0}", guestContactId);
            }
            try
            {
                // An invite failure is only logged; StartingConferenceState is still entered.
                appContext.Conference.invite(guestContactId);
            }
            catch (Exception ex)
            {
                if (log.IsErrorEnabled)
                {
                    log.ErrorFormat("Exception on Conference.invite(): {0}({1})", ex.GetType(), ex.Message);
                }
            }
            return new StartingConferenceState(this, guestContactId);
        }

        protected void saveServiceHistory()
        {
            // A failure is logged and doesn't stop the conference from finishing.
            try
            {
                List<ServiceResult> history = ServiceResult.Load();
                history.Add(new ServiceResult(conferenceStartTime, DateTime.Now, appContext.CurrentRequest));
                ServiceResult.Save(history);
            }
            catch (Exception ex)
            {
                if (log.IsWarnEnabled)
                {
                    log.WarnFormat("Service history not recorded: {0}({1})", ex.GetType(), ex.Message);
                }
            }
        }

        #region recording

        protected void startRecording()
        {
            // Only one recording at a time.
            if (window.IsRecording)
            {
                return;
            }
            try
            {
                appContext.ConferenceRecorder = new ConferenceRecorder(appContext, conferenceStartTime, RecorderFileType.MP4);
                appContext.ConferenceRecorder.addListener();
                appContext.ConferenceRecorder.startRecordingConference();
            }
            catch (Exception ex)
            {
                if (log.IsErrorEnabled)
                {
                    log.ErrorFormat("Recording not started: {0}({1})", ex.GetType(), ex.Message);
                }
                // Removes the listener that was added before the failure.
                if (appContext.ConferenceRecorder != null)
                {
                    appContext.ConferenceRecorder.removeListener();
                }
                window.IsRecording = false;
                appContext.showPopupOK(popupOwnerWindow, ex.Message, Properties.Resources.LabelConferenceConference, Properties.Resources.LabelCommonOk, IconType.Error);
            }
        }

        /// <summary>
        /// A completed recording is also checked for the space the next one needs.
        /// </summary>
        protected void onRecordingEnded(string errorMessage, bool completed)
        {
            window.IsRecording = false;
            // Free space is checked only after a completed recording, before the listener is
            // removed. After a recorder exception the check is skipped.
            bool isRecordingEnableNextTime = !completed || appContext.ConferenceRecorder.isRecordingEnableNextTime(settings.RecordSaveFolderPath);
            appContext.ConferenceRecorder.removeListener();
            if (!string.IsNullOrEmpty(errorMessage))
            {
                appContext.showPopupOK(popupOwnerWindow, errorMessage, Properties.Resources.LabelConferenceConference, Properties.Resources.LabelCommonOk, IconType.Error);
            }
            if (!isRecordingEnableNextTime)
            {
                // E.g. a RecordFreeSpaceWarningMB of 500 is shown as "500MB".
                appContext.showPopupOK(popupOwnerWindow, string.Format(Properties.Resources.ErrorRecordStorageCapacityLimit, settings.RecordFreeSpaceWarningMB + "MB"),
                    Properties.Resources.LabelConferenceConference, Properties.Resources.LabelCommonOk, IconType.Error);
            }
        }

        #endregion

        #region screen sharing

        protected void startShare(IntPtr handle)
        {
            try
            {
                appContext.Conference.addShare(handle, this);
            }
            catch (Exception ex)
            {
                if (log.IsErrorEnabled)
                {
                    log.ErrorFormat("Exception on Conference.addShare(): {0}({1})", ex.GetType(), ex.Message);
                }
            }
        }

        public void onAddShare(bool succeeded, string devicePath)
        {
            // The sharing flag follows the result of the add.
            IsScreenSharing = succeeded;
        }

        public void onAddShare(bool succeeded, IntPtr handle)
        {
            IsScreenSharing = succeeded;
        }

        public void onRemoveShare(bool succeeded, string devicePath)
        {
            if (succeeded)
            {
                IsScreenSharing = false;
            }
        }

        public void onRemoveShare(bool succeeded, IntPtr handle)
        {
            // The handle is not used; both removal callbacks share one rule.
            onRemoveShare(succeeded, (string)null);
        }

        #endregion

        #region hand-writing

        protected void openCanvas()
        {
            // Only one canvas and toolbox at a time; a repeated start of writing opens nothing
            // new.
            if (canvasToolbox != null)
            {
                return;
            }
            DigitalCanvas canvas = new DigitalCanvas();
            canvas.Show();
            // Owned by the full-screen canvas, so the toolbox stays above it.
            canvasToolbox = new DigitalCanvasToolbox(appContext) { Owner = canvas };
            canvasToolbox.Show();
        }

        protected void closeCanvas()
        {
            if (canvasToolbox != null)
            {
                // The toolbox closes its canvas too.
                canvasToolbox.Close();
                // Cleared so closeCanvas can be called again from leave, finish and exit, and so
                // openCanvas can open a new canvas later.
                canvasToolbox = null;
            }
        }

        #endregion

        /// <summary>
        /// The guest in this conference: the attending guest, else the request's user.
        /// </summary>
        protected string guestCid()
        {
            IContact guest = appContext.CurrentRequest.GetAttendeeGuestContact();
            // Falls back to the request's contactid when no contact is found.
            return guest != null ? guest.getCid() : appContext.CurrentRequest.UserCid;
        }

        protected void sendMessageToGuest(DirectMessage message)
        {
            sendMessage(guestCid(), message);
        }

        protected void sendMessage(string cid, DirectMessage message)
        {
            try
            {
                // Send failures are only logged; nothing is retried.
                appContext.Session.sendMessage(cid, message);
            }
            catch (Exception ex)
            {
                if (log.IsErrorEnabled)
                {
                    log.ErrorFormat("Exception on Session.sendMessage(): {0}({1})", ex.GetType(), ex.Message);
                }
            }
        }

        protected void stopTimers()
        {
            stopTimer(ref connectingTimer);
            stopTimer(ref deviceInfoTimer);
        }

        protected static void stopTimer(ref DispatcherTimer timer)
        {
            if (timer != null)
            {
                timer.Stop();
                // Cleared after stopping, so repeated calls do nothing.
                timer = null;
            }
        }
    }
}
