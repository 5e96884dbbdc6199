using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using log4net;
using ConciergeApp.States;
using ConciergeApp.UI.Popups;
using ConciergeApp.Utility;
using vc_cli;

namespace ConciergeApp
{
    /// <summary>
    /// The application context: owns the session, the conference, the contacts and the sound,
    /// shows the popups, sends the automatic report and hands the SDK's callbacks to the state
    /// machine as events (through SDKEventListener).
    /// </summary>
    public class AppContext : IAppContext, ContactManagerListener
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(AppContext));

        /// <summary>
        /// The ringing sound, copied beside the program.
        /// </summary>
        private static readonly string RINGING_SOUND_PATH = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "Sound", "Ringing.wav");

        /// <summary>
        /// The same object the report sender is given, so the count it saves is the count this
        /// context sees.
        /// </summary>
        private Properties.Settings settings = Properties.Settings.Default;
        /// <summary>
        /// One listener object is registered with the session, the messages and the conference, so
        /// closeSession can remove exactly what InitSession added.
        /// </summary>
        private SDKEventListener listener;
        private Session innerSession;
        private CAudioPlayer audioPlayer = new CAudioPlayer();
        /// <summary>
        /// Setting the presence before InitSession only stores it, because sendCurrentPresence does
        /// nothing without a session.
        /// </summary>
        private Session.PresenceStateType currentPresenceType = vc_cli.Session.PresenceStateType.OFFLINE;

        private ReportSender report = new ReportSender(Properties.Settings.Default);

        public AppContext()
        {
            ProxySetting = new ProxySetting();
            ExtendedPresence = new Dictionary<string, string>();
            AssemblyName = Assembly.GetExecutingAssembly().GetName();
            // A successful login counts down the automatic report before the state sends it.
            listener = new SDKEventListener(e =>
            {
                // The count goes down before the state machine sees the login, so a state that
                // calls sendReportAuto(false) on this event already sees the lowered count.
                if (e.Type == Event.EventType.SDKSessionLoginSuccess) report.countDown();
                triggerEvent(e);
            });
        }

        #region properties

        public ISession Session { get; private set; }
        public IConference Conference { get; private set; }
        public IContactManager ContactManager { get; set; }
        public RES.RESClient RESClient { get; set; }

        public AuthToken AuthToken
        {
            // RESClient must be set before this is read. Each read builds a new token from the
            // current access token.
            get { return new AuthToken(RESClient.VCToken.access_token); }
        }

        public ServiceRequest CurrentRequest { get; set; }

        public Session.PresenceStateType CurrentPresenceType
        {
            get { return currentPresenceType; }
            // Every set sends the presence, even when the value is unchanged.
            set
            {
                currentPresenceType = value;
                sendCurrentPresence();
            }
        }

        /// <summary>
        /// Changing the entries sends nothing; they go out with the next sendCurrentPresence.
        /// </summary>
        public Dictionary<string, string> ExtendedPresence { get; private set; }
        public string ContactID { get; set; }
        public string LoginEmail { get; set; }
        public string LoginPassword { get; set; }
        public IProxySetting ProxySetting { get; private set; }
        public AssemblyName AssemblyName { get; private set; }
        public Point? WindowCenterPosition { get; set; }
        public StateMachine StateMachine { get; set; }
        public string CallBackContactId { get; set; }
        public ConferenceRecorder ConferenceRecorder { get; set; }

        public bool IsReportSending
        {
            get { return report.IsSending; }
        }

        #endregion

        /// <summary>
        /// A new session (and its conference) for each login; the previous one is closed first.
        /// </summary>
        public void InitSession()
        {
            // The old conference instance must be released before getInstance, or the new session
            // would get the instance built for the old one.
            closeSession();

            innerSession = new Session();
            Session = new SessionWrapper(innerSession);
            Conference = ConferenceWrapper.getInstance(innerSession);

            // The listener must be registered before login starts, so that the login callbacks
            // reach the state machine.
            Session.addSessionListener(listener);
            Session.addMessageHandler(listener);
            Conference.addListener(listener);
        }

        private void closeSession()
        {
            // Session stands for all three fields; they are set and cleared together.
            if (Session == null) return;
            try
            {
                // The listener comes off first, so the closing session's callbacks no longer reach
                // the state machine.
                Conference.removeListener(listener);
                // The conference is shared per program; the next getInstance builds it again for the new session.
                ConferenceWrapper.unInitializeInstance();
                Session.close();
            }
            catch (Exception ex)
            {
                // A failed close is only logged, and the fields are cleared anyway, so the next
                // InitSession always starts fresh.
                if (log.IsWarnEnabled) log.WarnFormat("Exception on closing the session: {0}({1})", ex.GetType(), ex.Message);
            }
            Session = null;
            Conference = null;
            innerSession = null;
        }

        public void triggerEvent(Event e)
        {
            // Events are dropped without a trace while no state machine is set.
            if (StateMachine != null) StateMachine.triggerEvent(e);
        }

        public void triggerEvent(Event.EventType type, object additionalInfo = null)
        {
            triggerEvent(new Event(type, additionalInfo));
        }

        public void sendCurrentPresence()
        {
            if (Session == null) return;
            try
            {
                if (log.IsInfoEnabled) log.InfoFormat("changePresence({0})", currentPresenceType);
                // Failures are logged and not rethrown, so setting CurrentPresenceType never
                // throws because of the SDK.
                Session.changePresence(currentPresenceType, ExtendedPresence);
            }
            catch (Exception ex)
            {
                if (log.IsWarnEnabled) log.WarnFormat("Exception on Session.changePresence(): {0}({1})", ex.GetType(), ex.Message);
            }
        }

        /// <summary>
        /// The contact manager's presence changes go to the state machine.
        /// </summary>
        public void onContactPresenceChange(object sender, IContact contact)
        {
            // This goes through the listener so that presence changes reach the state machine the
            // same way as the SDK callbacks.
            listener.onContactPresenceChange(sender, contact);
        }

        public IContact getContact(string cid)
        {
            IContact contact = null;
            // Contacts the contact manager knows come first; the session is only asked when there
            // is no match. The result is null when neither has the cid.
            if (ContactManager != null) contact = ContactManager.ContactList.Find(c => c.getCid() == cid);
            if (contact == null && Session != null) contact = Session.getContact(cid);
            return contact;
        }

        #region popups

        public MessageBoxResult showPopupOK(Window owner, string message, string caption, string okLabel, IconType iconType)
        {
            return showPopup(owner, PopupType.OK, message, caption, okLabel, null, iconType);
        }

        public MessageBoxResult showPopupOKCancel(Window owner, string message, string caption, string okLabel, string cancelLabel, IconType iconType)
        {
            return showPopup(owner, PopupType.OKCancel, message, caption, okLabel, cancelLabel, iconType);
        }

        public MessageBoxResult showPopupExit(Window owner)
        {
            return showPopupOKCancel(owner, Properties.Resources.MessageCommonExitConfirm, Properties.Resources.LabelCommonExit,
                Properties.Resources.LabelCommonExit, Properties.Resources.LabelCommonCancel, IconType.Warning);
        }

        public bool? showDialog(Window dialog)
        {
            return dialog.ShowDialog();
        }

        private MessageBoxResult showPopup(Window owner, PopupType type, string message, string caption, string okLabel, string cancelLabel, IconType iconType)
        {
            // A window that is closed or not yet shown cannot own the popup.
            if (owner != null && !owner.IsVisible) owner = null;
            // A null label falls back to the common OK or Cancel text.
            PopupWindow popup = new PopupWindow(this, owner, type, message, caption,
                okLabel ?? Properties.Resources.LabelCommonOk, cancelLabel ?? Properties.Resources.LabelCommonCancel, iconType);
            // The contact list keeps its open popup, so a session error can close it first.
            ContactListWindow list = owner as ContactListWindow;
            // Popup is set only while the dialog is open.
            if (list != null) list.Popup = popup;
            bool? result = popup.ShowDialog();
            if (list != null) list.Popup = null;
            // Only an explicit OK counts; closing the window any other way gives Cancel.
            return result == true ? MessageBoxResult.OK : MessageBoxResult.Cancel;
        }

        #endregion

        #region report

        public bool sendReportAuto(bool count)
        {
            // The client is built only when an upload really starts, so the token and proxy are
            // not read when no report is due.
            return report.send(count, () => new LogUploadClient(AuthToken, ProxySetting.GetHttpProxySetting(new Uri(settings.CSPAuthUri))));
        }

        public void enableSendReport()
        {
            report.enable();
        }

        public void setOnFinishedSendReportCallback(Action callback)
        {
            report.setOnFinished(callback);
        }

        #endregion

        #region sound

        public void playRingingSound()
        {
            try
            {
                // Any exception from the player is logged and swallowed, so a missing sound never
                // stops the call from being handled.
                audioPlayer.play(RINGING_SOUND_PATH, settings.SpeakerDeviceForRinging);
            }
            catch (Exception ex)
            {
                if (log.IsWarnEnabled) log.WarnFormat("Exception on playing the ringing sound: {0}({1})", ex.GetType(), ex.Message);
            }
        }

        public void stopSound()
        {
            audioPlayer.stop();
        }

        #endregion

        /// <summary>
        /// Puts the devices, volumes and mutes of the settings into the conference.
        /// </summary>
        public void setConferenceSettings()
        {
            // Needs a conference, so InitSession must have run first.
            Conference.setCameraDevice(settings.CameraDevice);
            Conference.setMicrophoneDevice(settings.MicDevice);
            Conference.setSpeakerDevice(settings.SpeakerDeviceForTalking);
            Conference.setMicrophoneVolume(settings.MicVolume);
            Conference.setSpeakerVolume(settings.SpeakerVolumeForTalking);
            Conference.setCameraMute(settings.CameraMute);
            Conference.setMicrophoneMute(settings.MicMute);
            Conference.setSpeakerMute(settings.SpeakerMuteForTalking);
        }

        public void Dispose()
        {
            // Sound is stopped before its player is disposed.
            stopSound();
            audioPlayer.Dispose();
            report.Dispose();
            // Removed first, so that presence changes no longer reach the state machine during
            // shutdown.
            if (ContactManager != null) ContactManager.removeContactChangeListener(this);
            if (Session != null)
            {
                try
                {
                    // Logout must come before closeSession, which clears Session. A failed logout
                    // is only logged, so the close still happens.
                    Session.logout();
                }
                catch (Exception ex)
                {
                    if (log.IsWarnEnabled) log.WarnFormat("Exception on Session.logout(): {0}({1})", ex.GetType(), ex.Message);
                }
            }
            closeSession();
        }
    }

    /// <summary>
    /// Turns the session's, the conference's, the contacts' and the direct messages' callbacks
    /// into the events the states handle, and hands them on.
    /// </summary>
    public class SDKEventListener : SessionListener, ConferenceListener, MessageHandler
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(SDKEventListener));

        /// <summary>
        /// Receives every translated event; AppContext uses it to count the report down on login
        /// and then hands the event to the state machine.
        /// </summary>
        private readonly Action<Event> trigger;

        public SDKEventListener(Action<Event> trigger)
        {
            this.trigger = trigger;
        }

        #region SessionListener

        public void onAuthSuccess()
        {
            // Only logged; the state machine hears of a login through onLogin alone.
            if (log.IsInfoEnabled) log.Info("onAuthSuccess");
        }

        public void onLogin()
        {
            trigger(new Event(Event.EventType.SDKSessionLoginSuccess));
        }

        public void onLogout(string message)
        {
            // The logout message travels as the event's extra info.
            trigger(new Event(Event.EventType.SDKSessionLogout, message));
        }

        public void onError(SessionException error)
        {
            trigger(new Event(Event.EventType.SDKSessionError, error));
        }

        #endregion

        #region contact presence (handed on by AppContext)

        public void onContactPresenceChange(object sender, IContact contact)
        {
            trigger(new SDKContactPresenceChangedEvent(contact));
        }

        #endregion

        #region ConferenceListener

        public void onInviteTrying()
        {
            if (log.IsDebugEnabled) log.Debug("onInviteTrying");
        }

        public void onInviting()
        {
            if (log.IsDebugEnabled) log.Debug("onInviting");
        }

        public void onInviteCancelled()
        {
            if (log.IsDebugEnabled) log.Debug("onInviteCancelled");
        }

        public void onRinging(vc_cli.Contact contact, bool isPrivate)
        {
            // isPrivate is dropped; the states get only the caller's cid.
            trigger(new SDKConferenceRingingEvent(contact.getCid()));
        }

        public void onRoomCreated()
        {
            if (log.IsDebugEnabled) log.Debug("onRoomCreated");
        }

        public void onAccepted(vc_cli.Contact contact)
        {
            trigger(new Event(Event.EventType.SDKInviteAccepted, contact.getCid()));
        }

        public void onRejected(vc_cli.Contact contact)
        {
            trigger(new SDKInviteRejectedEvent(contact.getCid()));
        }

        public void onJoinAccepted(string confId)
        {
            trigger(new Event(Event.EventType.SDKJoinAccepted, confId));
        }

        public void onConferenceActive(bool isPrivate, string confId)
        {
            trigger(new SDKConferenceActiveEvent(confId));
        }

        public void onLeaving()
        {
            trigger(new Event(Event.EventType.SDKConferenceLeaving));
        }

        public void onConferenceEnded()
        {
            trigger(new Event(Event.EventType.SDKConferenceEnded));
        }

        public void onConferenceError(ConferenceException error)
        {
            trigger(new Event(Event.EventType.SDKConferenceError, error));
        }

        public void onShare(bool isAdding)
        {
            // One callback gives two events, chosen by isAdding.
            trigger(new Event(isAdding ? Event.EventType.SDKStartScreenSharing : Event.EventType.SDKEndScreenSharing));
        }

        public void onKeyNotice(uint code, uint count)
        {
            if (log.IsDebugEnabled) log.DebugFormat("onKeyNotice({0}, {1})", code, count);
        }

        public void onParticipantClicked(string cid, MediaType mediaType, ButtonId buttonId, uint count)
        {
            if (log.IsDebugEnabled) log.DebugFormat("onParticipantClicked({0})", cid);
        }

        #endregion

        #region MessageHandler

        public string getProtocol()
        {
            // Only messages of this protocol are handed to onMessage.
            return DirectMessage.PROTOCOL;
        }

        public void onMessage(string from, Message message)
        {
            try
            {
                // Any exception while reading a body is logged with the sender, and the message is
                // dropped instead of being thrown back to the SDK.
                Event e = readMessage(from, message.getBody());
                if (e != null) trigger(e);
            }
            catch (Exception ex)
            {
                if (log.IsWarnEnabled) log.WarnFormat("illegal message from {0}: {1}({2})", from, ex.GetType(), ex.Message);
            }
        }

        /// <summary>
        /// Reads a DirectMessage body back into its event; null for a type no state handles. The
        /// sender is the body's "from", else the session's.
        /// </summary>
        private static Event readMessage(string from, JSONObject body)
        {
            // Example: a body with no "from", received from "abc", gets "from" = "abc" written
            // into it. The join events, which carry the whole body, then see the sender as well.
            string sender = text(body, DirectMessage.KEY_FROM);
            if (sender == "") body.put(DirectMessage.KEY_FROM, sender = from);
            // text never returns null, so a missing key falls through to the ignored-type warning
            // below.
            string type = text(body, DirectMessage.KEY_TYPE);
            string requestType = text(body, DirectMessage.KEY_REQUEST_TYPE);
            string skill = text(body, DirectMessage.KEY_SKILL);
            if (log.IsInfoEnabled) log.InfoFormat("message from {0}: {1}", sender, body);

            switch (type)
            {
                case "call":
                    return new SDKReceivedCallEvent(sender, requestType, skill);
                case "cancel":
                    return new SDKReceivedCancelCallEvent(sender);
                case "response":
                    string response = text(body, DirectMessage.KEY_RESPONSE);
                    if (response == "accept") return new SDKReceivedCallResponseEvent(Event.EventType.SDKReceivedAcceptCall, sender, requestType, skill, response);
                    if (response == "reject") return new SDKReceivedCallResponseEvent(Event.EventType.SDKReceivedRejectCall, sender, requestType, skill, response);
                    // A response other than "accept" or "reject" is logged as ignored and gives
                    // null.
                    break;
                case "join":
                    return new Event(Event.EventType.SDKReceivedJoin, body);
                case "join_response":
                    return new Event(Event.EventType.SDKReceivedJoinResponse, body);
                case "device_info":
                    // Missing device fields arrive as empty strings, not null.
                    return new SDKReceivedDeviceInfoEvent(sender, text(body, "display_num"), text(body, "main_camera"), text(body, "sub_camera"));
                case "start_holding":
                    return new Event(Event.EventType.SDKReceivedStartHolding, sender);
                case "end_holding":
                    return new Event(Event.EventType.SDKReceivedEndHolding, sender);
                case "start_writing":
                    return new Event(Event.EventType.SDKReceivedStartWriting, sender);
                case "clear_writing":
                    return new Event(Event.EventType.SDKReceivedClearWriting, sender);
                case "end_writing":
                    return new Event(Event.EventType.SDKReceivedEndWriting, sender);
                case "error_writing":
                    return new Event(Event.EventType.SDKReceivedErrorWriting, sender);
                case "switch_camera_success":
                    return new Event(Event.EventType.SDKReceivedSwitchCameraSuccess, sender);
                case "switch_camera_error":
                    return new Event(Event.EventType.SDKReceivedSwitchCameraError, sender);
            }
            if (log.IsWarnEnabled) log.WarnFormat("Ignored message type '{0}' from {1}", type, sender);
            return null;
        }

        private static string text(JSONObject body, string key)
        {
            // A key that is absent or does not hold a string reads as "".
            return body.hasString(key) ? body.getString(key) : "";
        }

        #endregion
    }

    /// <summary>
    /// The automatic report: each login counts SendReportAutoCount down, and once it is zero the
    /// log files under the folder named by LocalUserAppDataPathWithoutVersion are uploaded; the
    /// count starts again from SendReportAutoInterval when the upload has finished. One report per
    /// run unless enable is called. The finished callback runs on success and on failure.
    /// </summary>
    public class ReportSender : LogUploadClient.Callback, IDisposable
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ReportSender));

        /// <summary>
        /// The count is saved after each change, so it carries over between runs.
        /// </summary>
        private readonly Properties.Settings settings;
        /// <summary>
        /// Guards isSending, enabled and finishedCallback between send and the upload callbacks.
        /// </summary>
        private readonly object reportLock = new object();
        private bool isSending;
        /// <summary>
        /// Cleared only by a successful upload; enable sets it again.
        /// </summary>
        private bool enabled = true;
        private Action finishedCallback;
        /// <summary>
        /// Kept so it can be disposed by the next send or by Dispose.
        /// </summary>
        private LogUploadClient client;

        public ReportSender(Properties.Settings settings)
        {
            this.settings = settings;
        }

        public bool IsSending
        {
            get { lock (reportLock) { return isSending; } }
        }

        /// <summary>
        /// Counts one login towards the report.
        /// </summary>
        public void countDown()
        {
            // The count stops at zero and never goes negative. Example: from 3, three logins bring
            // it to 0, and the next send starts an upload.
            if (settings.SendReportAutoCount > 0)
            {
                settings.SendReportAutoCount--;
                settings.Save();
            }
        }

        /// <summary>
        /// Starts the upload when the count is down to zero and returns true; count also counts
        /// this call.
        /// </summary>
        public bool send(bool count, Func<LogUploadClient> createClient)
        {
            // The count goes down even when this send is refused.
            if (count) countDown();
            lock (reportLock)
            {
                // Checking and setting isSending in one locked block lets only one of two
                // concurrent calls start an upload.
                if (isSending || !enabled || settings.SendReportAutoCount > 0) return false;
                isSending = true;
            }
            try
            {
                string[] files = getReportFiles();
                if (log.IsInfoEnabled) log.InfoFormat("sending report: {0} files", files.Length);
                // The last client is released here, not in its own callback, which may run inside upload.
                if (client != null) client.Dispose();
                client = createClient();
                client.upload(files, this);
                // True means the upload started, not that it finished; the outcome comes back
                // through the callbacks.
                return true;
            }
            catch (Exception ex)
            {
                if (log.IsErrorEnabled) log.ErrorFormat("Exception on sending report: {0}({1})", ex.GetType(), ex.Message);
                // When starting fails, isSending is reset so a later send can try again. The count
                // and enabled stay as they were, and the finished callback is not called.
                lock (reportLock) { isSending = false; }
                return false;
            }
        }

        public void enable()
        {
            lock (reportLock) { enabled = true; }
        }

        public void setOnFinished(Action callback)
        {
            lock (reportLock) { finishedCallback = callback; }
        }

        private string[] getReportFiles()
        {
            // The setting holds the name of an environment variable, not a folder. If the variable
            // is unset or empty, or the folder does not exist, an upload of zero files is started.
            string dir = Environment.GetEnvironmentVariable(settings.LocalUserAppDataPathWithoutVersion);
            if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir)) return new string[0];
            // "*.log*" also matches files with a suffix after ".log", and every subfolder is
            // searched.
            return Directory.GetFiles(dir, "*.log*", SearchOption.AllDirectories);
        }

        private void finish(bool succeeded)
        {
            Action callback;
            lock (reportLock)
            {
                isSending = false;
                // Only success disables further reports and restarts the count. Example: with
                // SendReportAutoInterval 10, the next report comes after ten more logins. After a
                // failure the count stays at 0, so the next send tries again.
                if (succeeded)
                {
                    enabled = false;
                    settings.SendReportAutoCount = settings.SendReportAutoInterval;
                    settings.Save();
                }
                callback = finishedCallback;
            }
            // Called outside the lock, so a slow callback does not hold up IsSending or send.
            if (callback != null) callback();
        }

        public void onCanceled()
        {
            // A cancelled upload is treated as a failure.
            finish(false);
        }

        public void onError(LogUploadClient.LogUploadClientException exception)
        {
            if (log.IsWarnEnabled) log.WarnFormat("report upload failed: {0} {1}", exception.getError(), exception.Message);
            finish(false);
        }

        public void onFinished()
        {
            if (log.IsInfoEnabled) log.Info("report upload finished");
            finish(true);
        }

        /// <summary>
        /// Progress is not reported.
        /// </summary>
        public void onProgress(int progress, int total)
        {
        }

        public void Dispose()
        {
            if (client != null) client.Dispose();
        }
    }
}
