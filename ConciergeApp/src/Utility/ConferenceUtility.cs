/*
 * Declares interfaces over the vc_cli conference library. IConference covers rooms, invitations,
 * joining, devices, audio processing, screen sharing, display settings and guest device info.
 * IConferenceRecorder records a conference, and IRecorder records a chosen source with encoding
 * attributes. Attendee lists and share status reach callers through vc_cli callback delegates
 * rather than return values.
 */
using System;
using vc_cli;

namespace ConciergeApp.Utility
{
    /// <summary>
    /// 会議を扱うインターフェース。
    /// </summary>
    public interface IConference : IDisposable
    {
        void accept();
        void addListener(ConferenceListener listener);
        /// <summary>
        /// Share status reaches the caller through the callback. removeShare also takes a
        /// ShareStatusCallback.
        /// </summary>
        void addShare(IntPtr windowHandle, Conference.ShareStatusCallback callback);
        void cancelInvite();
        void createRoom();
        /// <summary>
        /// The createRoom, invite and join overloads differ only by the extra private code
        /// argument.
        /// </summary>
        void createRoom(string privateCode);
        void getAttendeeList(Conference.GetAttendeeListCallback getAttendeeListCallback);
        /// <summary>
        /// Returns the vc_cli Bandwidth value directly. The volume getters return int, matching the
        /// int taken by their setters.
        /// </summary>
        Bandwidth getBandwidth();
        int getMicrophoneVolume();
        Recorder getRecorder();
        Conference.ShareStatusType getShareStatus();
        int getSpeakerVolume();
        void invite(string cid);
        void invite(string cid, string privateCode);
        bool isCameraMute();
        bool isMicrophoneMute();
        bool isParticipantNameVisible();
        bool isSpeakerMute();
        void join(string confId);
        void join(string confId, string privateCode);
        void leave();
        void reject();
        void removeListener(ConferenceListener listener);
        void removeShare(Conference.ShareStatusCallback callback);
        void setAutomaticGainControl(bool enable);
        void setCameraDevice(string devicePath);
        void setCameraMute(bool on);
        void setConferencePortTcp443(bool isUse);
        /// <summary>
        /// Takes a path, a size, a file count, a name prefix and a vc_cli log level.
        /// </summary>
        void setConfigVideoConferenceLog(string logPath, int logSize, int logNum, string logPrefix, Conference.VideoConferenceLogLevel logLevel);
        void setEchoCancellation(bool enable);
        /// <summary>
        /// The three doubles are passed with the enable flag and have no range stated here.
        /// </summary>
        void setImpulseNoiseReduction(bool enable, double th_delta_lp_err, double th_delta_power, double reduction_gain);
        void setLabelFont(string fontFace);
        void setMicrophoneDevice(string endpointId);
        void setMicrophoneMute(bool on);
        void setMicrophoneVolume(int volume);
        void setNoiseSupression(bool enable);
        void setNoParticipantDisplayedWarningMesseage(string msgLabel, string fontFace);
        void setParticipantNameVisible(bool bShow);
        void setScreenOperationMode(Conference.ConferenceScreenOperationMode mode);
        void setSize(int width, int height);
        void setSpeakerDevice(string endpointId);
        void setSpeakerMute(bool on);
        void setSpeakerVolume(int volume);
        void setVideoPreference(Conference.Preference preference);
        void setViewMode(Conference.ViewMode viewMode);
        /// <summary>
        /// Takes a native window handle, as addShare does.
        /// </summary>
        void startConference(IntPtr windowHandle);
        void stopConference();

        /// <summary>
        /// ディスプレイ数
        /// </summary>
        int DisplayNum { get; }

        /// <summary>
        /// ゲストのメインカメラ名
        /// </summary>
        string GuestMainCameraName { get; }

        /// <summary>
        /// ゲストのサブカメラ名
        /// </summary>
        string GuestSubCameraName { get; }

        /// <summary>
        /// ゲストの機器情報を設定する
        /// </summary>
        /// <param name="displayNum"></param>
        /// <param name="mainCameraName"></param>
        /// <param name="subCameraName"></param>
        void setGuestDeviceInfo(int displayNum, string mainCameraName, string subCameraName);
    }

    /// <summary>
    /// 会議の録画を扱うインターフェース。
    /// </summary>
    public interface IConferenceRecorder
    {
        void startRecordingConference();
        void stopRecordingConference();
        /// <summary>
        /// Unlike IRecorder, addListener and removeListener here take no listener argument.
        /// </summary>
        void addListener();
        void removeListener();
        /// <summary>
        /// Answers a yes or no question for the given drive path.
        /// </summary>
        bool isRecordingEnableNextTime(string drivePath);
    }

    /// <summary>
    /// 録画機能を扱うインターフェース。
    /// </summary>
    public interface IRecorder
    {
        /// <summary>
        /// Takes the source kind, the encoding attributes, a file name and an autoRecord flag.
        /// </summary>
        void start(RecorderSourceType sourceType, EncodingAttribute encodingAttr, string fileName, bool autoRecord);
        void stop();
        void addListener(RecordListener listener);
        void removeListener(RecordListener listener);
    }
}
