/*
 * Adapts the vc_cli Conference to the IConference interface, so callers depend on the interface
 * rather than on the concrete library type. Instances come only from the static getInstance, which
 * wraps whatever Conference.getInstance returns for the session. Every instance method then hands
 * its arguments and return value unchanged to that one inner object. The wrapper adds no checks
 * and no ordering of its own, so any required sequence of calls, such as creating or joining
 * before starting, is left to the inner library. The only state it keeps itself is the guest
 * display count and camera names stored by setGuestDeviceInfo, which are never passed to the inner
 * conference.
 */
using System;
using vc_cli;

namespace ConciergeApp.Utility
{
    public class ConferenceWrapper : IConference, IDisposable
    {
        /// <summary>
        /// Set once by the constructor and never replaced, so every forwarded call reaches the same
        /// library object for the wrapper's lifetime.
        /// </summary>
        private Conference innerConference;

        /// <summary>
        /// Holds only what setGuestDeviceInfo last stored; nothing in this class reads it, and it
        /// stays 0 until that call.
        /// </summary>
        public int DisplayNum { get; private set; }
        /// <summary>
        /// Like DisplayNum, these camera names stay null until setGuestDeviceInfo runs and are not
        /// used by any forwarded call.
        /// </summary>
        public string GuestMainCameraName { get; private set; }
        public string GuestSubCameraName { get; private set; }

        /// <summary>
        /// Private, so callers must go through getInstance, which guarantees that the inner object
        /// came from Conference.getInstance for a session.
        /// </summary>
        private ConferenceWrapper(Conference conference)
        {
            innerConference = conference;
        }

        public void accept()
        {

            innerConference.accept();
        }

        public void addListener(ConferenceListener listener)
        {

            innerConference.addListener(listener);
        }

        /// <summary>
        /// The window handle and callback are handed on untouched; the wrapper keeps no record of
        /// active shares, so getShareStatus and removeShare also go straight to the inner
        /// conference.
        /// </summary>
        public void addShare(IntPtr windowHandle, vc_cli.Conference.ShareStatusCallback callback)
        {

            innerConference.addShare(windowHandle, callback);
        }

        public void cancelInvite()
        {
            innerConference.cancelInvite();
        }

        public void createRoom()
        {
            innerConference.createRoom();
        }

        /// <summary>
        /// This overload passes privateCode on as the extra argument, while the parameterless
        /// createRoom forwards without one; the invite and join overloads follow the same pattern.
        /// </summary>
        public void createRoom(string privateCode)
        {
            innerConference.createRoom(privateCode);
        }

        /// <summary>
        /// Disposes only the inner conference; the guest device properties held here stay readable
        /// afterwards.
        /// </summary>
        public void Dispose()
        {
            innerConference.Dispose();
        }

        public void getAttendeeList(vc_cli.Conference.GetAttendeeListCallback getAttendeeListCallback)
        {
            innerConference.getAttendeeList(getAttendeeListCallback);
        }

        public Bandwidth getBandwidth()
        {
            return innerConference.getBandwidth();
        }

        /// <summary>
        /// Each call builds a new wrapper around the result of Conference.getInstance, so two calls
        /// give two distinct wrappers even if the library returns the same inner object, and guest
        /// device info set on one is not visible through the other.
        /// </summary>
        public static IConference getInstance(Session session)
        {
            return new ConferenceWrapper(Conference.getInstance(session));
        }

        public int getMicrophoneVolume()
        {
            return innerConference.getMicrophoneVolume();
        }

        public Recorder getRecorder()
        {
            return innerConference.getRecorder();
        }

        public vc_cli.Conference.ShareStatusType getShareStatus()
        {
            return innerConference.getShareStatus();
        }

        public int getSpeakerVolume()
        {
            return innerConference.getSpeakerVolume();
        }

        public void invite(string cid)
        {
            innerConference.invite(cid);
        }

        public void invite(string cid, string privateCode)
        {
            innerConference.invite(cid, privateCode);
        }

        public bool isCameraMute()
        {
            return innerConference.isCameraMute();
        }

        public bool isMicrophoneMute()
        {
            return innerConference.isMicrophoneMute();
        }

        public bool isParticipantNameVisible()
        {
            return innerConference.isParticipantNameVisible();
        }

        public bool isSpeakerMute()
        {
            return innerConference.isSpeakerMute();
        }

        public void join(string confId)
        {
            innerConference.join(confId);
        }

