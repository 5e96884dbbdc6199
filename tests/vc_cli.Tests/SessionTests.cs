using System.Collections.Generic;
using System.IO;
using vc;
using Xunit;

namespace vc_cli.Tests
{
    public class SessionTests
    {
        /// <summary>
        /// Minimal outgoing message: a fixed "chat" protocol and a JSON body the caller builds.
        /// </summary>
        private class Text : Message
        {
            private readonly JSONObject body;
            public Text(JSONObject body) { this.body = body; }
            public string getProtocol() => "chat";
            public JSONObject getBody() => body;
        }

        /// <summary>
        /// A logged-in session and a remote party that are contacts of each other.
        /// </summary>
        private static Session Pair(Events events, out string cid, out RemoteParty remote, out string remoteCid)
        {
            // Logging in first puts the two login lines at Lines[0..1]; the contact-list lines
            // follow from index 2.
            Session session = events.Login(out cid);
            remoteCid = Events.Cid();
            remote = new RemoteParty(remoteCid, "Guest");
            session.addContactChangedListener(events);
            // The remote asks first and the session then accepts, which yields RECEIVED_REQUEST
            // then ADDED for the remote cid.
            remote.addContact(cid, "Staff");
            session.acceptContactRequest(remoteCid);
            return session;
        }

        [Fact]
        public void LoginTellsAuthSuccessThenLoginAndGivesTheCid()
        {
            Events events = new Events();
            using (Session session = events.Login(out string cid))
            {
                Assert.Equal(new[] { "authSuccess", "login" }, events.Lines);
                Assert.Equal(cid, session.getCid());
                Assert.Equal(Session.State.LOGGED_IN, session.getState());
            }
        }

        [Fact]
        public void RefusedLoginTellsOnErrorAndLeavesTheSessionLoggedOut()
        {
            Events events = new Events();
            using (Session session = new Session())
            {
                session.addSessionListener(events);
                session.login(new AuthToken(""));
                Assert.Equal(new[] { "error INTERNAL_ERROR" }, events.Lines);
                Assert.IsType<SessionException>(events.Args[0]);
                // Without a login there is no cid, so getCid throws rather than returning a value.
                Assert.Throws<SessionException>(() => session.getCid());
            }
        }

        [Fact]
        public void ContactPresenceChangeReachesTheListenerWithItsStatus()
        {
            Events events = new Events();
            using (Session session = Pair(events, out string cid, out RemoteParty remote, out string remoteCid))
            {
                Assert.Equal(new[] { "list " + remoteCid + " RECEIVED_REQUEST", "list " + remoteCid + " ADDED" }, events.Lines.GetRange(2, 2));
                Assert.Single(session.getContactList());
                remote.changePresence(Session.PresenceStateType.AVAILABLE, new Dictionary<string, string> { { "mip_chat", "skill1" } });
                Contact contact = (Contact)events.Args[events.Args.Count - 1];
                Assert.Equal("presence " + remoteCid, events.Lines[events.Lines.Count - 1]);
                // The remote side sets AVAILABLE; the contact seen here reports it as
                // PRESENCE_AVAILABLE.
                Assert.Equal(Session.PresenceStateType.PRESENCE_AVAILABLE, contact.getPresenceType());
                Assert.Equal("skill1", contact.getExtendedStatus()["mip_chat"]);
                Assert.Equal("Guest", contact.getName());
            }
        }

        [Fact]
        public void DirectMessageReachesTheHandlerOfItsProtocolOnly()
        {
            Events chat = new Events(), other = new Events { Protocol = "other" };
            using (Session session = chat.Login(out string cid))
            {
                session.addMessageHandler(chat);
                session.addMessageHandler(other);
                string remoteCid = Events.Cid();
                RemoteParty remote = new RemoteParty(remoteCid, "Guest");
                // The skill value holds an escaped quote, which must arrive in the body as a plain
                // " character.
                remote.sendMessage(cid, "chat", "{\"type\":\"request\",\"skill\":\"a\\\"b\"}");
                JSONObject body = (JSONObject)chat.Args[chat.Args.Count - 1];
                Assert.Equal("message " + remoteCid + " chat", chat.Lines[chat.Lines.Count - 1]);
                Assert.Equal("a\"b", body.getString("skill"));
                // The sender arrives only as the from argument; nothing is added to the body.
                Assert.False(body.hasString("from"));
                Assert.Empty(other.Lines);
                session.removeMessageHandlersByProtocol("chat");
                remote.sendMessage(cid, "chat", "{}");
                // The 2 login lines plus the 1 message; after the chat handlers are removed, the
                // second message reaches nobody.
                Assert.Equal(3, chat.Lines.Count);
            }
        }

