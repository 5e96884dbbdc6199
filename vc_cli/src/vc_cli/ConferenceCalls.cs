using System;
using System.Collections.Generic;

namespace vc_cli
{
    /// <summary>
    /// The calls of Conference: each forwards to the native conference and turns a native failure
    /// into a ConferenceException.
    /// </summary>
    public partial class Conference
    {
        /// <summary>
        /// Binds the native conference of the session's user, its recorder and the native
        /// callbacks that getAttendeeList, addShare and removeShare retarget on each call.
        /// </summary>
        protected unsafe Conference(Session session)
        {
            m_vcConference = vc.Conference.getInstance(session.m_vcSession);
            m_recorder = new Recorder(vc.Conference.getRecorder(m_vcConference));
            m_conferenceListenerLinkMap = new Dictionary<ConferenceListener, ConferenceListenerLink>();
            // Add and remove each get their own share-status callback object, so the target set in
            // removeShare never replaces the one set in addShare.
            m_getAttendeeListCallback = Module1.vcc_createAttendeeListCallback();
            m_shareStatusAddCallback = Module1.vcc_createShareStatusCallback();
            m_shareStatusRemoveCallback = Module1.vcc_createShareStatusCallback();
        }

        /// <summary>
        /// ex is read only when the call reports failure; on success its content is never
        /// inspected.
        /// </summary>
        private static unsafe void check(bool succeeded, vc.VCException* ex)
        {
            if (!succeeded) throw Module1.ToConferenceException(ex);
        }

        public unsafe void addListener(ConferenceListener listener)
        {
            // A listener already added is ignored, so each listener has at most one native link
            // and one registration.
            if (m_conferenceListenerLinkMap.ContainsKey(listener)) return;
            ConferenceListenerLink link = new ConferenceListenerLink();
            link.m_VCConferenceListener = Module1.vcc_createConferenceListener(listener);
            m_conferenceListenerLinkMap.Add(listener, link);
            vc.Conference.addListener(m_vcConference, link.m_VCConferenceListener);
        }

        public void removeListener(ConferenceListener listener)
        {
            ConferenceListenerLink link;
            // Removing a listener that was never added, or was already removed, does nothing.
            if (!m_conferenceListenerLinkMap.TryGetValue(listener, out link)) return;
            m_conferenceListenerLinkMap.Remove(listener);
            link.Dispose();
        }

        public unsafe void invite(string cid) => invite(cid, null);

        public unsafe void invite(string cid, string privateCode)
        {
            vc.VCException ex;
            // A null cid is sent as an empty string, but a null privateCode stays a null pointer.
            // An absent code therefore reaches the call as null rather than as an empty string.
            fixed (char* c = cid ?? "") fixed (char* p = privateCode)
            {
                check(vc.Conference.invite(m_vcConference, c, p, &ex), &ex);
            }
        }

        public unsafe void cancelInvite()
        {
            vc.VCException ex;
            check(vc.Conference.cancelInvite(m_vcConference, &ex), &ex);
        }

        public unsafe void accept()
        {
            vc.VCException ex;
            // accept and reject share one native call and differ only in the flag.
            check(vc.Conference.answer(m_vcConference, true, &ex), &ex);
        }

        public unsafe void reject()
        {
            vc.VCException ex;
            check(vc.Conference.answer(m_vcConference, false, &ex), &ex);
        }

        public void join(string confId) => join(confId, null);

        public unsafe void join(string confId, string privateCode)
        {
            vc.VCException ex;
            fixed (char* c = confId ?? "") fixed (char* p = privateCode)
            {
                check(vc.Conference.join(m_vcConference, c, p, &ex), &ex);
            }
        }

        public void createRoom() => createRoom(null);

        public unsafe void createRoom(string privateCode)
        {
            vc.VCException ex;
            fixed (char* p = privateCode)
            {
                check(vc.Conference.createRoom(m_vcConference, p, &ex), &ex);
            }
        }

        public unsafe void leave()
        {
            vc.VCException ex;
            check(vc.Conference.leave(m_vcConference, &ex), &ex);
        }