        public void join(string confId, string privateCode)
        {
            innerConference.join(confId, privateCode);
        }

        public void leave()
        {
            innerConference.leave();
        }

        public void reject()
        {
            innerConference.reject();
        }

        public void removeListener(ConferenceListener listener)
        {
            innerConference.removeListener(listener);
        }

        public void removeShare(vc_cli.Conference.ShareStatusCallback callback)
        {
            innerConference.removeShare(callback);
        }

        public void setAutomaticGainControl(bool enable)
        {
            innerConference.setAutomaticGainControl(enable);
        }

        public void setCameraDevice(string devicePath)
        {
            innerConference.setCameraDevice(devicePath);
        }

        public void setCameraMute(bool on)
        {
            innerConference.setCameraMute(on);
        }

        public void setConferencePortTcp443(bool isUse)
        {
            innerConference.setConferencePortTcp443(isUse);
        }

        /// <summary>
        /// Path, size, count, prefix and level reach the inner conference unchanged; no validation
        /// happens here, so any limits come from the library.
        /// </summary>
        public void setConfigVideoConferenceLog(string logPath, int logSize, int logNum, string logPrefix, vc_cli.Conference.VideoConferenceLogLevel logLevel)
        {
            innerConference.setConfigVideoConferenceLog(logPath, logSize, logNum, logPrefix, logLevel);
        }

        public void setEchoCancellation(bool enable)
        {
            innerConference.setEchoCancellation(enable);
        }

        /// <summary>
        /// The two thresholds and the gain are passed through as given, with no range check in the
        /// wrapper.
        /// </summary>
        public void setImpulseNoiseReduction(bool enable, double th_delta_lp_err, double th_delta_power, double reduction_gain)
        {
            innerConference.setImpulseNoiseReduction(enable, th_delta_lp_err, th_delta_power, reduction_gain);
        }

        public void setLabelFont(string fontFace)
        {
            innerConference.setLabelFont(fontFace);
        }

        public void setMicrophoneDevice(string endpointId)
        {
            innerConference.setMicrophoneDevice(endpointId);
        }

        public void setMicrophoneMute(bool on)
        {
            
            innerConference.setMicrophoneMute(on);
        }

        public void setMicrophoneVolume(int volume)
        {
            innerConference.setMicrophoneVolume(volume);
        }

        public void setNoiseSupression(bool enable)
        {
            innerConference.setNoiseSupression(enable);
        }

        public void setNoParticipantDisplayedWarningMesseage(string msgLabel, string fontFace)
        {
            innerConference.setNoParticipantDisplayedWarningMesseage(msgLabel, fontFace);
        }

        public void setParticipantNameVisible(bool bShow)
        {
            innerConference.setParticipantNameVisible(bShow);
        }

        public void setScreenOperationMode(Conference.ConferenceScreenOperationMode mode)
        {
            innerConference.setScreenOperationMode(mode);
        }

        public void setSize(int width, int height)
        {
            innerConference.setSize(width, height);
        }

        public void setSpeakerDevice(string endpointId)
        {
            innerConference.setSpeakerDevice(endpointId);
        }

        public void setSpeakerMute(bool on)
        {
            innerConference.setSpeakerMute(on);
        }

        public void setSpeakerVolume(int volume)
        {
            innerConference.setSpeakerVolume(volume);
        }

        public void setVideoPreference(Conference.Preference preference)
        {
            innerConference.setVideoPreference(preference);
        }

        public void setViewMode(vc_cli.Conference.ViewMode viewMode)
        {
            innerConference.setViewMode(viewMode);
        }

        public void startConference(IntPtr windowHandle)
        {
            innerConference.startConference(windowHandle);
        }

        public void stopConference()
        {
            innerConference.stopConference();
        }

        /// <summary>
        /// Static like getInstance, so it acts at library level rather than on one wrapper;
        /// wrappers created earlier keep their inner reference.
        /// </summary>
        public static void unInitializeInstance()
        {
            Conference.unInitializeInstance();
        }

        /// <summary>
        /// Only records the three values for later reads through the properties; it makes no call
        /// to the inner conference and selects no camera, which is done separately through
        /// setCameraDevice.
        /// </summary>
        public void setGuestDeviceInfo(int displayNum, string mainCameraName, string subCameraName)
        {
            DisplayNum = displayNum;
            GuestMainCameraName = mainCameraName;
            GuestSubCameraName = subCameraName;
        }
    }
}