        [Fact]
        public void SendMessageAndChangePresenceReachTheOtherParty()
        {
            Events events = new Events();
            using (Session session = Pair(events, out string cid, out RemoteParty remote, out string remoteCid))
            {
                session.sendMessage(remoteCid, new Text(new JSONObject().put("from", cid).put("n", 2)));
                // The remote records each message as sender, protocol and body text, with keys in
                // the order they were put.
                Assert.Equal(new[] { cid, "chat", "{\"from\":\"" + cid + "\",\"n\":2}" }, remote.getReceivedMessages()[0]);
                session.changePresence(Session.PresenceStateType.BUSY, new Dictionary<string, string> { { "conf_id", "c1" } });
                // BUSY on this side is seen by the remote as PresenceStateTypeInMeeting.
                Assert.Equal(Session.PresenceStateType.PresenceStateTypeInMeeting, remote.getPresence(cid));
                Assert.Equal("c1", remote.getExtendedStatus(cid)["conf_id"]);
                // An unknown cid is refused with a SessionException.
                Assert.Throws<SessionException>(() => session.sendMessage("nobody", new Text(new JSONObject())));
            }
        }

        [Fact]
        public void LogoutTellsOnLogoutAndLeavesThePresenceOffline()
        {
            Events events = new Events();
            using (Session session = Pair(events, out string cid, out RemoteParty remote, out string remoteCid))
            {
                session.changePresence(Session.PresenceStateType.ACTIVE, null);
                session.logout();
                Assert.Equal("logout", events.Lines[events.Lines.Count - 1]);
                // After logout the remote sees OFFLINE, whatever presence was set before.
                Assert.Equal(Session.PresenceStateType.OFFLINE, remote.getPresence(cid));
                Assert.Equal(Session.State.LOGGED_OUT, session.getState());
            }
        }

        [Fact]
        public void LogUploadReportsProgressThenFinishedOrTheError()
        {
            string dir = Path.Combine(Path.GetTempPath(), Events.Cid());
            Directory.CreateDirectory(dir);
            // The files are 3 and 5 bytes, so the total is 8 and progress comes after each file:
            // 3/8, then 8/8.
            File.WriteAllText(Path.Combine(dir, "a.log"), "abc");
            File.WriteAllText(Path.Combine(dir, "b.log"), "defgh");
            Events events = new Events();
            using (LogUploadClient client = new LogUploadClient(new AuthToken("staff"), null))
            {
                client.upload(new[] { Path.Combine(dir, "a.log"), Path.Combine(dir, "b.log") }, events);
                // The same client takes a second upload after finishing; a missing file gives
                // UPLOAD_FAILED with no progress line.
                client.upload(new[] { Path.Combine(dir, "missing.log") }, events);
            }
            Assert.Equal(new[] { "progress 3/8", "progress 8/8", "finished", "uploadError UPLOAD_FAILED" }, events.Lines);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void ListenerThatThrowsIsToldOnErrorAndTheNextListenerStillRuns()
        {
            // Throw = "login" matches only the login line, so the error report to the failing
            // listener does not throw again.
            Events failing = new Events { Throw = "login" }, next = new Events();
            using (Session session = new Session())
            {
                session.addSessionListener(failing);
                session.addSessionListener(next);
                session.login(new AuthToken(Events.Cid()));
                Assert.Equal(new[] { "authSuccess", "login", "error INTERNAL_ERROR" }, failing.Lines);
                // The second listener still gets login but not the error, which goes only to the
                // listener that threw.
                Assert.Equal(new[] { "authSuccess", "login" }, next.Lines);
            }
        }

        [Fact]
        public unsafe void ReleasingEachNativeLinkTwiceIsHarmless()
        {
            Events events = new Events();
            Session session = events.Login(out string cid);
            session.addMessageHandler(events);
            session.addContactChangedListener(events);
            MessageHandlerLink messageLink = new MessageHandlerLink();
            // Each link is filled with a fresh native glue object, so the first Dispose has
            // something to release.
            messageLink.m_VCMessageHandler = vc_cli.Module1.vcc_createMessageHandler(events);
            messageLink.Dispose();
            messageLink.Dispose();
            ConferenceListenerLink conferenceLink = new ConferenceListenerLink();
            conferenceLink.m_VCConferenceListener = vc_cli.Module1.vcc_createConferenceListener(events);
            conferenceLink.Dispose();
            conferenceLink.Dispose();
            LogUploadClient client = new LogUploadClient(new AuthToken(cid), null);
            client.Dispose();
            client.Dispose();
            session.Dispose();
            session.Dispose();
        }
    }
}
