using System;
using System.Collections.Generic;
using vc_cli;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace vc_cli.Tests
{
    /// <summary>
    /// Writes down every callback it gets as one line; Throw names the callback that throws.
    /// </summary>
    public class Events : SessionListener, ContactChangedListener, MessageHandler, ConferenceListener, RecordListener, LogUploadClient.Callback, Conference.GetAttendeeListCallback
    {
        /// <summary>
        /// Lines and Args grow together, so Args[i] is the payload of Lines[i], or null for a
        /// callback that passes none.
        /// </summary>
        public readonly List<string> Lines = new List<string>();
        public readonly List<object> Args = new List<object>();
        /// <summary>
        /// Returned by getProtocol; the session hands this object only messages of this protocol,
        /// as DirectMessageReachesTheHandlerOfItsProtocolOnly shows.
        /// </summary>
        public string Protocol = "chat";
        /// <summary>
        /// Matched as a prefix of the line, so "list" makes every contact-list callback throw; null
        /// makes none throw.
        /// </summary>
        public string Throw;

        private void add(string line, object arg = null)
        {
            Lines.Add(line);
            Args.Add(arg);
            // The line and payload are recorded before the throw, so a callback that throws still
            // shows up in Lines.
            if (Throw != null && line.StartsWith(Throw)) throw new InvalidOperationException("thrown by " + line);
        }

        /// <summary>
        /// A fresh cid per call, "u" plus the first 8 hex digits of a new Guid, e.g. "u3f9a0c12",
        /// so no two tests share a user.
        /// </summary>
        public static string Cid() => "u" + Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// A logged-in session of a fresh cid, with this object as its session listener.
        /// </summary>
        public Session Login(out string cid)
        {
            cid = Cid();
            Session session = new Session();
            // The listener is added before login, so authSuccess and login land as Lines[0] and
            // Lines[1].
            session.addSessionListener(this);
            session.login(new AuthToken(cid));
            return session;
        }

        public void onAuthSuccess() => add("authSuccess");
        public void onLogin() => add("login");
        public void onLogout(string message) => add("logout");
        public void onError(SessionException error) => add("error " + error.getError(), error);
        public void onContactPresenceChange(Contact contact) => add("presence " + contact.getCid(), contact);
        public void onContactListChange(Contact contact, ContactChangedListener.Reason reason) => add("list " + contact.getCid() + " " + reason, contact);
        public string getProtocol() => Protocol;
        public void onMessage(string from, Message message) => add("message " + from + " " + message.getProtocol(), message.getBody());
        public void onInviteTrying() => add("inviteTrying");
        public void onInviting() => add("inviting");
        public void onInviteCancelled() => add("inviteCancelled");
        public void onRinging(Contact contact, bool isPrivate) => add("ringing " + contact.getCid(), contact);
        public void onRoomCreated() => add("roomCreated");
        public void onAccepted(Contact contact) => add("accepted " + contact.getCid(), contact);
        public void onRejected(Contact contact) => add("rejected " + contact.getCid(), contact);
        public void onJoinAccepted(string confId) => add("joinAccepted " + confId);
        public void onConferenceActive(bool isPrivate, string confId) => add("active", confId);
        public void onLeaving() => add("leaving");
        public void onConferenceEnded() => add("ended");
        public void onConferenceError(ConferenceException error) => add("conferenceError " + error.getError(), error);
        public void onShare(bool isAdding) => add("share " + isAdding);
        public void onKeyNotice(uint code, uint count) => add("keyNotice");
        public void onParticipantClicked(string cid, MediaType media_type, ButtonId buttonId, uint count) => add("clicked");
        public void onRecordingStarted() => add("recordingStarted");
        public void onRecordingCompleted(string fileName) => add("recordingCompleted", fileName);
        public void onRecordingError(RecorderException error) => add("recordingError", error);
        public void onRecordingVideoFrameChanged(EncodingAttribute.Size frameSize, VideoSourceType videoSourceType, bool frameMismatch) => add("frameChanged");
        public void onGetAttendeeListSuccess(List<Contact> attendeeList) => add("attendees " + attendeeList.Count, attendeeList);
        public void onGetAttendeeListFail(VCException exception) => add("attendeesFail", exception);
        public void onCanceled() => add("canceled");
        public void onError(LogUploadClient.LogUploadClientException exception) => add("uploadError " + exception.getError(), exception);
        public void onFinished() => add("finished");
        public void onProgress(int progress, int total) => add("progress " + progress + "/" + total);
    }
}
