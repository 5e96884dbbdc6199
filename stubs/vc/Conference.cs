// Stand-in for the native conference engine and recorder of the SDK: one conference per process,
// bound to the session's user; calls with the RemoteParty accounts walk the conference listeners
// through their callbacks; mutes, volumes, options and the video preference are kept as set, the
// devices, view and log settings are taken and dropped; nothing is rendered.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace vc
{
    /// <summary>
    /// Each native handle is a Service id whose managed State holds the conference, and getInstance
    /// builds that State and its Recorder on the first call; deleteAllInstance leaves any ringing
    /// or active call, then frees both handles. A Call is shared with Service.calls and any
    /// RemoteParty, and its state string moves from ringing to active, rejected, cancelled or
    /// ended. invite, join and createRoom refuse when no account is logged in or a call is ringing
    /// or active, writing the message into the VCException and returning false. When the local side
    /// leaves, or its call drops below two members, left completes any recording, clears sharing
    /// and the call, then fires OnConferenceEnded. Recorder.start needs an active call and no open
    /// file, creates an empty file, and reports errors only to a listener that has been set.
    /// </summary>
    public struct Conference
    {
        public enum MediaType { VIDEO, AUDIO, APPLICATION }
        public enum Device { CAMERA, MICROPHONE, SPEAKER }
        public enum Option { AUTOMATIC_GAIN_CONTROL, ECHO_CANCELLATION, NOISE_SUPPRESSION, PORT_TCP_443, PARTICIPANT_NAME_VISIBLE }
        public enum Text { LABEL_FONT, NO_PARTICIPANT_MESSAGE, NO_PARTICIPANT_FONT }

        public struct Bandwidth
        {
            public int availSendBw;
            public uint actualSendBwVideo, actualSendBwAudio, actualSendBwApplication, actualSendBwMax;
            public int availRecvBw;
            public uint actualRecvBwVideo, actualRecvBwAudio, actualRecvBwApplication, actualRecvBwMax;
            public long mediaRttVideo, mediaRttAudio, mediaRttApplication;
        }

        internal class State
        {
            internal SessionState session;
            internal List<IntPtr> listeners = new List<IntPtr>();
            internal Call call;
            internal bool[] mute = new bool[3];
            internal int[] volume = new int[3];
            internal Dictionary<Option, bool> options = new Dictionary<Option, bool>();
            internal int preference, share;
            internal IntPtr shareWindow;
            internal IntPtr recorder;
        }

        private static unsafe Conference* instance;
        private static int nextConfId = 1;

        private static unsafe State current => Service.get<State>(instance);

        private static unsafe void fire(State st, Action<IntPtr> call) => Service.each(st.listeners, call);

        private static unsafe void fire(State st, Account other, Action<IntPtr, IntPtr> call)
        {
            Contact* c = Service.contact(st.session.account, other);
            Service.each(st.listeners, l => call(l, (IntPtr)c));
            Contact.release(c);
        }

        private static unsafe void fireActive(State st, Call call)
        {
            fixed (char* id = call.confId)
            {
                char* p = id;
                fire(st, l => vc_cli.Module1.OnConferenceActive((VCConferenceListener*)l, call.isPrivate, p));
            }
        }

        private static unsafe bool fail(VCException* ex, string message)
        {
            Service.fill(ex, (int)vc_cli.ConferenceException.ConferenceError.INTERNAL_ERROR, message);
            return false;
        }

        private static bool busy(State st) => st.call != null && (st.call.state == "ringing" || st.call.state == "active");

        /// <summary>
        /// The local conference of the account, when this process has one.
        /// </summary>
        private static unsafe State of(Account a)
        {
            State st = current;
            return st != null && st.session.account == a ? st : null;
        }

        internal static unsafe Conference* getInstance(Session* session)
        {
            if (instance == null)
            {
                State st = new State { session = Service.get<SessionState>(session) };
                instance = (Conference*)Service.alloc(st);
                st.recorder = (IntPtr)Recorder.create(st);
            }
            return instance;
        }

        internal static unsafe void deleteAllInstance()
        {
            State st = current;
            if (st == null) return;
            if (busy(st) && st.session.account != null) left(st.call, st.session.account);
            Service.free((void*)st.recorder);
            Service.free(instance);
            instance = null;
        }

        internal static unsafe Recorder* getRecorder(Conference* self) => (Recorder*)Service.get<State>(self).recorder;

        internal static unsafe void addListener(Conference* self, VCConferenceListener* listener) => Service.get<State>(self).listeners.Add((IntPtr)listener);

        internal static unsafe void removeListener(VCConferenceListener* listener) => current?.listeners.Remove((IntPtr)listener);

        /// <summary>
        /// The stand-in keeps no callback between calls, so there is nothing to unset.
        /// </summary>
        internal static unsafe void unsetCallback(void* callback) { }

        internal static unsafe bool invite(Conference* self, char* cid, char* privateCode, VCException* ex)
        {
            State st = Service.get<State>(self);
            Account callee = Service.account(new string(cid), false);
            if (st.session.account == null) return fail(ex, "not logged in");
            if (busy(st)) return fail(ex, "already in a call");
            if (callee == null || callee == st.session.account) return fail(ex, "cannot call " + new string(cid));
            st.call = new Call { caller = st.session.account, callee = callee, isPrivate = privateCode != null };
            Service.calls.Add(st.call);
            fire(st, l => vc_cli.Module1.OnInviteTrying((VCConferenceListener*)l));
            fire(st, l => vc_cli.Module1.OnInviting((VCConferenceListener*)l));
            if (callee.remote != null) callee.remote.call = st.call;
            return true;
        }

        internal static unsafe bool cancelInvite(Conference* self, VCException* ex)
        {
            State st = Service.get<State>(self);
            if (st.call == null || st.call.state != "ringing" || st.call.caller != st.session.account) return fail(ex, "no invitation to cancel");
            st.call.state = "cancelled";
            fire(st, l => vc_cli.Module1.OnInviteCancelled((VCConferenceListener*)l));
            return true;
        }

        /// <summary>
        /// A call rings at the callee's conference; a callee already in a call turns it down.
        /// </summary>
        internal static unsafe void ring(Call call)
        {
            State st = of(call.callee);
            if (st == null) return;
            if (busy(st))
            {
                call.state = "rejected";
                return;
            }
            st.call = call;
            fire(st, call.caller, (l, c) => vc_cli.Module1.OnRinging((VCConferenceListener*)l, (Contact*)c, call.isPrivate));
        }

        internal static unsafe bool answer(Conference* self, bool accept, VCException* ex)
        {
            State st = Service.get<State>(self);
            if (st.call == null || st.call.state != "ringing" || st.call.callee != st.session.account) return fail(ex, "no call ringing");
            if (accept) accepted(st.call);
            else rejected(st.call);
            return true;
        }

        internal static unsafe void accepted(Call call)
        {
            call.state = "active";
            call.confId = "conf-" + nextConfId++;
            call.members.Add(call.caller);
            call.members.Add(call.callee);
            State st = of(call.caller);
            if (st != null && st.call == call) fire(st, call.callee, (l, c) => vc_cli.Module1.OnAccepted((VCConferenceListener*)l, (Contact*)c));
            st = st ?? of(call.callee);
            if (st != null && st.call == call) fireActive(st, call);
        }

        internal static unsafe void rejected(Call call)
        {
            call.state = "rejected";
            State st = of(call.caller);
            if (st != null && st.call == call) fire(st, call.callee, (l, c) => vc_cli.Module1.OnRejected((VCConferenceListener*)l, (Contact*)c));
        }

        /// <summary>
        /// A call left with fewer than two members ends, and so does the local conference in it.
        /// </summary>
        internal static unsafe void left(Call call, Account who)
        {
            call.members.Remove(who);
            if (call.members.Count < 2) call.state = "ended";
            State st = current;
            if (st == null || st.call != call || (who != st.session.account && call.state != "ended")) return;
            Recorder.finish(st);
            st.share = 0;
            st.call = null;
            fire(st, l => vc_cli.Module1.OnConferenceEnded((VCConferenceListener*)l));
        }

        internal static unsafe bool join(Conference* self, char* confId, char* privateCode, VCException* ex)
        {
            State st = Service.get<State>(self);
            string id = new string(confId);
            if (st.session.account == null) return fail(ex, "not logged in");
            if (busy(st)) return fail(ex, "already in a call");
            st.call = Service.calls.Find(c => c.confId == id && c.state == "active");
            if (st.call == null)
            {
                st.call = new Call { confId = id, state = "active", isPrivate = privateCode != null };
                Service.calls.Add(st.call);
            }
            st.call.members.Add(st.session.account);
            fixed (char* p = id)
            {
                char* pid = p;
                fire(st, l => vc_cli.Module1.OnJoinAccepted((VCConferenceListener*)l, pid));
            }
            fireActive(st, st.call);
            return true;
        }

        internal static unsafe bool createRoom(Conference* self, char* privateCode, VCException* ex)
        {
            State st = Service.get<State>(self);
            if (st.session.account == null) return fail(ex, "not logged in");
            if (busy(st)) return fail(ex, "already in a call");
            st.call = new Call { confId = "conf-" + nextConfId++, state = "active", isPrivate = privateCode != null };
            st.call.members.Add(st.session.account);
            Service.calls.Add(st.call);
            fire(st, l => vc_cli.Module1.OnRoomCreated((VCConferenceListener*)l));
            fireActive(st, st.call);
            return true;
        }

        internal static unsafe bool leave(Conference* self, VCException* ex)
        {
            State st = Service.get<State>(self);
            if (st.call == null || st.call.state != "active") return fail(ex, "not in a conference");
            fire(st, l => vc_cli.Module1.OnLeaving((VCConferenceListener*)l));
            left(st.call, st.session.account);
            return true;
        }

        internal static unsafe void getAttendeeList(Conference* self, ConferenceGetAttendeeListCallback* callback)
        {
            State st = Service.get<State>(self);
            if (st.call == null || st.call.state != "active")
            {
                VCException ex;
                fail(&ex, "not in a conference");
                vc_cli.Module1.OnGetAttendeeListFail(callback, &ex);
                return;
            }
            List<IntPtr> contacts = new List<IntPtr>();
            foreach (Account a in st.call.members) contacts.Add((IntPtr)Service.contact(st.session.account, a));
            Contact** list = Contact.list(contacts);
            try
            {
                vc_cli.Module1.OnGetAttendeeListSuccess(callback, list, contacts.Count);
            }
            finally
            {
                Contact.releaseList(list, contacts.Count);
            }
        }

        internal static unsafe void addShare(Conference* self, HWND__* window, ConferenceShareStatusCallback* callback)
        {
            State st = Service.get<State>(self);
            bool succeeded = st.call != null && st.call.state == "active";
            if (succeeded)
            {
                st.share = (int)vc_cli.Conference.ShareStatusType.OWN_SHARING;
                st.shareWindow = (IntPtr)window;
            }
            vc_cli.Module1.OnAddShare(callback, succeeded, window);
            if (succeeded) fire(st, l => vc_cli.Module1.OnShare((VCConferenceListener*)l, true));
        }

        internal static unsafe void removeShare(Conference* self, ConferenceShareStatusCallback* callback)
        {
            State st = Service.get<State>(self);
            bool succeeded = st.share == (int)vc_cli.Conference.ShareStatusType.OWN_SHARING;
            st.share = (int)vc_cli.Conference.ShareStatusType.NO_SHARING;
            vc_cli.Module1.OnRemoveShare(callback, succeeded, (HWND__*)st.shareWindow);
            if (succeeded) fire(st, l => vc_cli.Module1.OnShare((VCConferenceListener*)l, false));
        }

        internal static unsafe int getShareStatus(Conference* self) => Service.get<State>(self).share;

        /// <summary>
        /// Figures in kbps: none outside a call; inside, a muted device sends nothing and the
        /// limited-bandwidth preferences lower what is available.
        /// </summary>
        internal static unsafe void getBandwidth(Conference* self, Bandwidth* b)
        {
            State st = Service.get<State>(self);
            *b = new Bandwidth();
            if (st.call == null || st.call.state != "active") return;
            bool limited = st.preference == (int)vc_cli.Conference.Preference.LIMITED_BANDWIDTH || st.preference == (int)vc_cli.Conference.Preference.LIMITED_BANDWIDTH_SHARE_INTRA;
            int others = st.call.members.Count - 1;
            b->availSendBw = b->availRecvBw = limited ? 384 : 1536;
            b->actualSendBwAudio = st.mute[(int)Device.MICROPHONE] ? 0u : 64u;
            b->actualSendBwApplication = st.share == (int)vc_cli.Conference.ShareStatusType.OWN_SHARING ? 128u : 0u;
            b->actualSendBwVideo = st.mute[(int)Device.CAMERA] ? 0u : (uint)b->availSendBw - b->actualSendBwAudio - b->actualSendBwApplication;
            b->actualSendBwMax = b->actualSendBwVideo + b->actualSendBwAudio + b->actualSendBwApplication;
            b->actualRecvBwAudio = others > 0 ? 64u : 0u;
            b->actualRecvBwVideo = others > 0 ? (uint)b->availRecvBw - 64u : 0u;
            b->actualRecvBwMax = b->actualRecvBwVideo + b->actualRecvBwAudio;
        }

        internal static unsafe void startConference(Conference* self, HWND__* window) { }
        internal static unsafe void stopConference(Conference* self) { }
        internal static unsafe void setSize(Conference* self, int width, int height) { }
        internal static unsafe void setMute(Conference* self, Device device, bool on) => Service.get<State>(self).mute[(int)device] = on;
        internal static unsafe bool isMute(Conference* self, Device device) => Service.get<State>(self).mute[(int)device];
        internal static unsafe void setVolume(Conference* self, Device device, int volume) => Service.get<State>(self).volume[(int)device] = volume;
        internal static unsafe int getVolume(Conference* self, Device device) => Service.get<State>(self).volume[(int)device];
        internal static unsafe void setOption(Conference* self, Option option, bool on) => Service.get<State>(self).options[option] = on;
        internal static unsafe bool getOption(Conference* self, Option option) => Service.get<State>(self).options.TryGetValue(option, out bool on) && on;
        internal static unsafe void setText(Conference* self, Text text, char* value) { }
        internal static unsafe void setVideoPreference(Conference* self, int preference) => Service.get<State>(self).preference = preference;
        internal static unsafe void setViewMode(Conference* self, int viewMode) { }
        internal static unsafe bool setDevice(Conference* self, Device device, char* id, VCException* ex) => true;
        internal static unsafe void setImpulseNoiseReduction(Conference* self, bool enable, double thDeltaLpErr, double thDeltaPower, double reductionGain) { }
        internal static unsafe void setScreenOperationMode(Conference* self, bool shareScreenPopupDisabled, bool thetaDefaultMode, bool thetaAutoScroll, bool vr180Mode) { }
        internal static unsafe void setConfigLog(Conference* self, char* path, int size, int count, char* prefix, int level) { }
    }

    /// <summary>
    /// Records the conference into the named file: the file is created at start and handed over
    /// complete at stop or when the conference ends.
    /// </summary>
    public struct Recorder
    {
        public enum VideoSourceType { Normal, ThetaDualFisheye, ThetaEquirectangular, Auto }
        public enum FileType { WMA, WMV, AAC, MP4 }

        [StructLayout(LayoutKind.Explicit, Size = 40)]
        public struct EncodingAttribute
        {
            [StructLayout(LayoutKind.Explicit, Size = 8)]
            public struct Size { [FieldOffset(0)] public int width; [FieldOffset(4)] public int height; }

            [FieldOffset(0)] public FileType fileType;
            [FieldOffset(4)] public int audioBitRate;
            [FieldOffset(8)] public Size videoFrameSize;
            [FieldOffset(16)] public int videoBitRate;
            [FieldOffset(20)] public int videoQualityVsSpeed;
            [FieldOffset(24)] public int recordingLayout;
            [FieldOffset(28)] public VideoSourceType videoSourceType;
            [FieldOffset(32)] public bool useHardwareEncoder;
            [FieldOffset(36)] public int otherParticipantCid;
        }

        private class State
        {
            internal Conference.State conference;
            internal IntPtr listener;
            internal string file;
        }

        private static readonly int E_ILLEGAL_STATE_CHANGE = unchecked((int)0x80004005);

        internal static unsafe Recorder* create(Conference.State conference) => (Recorder*)Service.alloc(new State { conference = conference });

        internal static unsafe void setListener(Recorder* self, vc_cli.RecordListenerImpl* listener)
        {
            State s = Service.get<State>(self);
            if (s != null) s.listener = (IntPtr)listener;
        }

        private static unsafe void error(State s, string message)
        {
            RecorderException ex;
            Service.fill((VCException*)&ex, E_ILLEGAL_STATE_CHANGE, message);
            if (s.listener != IntPtr.Zero) vc_cli.Module1.OnRecordingError((vc_cli.RecordListenerImpl*)s.listener, &ex);
        }

        internal static unsafe void start(Recorder* self, int sourceType, EncodingAttribute* attribute, char* fileName, bool autoRecord)
        {
            State s = Service.get<State>(self);
            if (s.file != null || s.conference.call == null || s.conference.call.state != "active")
            {
                error(s, "An illegal state change was requested");
                return;
            }
            string path = new string(fileName);
            try
            {
                File.Create(path).Dispose();
            }
            catch (Exception e)
            {
                error(s, e.Message);
                return;
            }
            s.file = path;
            if (s.listener != IntPtr.Zero) vc_cli.Module1.OnRecordingStarted((vc_cli.RecordListenerImpl*)s.listener);
        }

        internal static unsafe void stop(Recorder* self)
        {
            State s = Service.get<State>(self);
            if (s.file == null) error(s, "An illegal state change was requested");
            else complete(s);
        }

        internal static unsafe void finish(Conference.State conference)
        {
            State s = Service.get<State>((void*)conference.recorder);
            if (s != null && s.file != null) complete(s);
        }

        private static unsafe void complete(State s)
        {
            string file = s.file;
            s.file = null;
            fixed (char* p = file)
            {
                if (s.listener != IntPtr.Zero) vc_cli.Module1.OnRecordingCompleted((vc_cli.RecordListenerImpl*)s.listener, p);
            }
        }
    }
}
