using System.IO;
using vc;
using Xunit;

namespace vc_cli.Tests
{
    public class ConferenceTests
    {
        private readonly Events events = new Events();
        private readonly Session session;
        private readonly Conference conference;
        private readonly string cid, remoteCid = Events.Cid();
        private readonly RemoteParty remote;

        public ConferenceTests()
        {
            session = events.Login(out cid);
            remote = new RemoteParty(remoteCid, "Guest");
            // Conference is a process-wide instance. Uninitialising first keeps an earlier test's
            // state and listeners out of this one.
            Conference.unInitializeInstance();
            conference = Conference.getInstance(session);
            conference.addListener(events);
            // This drops the events from login, so each test's lines start at index 0. Args is
            // indexed the same way as Lines.
            events.Lines.Clear();
            events.Args.Clear();
        }

        [Fact]
        public void InviteAcceptedByTheRemotePartyGoesActiveWithBothAttendees()
        {
            conference.invite(remoteCid);
            Assert.Equal(new[] { "inviteTrying", "inviting" }, events.Lines);
            Assert.Equal("ringing", remote.getCallState());
            remote.accept();
            Assert.Equal(new[] { "inviteTrying", "inviting", "accepted " + remoteCid, "active" }, events.Lines);
            Assert.Equal("Guest", ((Contact)events.Args[2]).getName());
            conference.getAttendeeList(events);
            Assert.Equal("attendees 2", events.Lines[4]);
            // A second invite while a call is active throws.
            Assert.Throws<ConferenceException>(() => conference.invite(remoteCid));
        }

        [Fact]
        public void RingFromTheRemotePartyTellsTheCallerThenAcceptGoesActive()
        {
            remote.ring(cid);
            Assert.Equal(new[] { "ringing " + remoteCid }, events.Lines);
            Assert.Equal("Guest", ((Contact)events.Args[0]).getName());
            conference.accept();
            Assert.Equal("active", events.Lines[1]);
            Assert.Equal("active", remote.getCallState());
            remote.leave();
            Assert.Equal("ended", events.Lines[2]);
        }

        [Fact]
        public void RejectAndCancelEndTheCallOnBothSides()
        {
            remote.ring(cid);
            conference.reject();
            Assert.Equal("rejected", remote.getCallState());
            conference.invite(remoteCid);
            remote.reject();
            Assert.Equal("rejected " + remoteCid, events.Lines[events.Lines.Count - 1]);
            conference.invite(remoteCid);
            conference.cancelInvite();
            Assert.Equal("inviteCancelled", events.Lines[events.Lines.Count - 1]);
            Assert.Equal("cancelled", remote.getCallState());
            // After the cancel, nothing is left ringing to accept.
            Assert.Throws<ConferenceException>(() => conference.accept());
        }

        [Fact]
        public void JoinByIdThenLeaveEndsTheConference()
        {
            conference.join("room1");
            conference.leave();
            Assert.Equal(new[] { "joinAccepted room1", "active", "leaving", "ended" }, events.Lines);
            // The active event carries the room id.
            Assert.Equal("room1", events.Args[1]);
            // Leaving a conference that has already ended throws.
            Assert.Throws<ConferenceException>(() => conference.leave());
        }

        [Fact]
        public void ListenerThatThrowsIsToldOnConferenceErrorWithInternalError()
        {
            // The listener throws on this event. The throw is reported as conferenceError
            // INTERNAL_ERROR, and its message names the callback.
            events.Throw = "inviting";
            conference.invite(remoteCid);
            Assert.Equal(new[] { "inviteTrying", "inviting", "conferenceError INTERNAL_ERROR" }, events.Lines);
            Assert.Contains("onInviting", ((ConferenceException)events.Args[2]).Message);
        }

        [Fact]
        public void MutesAndVolumesReadBackAndShapeTheBandwidth()
        {
            conference.setMicrophoneVolume(30);
            conference.setSpeakerVolume(70);
            conference.setCameraMute(true);
            conference.setSpeakerMute(true);
            Assert.Equal(30, conference.getMicrophoneVolume());
            Assert.Equal(70, conference.getSpeakerVolume());
            Assert.True(conference.isCameraMute() && conference.isSpeakerMute());
            Assert.False(conference.isMicrophoneMute());
            // No send bandwidth is available before a room exists. After createRoom, with the
            // camera muted, video stays 0 and audio is 64.
            Assert.Equal(0, conference.getBandwidth().getAvailSendBw());
            conference.createRoom();
            Bandwidth bandwidth = conference.getBandwidth();
            Assert.Equal(0u, bandwidth.getActualSendBwVideo());
            Assert.Equal(64u, bandwidth.getActualSendBwAudio());
            Assert.Equal(1536, bandwidth.getAvailSendBw());
        }

        [Fact]
        public void RecordingStartAndStopTellStartedAndCompletedWithTheFileName()
        {
            string file = Path.Combine(Path.GetTempPath(), Events.Cid() + ".mp4");
            Recorder recorder = conference.getRecorder();
            recorder.addListener(events);
            recorder.start(RecorderSourceType.CONFERENCE, new EncodingAttribute(RecorderFileType.MP4), file, false);
            // Starting with no room is reported through the listener, not thrown.
            Assert.Equal("recordingError", events.Lines[0]);
            Assert.Equal("An illegal state change was requested", ((RecorderException)events.Args[0]).Message);
            conference.createRoom();
            recorder.start(RecorderSourceType.CONFERENCE, new EncodingAttribute(RecorderFileType.MP4), file, false);
            recorder.stop();
            Assert.Equal(new[] { "recordingError", "roomCreated", "active", "recordingStarted", "recordingCompleted" }, events.Lines);
            // The completed event carries the recording's file name.
            Assert.Equal(file, events.Args[4]);
            Assert.True(File.Exists(file));
            File.Delete(file);
        }

        [Fact]
        public void UnInitializeInstanceThenGetInstanceGivesAFreshConference()
        {
            Recorder recorder = conference.getRecorder();
            conference.createRoom();
            Conference.unInitializeInstance();
            // A second uninitialise is harmless. The first one ends the old room, which is the
            // "ended" line.
            Conference.unInitializeInstance();
            recorder.Dispose();
            conference.Dispose();
            // After Dispose the conference hands out no recorder.
            Assert.Null(conference.getRecorder());
            Conference fresh = Conference.getInstance(session);
            Assert.NotSame(conference, fresh);
            fresh.addListener(events);
            fresh.join("room2");
            Assert.Equal(new[] { "roomCreated", "active", "ended", "joinAccepted room2", "active" }, events.Lines);
            fresh.removeListener(events);
            // Removing a listener that is already gone does not throw.
            fresh.removeListener(events);
        }
    }
}