        public unsafe void getAttendeeList(GetAttendeeListCallback getAttendeeListCallback)
        {
            // The same native callback object serves every call, so its managed target is set
            // before the request. A later call replaces that target, so any report that comes
            // after it goes to the later callback.
            Module1.SetAttendeeListCallback((AttendeeListCallbackRoot*)((byte*)m_getAttendeeListCallback + 4), getAttendeeListCallback);
            vc.Conference.getAttendeeList(m_vcConference, m_getAttendeeListCallback);
        }

        public unsafe void addShare(IntPtr windowHandle, ShareStatusCallback callback)
        {
            Module1.SetShareStatusCallback((ShareStatusCallbackRoot*)((byte*)m_shareStatusAddCallback + 4), callback);
            vc.Conference.addShare(m_vcConference, (HWND__*)windowHandle.ToPointer(), m_shareStatusAddCallback);
        }

        public unsafe void removeShare(ShareStatusCallback callback)
        {
            Module1.SetShareStatusCallback((ShareStatusCallbackRoot*)((byte*)m_shareStatusRemoveCallback + 4), callback);
            vc.Conference.removeShare(m_vcConference, m_shareStatusRemoveCallback);
        }

        /// <summary>
        /// The cast keeps the native number, so ShareStatusType members must carry the same values
        /// as the native status.
        /// </summary>
        public unsafe ShareStatusType getShareStatus() => (ShareStatusType)vc.Conference.getShareStatus(m_vcConference);

        public unsafe Bandwidth getBandwidth()
        {
            vc.Conference.Bandwidth b;
            // The native call fills b. The constructor arguments are positional: send figures,
            // then receive figures, then round-trip times. Their order must follow Bandwidth's
            // parameters.
            vc.Conference.getBandwidth(m_vcConference, &b);
            return new Bandwidth(b.availSendBw, b.actualSendBwVideo, b.actualSendBwAudio, b.actualSendBwApplication, b.actualSendBwMax,
                b.availRecvBw, b.actualRecvBwVideo, b.actualRecvBwAudio, b.actualRecvBwApplication, b.actualRecvBwMax,
                b.mediaRttVideo, b.mediaRttAudio, b.mediaRttApplication);
        }

        public unsafe void startConference(IntPtr windowHandle) => vc.Conference.startConference(m_vcConference, (HWND__*)windowHandle.ToPointer());
        public unsafe void stopConference() => vc.Conference.stopConference(m_vcConference);
        public unsafe void setSize(int width, int height) => vc.Conference.setSize(m_vcConference, width, height);

        /// <summary>
        /// The mute, volume, option, view and text setters report no failure: they neither check a
        /// result nor throw.
        /// </summary>
        public unsafe void setCameraMute(bool on) => vc.Conference.setMute(m_vcConference, vc.Conference.Device.CAMERA, on);
        public unsafe void setMicrophoneMute(bool on) => vc.Conference.setMute(m_vcConference, vc.Conference.Device.MICROPHONE, on);
        public unsafe void setSpeakerMute(bool on) => vc.Conference.setMute(m_vcConference, vc.Conference.Device.SPEAKER, on);
        public unsafe bool isCameraMute() => vc.Conference.isMute(m_vcConference, vc.Conference.Device.CAMERA);
        public unsafe bool isMicrophoneMute() => vc.Conference.isMute(m_vcConference, vc.Conference.Device.MICROPHONE);
        public unsafe bool isSpeakerMute() => vc.Conference.isMute(m_vcConference, vc.Conference.Device.SPEAKER);
        public unsafe void setMicrophoneVolume(int volume) => vc.Conference.setVolume(m_vcConference, vc.Conference.Device.MICROPHONE, volume);
        public unsafe void setSpeakerVolume(int volume) => vc.Conference.setVolume(m_vcConference, vc.Conference.Device.SPEAKER, volume);
        public unsafe int getMicrophoneVolume() => vc.Conference.getVolume(m_vcConference, vc.Conference.Device.MICROPHONE);
        public unsafe int getSpeakerVolume() => vc.Conference.getVolume(m_vcConference, vc.Conference.Device.SPEAKER);

        public unsafe void setCameraDevice(string devicePath) => setDevice(vc.Conference.Device.CAMERA, devicePath);
        public unsafe void setMicrophoneDevice(string endpointId) => setDevice(vc.Conference.Device.MICROPHONE, endpointId);
        public unsafe void setSpeakerDevice(string endpointId) => setDevice(vc.Conference.Device.SPEAKER, endpointId);

        private unsafe void setDevice(vc.Conference.Device device, string id)
        {
            // A null device id is passed as an empty string, never as a null pointer.
            fixed (char* p = id ?? "")
            {
                vc.VCException ex;
                check(vc.Conference.setDevice(m_vcConference, device, p, &ex), &ex);
            }
        }

        public unsafe void setAutomaticGainControl(bool enable) => vc.Conference.setOption(m_vcConference, vc.Conference.Option.AUTOMATIC_GAIN_CONTROL, enable);
        public unsafe void setEchoCancellation(bool enable) => vc.Conference.setOption(m_vcConference, vc.Conference.Option.ECHO_CANCELLATION, enable);
        public unsafe void setNoiseSupression(bool enable) => vc.Conference.setOption(m_vcConference, vc.Conference.Option.NOISE_SUPPRESSION, enable);
        public unsafe void setConferencePortTcp443(bool isUse) => vc.Conference.setOption(m_vcConference, vc.Conference.Option.PORT_TCP_443, isUse);
        public unsafe void setParticipantNameVisible(bool bShow) => vc.Conference.setOption(m_vcConference, vc.Conference.Option.PARTICIPANT_NAME_VISIBLE, bShow);
        public unsafe bool isParticipantNameVisible() => vc.Conference.getOption(m_vcConference, vc.Conference.Option.PARTICIPANT_NAME_VISIBLE);

        public unsafe void setImpulseNoiseReduction(bool enable, double th_delta_lp_err, double th_delta_power, double reduction_gain)
        {
            vc.Conference.setImpulseNoiseReduction(m_vcConference, enable, th_delta_lp_err, th_delta_power, reduction_gain);
        }

        public unsafe void setScreenOperationMode(ConferenceScreenOperationMode mode)
        {
            vc.Conference.setScreenOperationMode(m_vcConference, mode.isShareScreenPopupDisabled, mode.isEnableThetaDefaultMode, mode.isEnableThetaAutoScroll, mode.isEnable180VRMode);
        }

        /// <summary>
        /// Preference and ViewMode are passed as their underlying integers, so their values must
        /// match the native ones.
        /// </summary>
        public unsafe void setVideoPreference(Preference preference) => vc.Conference.setVideoPreference(m_vcConference, (int)preference);
        public unsafe void setViewMode(ViewMode viewMode) => vc.Conference.setViewMode(m_vcConference, (int)viewMode);

        public unsafe void setLabelFont(string fontFace)
        {
            fixed (char* f = fontFace ?? "") vc.Conference.setText(m_vcConference, vc.Conference.Text.LABEL_FONT, f);
        }

        public unsafe void setNoParticipantDisplayedWarningMesseage(string msgLabel, string fontFace)
        {
            // The message and its font are two independent settings, and the message is applied
            // first.
            fixed (char* m = msgLabel ?? "") vc.Conference.setText(m_vcConference, vc.Conference.Text.NO_PARTICIPANT_MESSAGE, m);
            fixed (char* f = fontFace ?? "") vc.Conference.setText(m_vcConference, vc.Conference.Text.NO_PARTICIPANT_FONT, f);
        }

        public unsafe void setConfigVideoConferenceLog(string logPath, int logSize, int logNum, string logPrefix, VideoConferenceLogLevel logLevel)
        {
            // A null path or prefix becomes an empty string; logSize, logNum and the level integer
            // pass through unchecked.
            fixed (char* path = logPath ?? "") fixed (char* prefix = logPrefix ?? "")
            {
                vc.Conference.setConfigLog(m_vcConference, path, logSize, logNum, prefix, (int)logLevel);
            }
        }
    }
}
