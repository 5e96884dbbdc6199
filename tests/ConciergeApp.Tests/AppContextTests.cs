using System;
using System.Collections.Generic;
using System.Linq;
using ConciergeApp;
using ConciergeApp.States;
using ConciergeApp.Utility;
using vc_cli;
using Xunit;

namespace ConciergeApp.Tests
{
    /// <summary>
    /// The app context's listeners, the stored password, the proxy setting and the contact lists,
    /// run against the session stand-in.
    /// </summary>
    public class AppContextTests
    {
        private static string newCid(string name)
        {
            return name + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        /// <summary>A logged-in session whose callbacks go through SDKEventListener into events.</summary>
        private static Session login(string cid, List<Event> events)
        {
            var session = new Session();
            // One listener serves as both session listener and message handler, and it is added
            // before login so the login callbacks are caught.
            var listener = new SDKEventListener(events.Add);
            session.addSessionListener(listener);
            session.addMessageHandler(listener);
            session.login(new AuthToken(cid));
            return session;
        }

        [Fact]
        public void SessionCallbacksBecomeLoginAndErrorEvents()
        {
            var events = new List<Event>();
            using (login(newCid("staff"), events))
            {
                Assert.Equal(Event.EventType.SDKSessionLoginSuccess, Assert.Single(events).Type);
            }

            events.Clear();
            using (login("", events))
            {
                Event e = Assert.Single(events);
                Assert.Equal(Event.EventType.SDKSessionError, e.Type);
                Assert.Equal(SessionException.SessionError.INTERNAL_ERROR,
                    Assert.IsType<SessionException>(e.AdditionalInfo).getError());
            }
        }

        [Fact]
        public void GuestMessagesBecomeReceivedEventsWithTheirFields()
        {
            string me = newCid("staff"), guestCid = newCid("guest");
            var guest = new vc.RemoteParty(guestCid, "Guest");
            var events = new List<Event>();
            using (login(me, events))
            {
                // Drop the login event so that the indexes below count only message events.
                events.Clear();
                guest.sendMessage(me, DirectMessage.PROTOCOL,
                    DirectMessage.createResponse(guestCid, "skill", new SkillInfo("A1"), "call", "").getBody().ToString());
                guest.sendMessage(me, DirectMessage.PROTOCOL, DirectMessage.createResponse(guestCid, "skill", null, "cancel", "").getBody().ToString());
                guest.sendMessage(me, DirectMessage.PROTOCOL,
                    DirectMessage.createOther(guestCid, "device_info").put("display_num", "2").put("main_camera", "Cam").put("sub_camera", "").getBody().ToString());
                guest.sendMessage(me, DirectMessage.PROTOCOL, "{\"type\":\"start_holding\"}");
                // This one is sent on another protocol and gives no event, so six sends give five
                // events.
                guest.sendMessage(me, "other", DirectMessage.createOther(guestCid, "end_holding").getBody().ToString());
                guest.sendMessage(me, DirectMessage.PROTOCOL, DirectMessage.createJoinResponse(guestCid, new SkillInfo("A1"), "g2").getBody().ToString());

                Assert.Equal(5, events.Count);
                var call = Assert.IsType<SDKReceivedCallEvent>(events[0]);
                Assert.Equal(guestCid, call.from);
                Assert.Equal("skill", call.requestType);
                Assert.Equal("A1", call.skill);
                Assert.Equal(guestCid, Assert.IsType<SDKReceivedCancelCallEvent>(events[1]).from);
                var device = Assert.IsType<SDKReceivedDeviceInfoEvent>(events[2]);
                // The string "2" is read as the number 2.
                Assert.Equal(2, device.DisplayNum);
                Assert.Equal("Cam", device.GuestMainCameraName);
                // A body without "from" takes the session's sender.
                Assert.Equal(Event.EventType.SDKReceivedStartHolding, events[3].Type);
                Assert.Equal(guestCid, events[3].AdditionalInfo);
                // A join response hands on its body: the skill and guest to join with.
                Assert.Equal(Event.EventType.SDKReceivedJoinResponse, events[4].Type);
                var join = (JSONObject)events[4].AdditionalInfo;
                Assert.Equal((guestCid, "A1", "g2"), (join.getString("from"), join.getString("skill"), join.getString("guest")));
            }
        }

        [Fact]
        public void IllegalMessagesAreDropped()
        {
            var events = new List<Event>();
            var listener = new SDKEventListener(events.Add);
            // Each of these is malformed: a display_num that is not a number, an unknown type, and
            // a response with "maybe" in its last field.
            listener.onMessage("g", DirectMessage.createOther("g", "device_info").put("display_num", "x"));
            listener.onMessage("g", DirectMessage.createOther("g", "unknown"));
            listener.onMessage("g", DirectMessage.createResponse("g", "skill", null, "response", "maybe"));
            Assert.Empty(events);
        }

        [Fact]
        public void StoredPasswordRoundTrips()
        {
            string stored = CryptoService.encrypt("pa$$wörd");
            Assert.NotEqual("pa$$wörd", stored);
            // The same text encrypts differently each time, so stored values can only be compared
            // after decrypting.
            Assert.NotEqual(stored, CryptoService.encrypt("pa$$wörd"));
            Assert.Equal("pa$$wörd", CryptoService.decrypt(stored));
            // An empty password survives the round trip as empty.
            Assert.Equal("", CryptoService.decrypt(CryptoService.encrypt("")));
        }

        [Fact]
        public void ProxySettingGivesTheHttpProxySettingOfItsType()
        {
            // The destination is on this machine; this matters only for the system-setting case at
            // the end.
            var destination = new Uri("http://127.0.0.1:18080/csp/oauth/authorize");
            var proxy = new ProxySetting();
            proxy.Type = ProxyType.None;
            Assert.False(proxy.GetHttpProxySetting(destination).isEnabled());

            proxy.Type = ProxyType.Manual;
            proxy.Host = "proxy.example";
            proxy.PortString = "3128";
            // An empty user name turns proxy authentication off.
            proxy.UserName = "";
            HttpProxySetting manual = proxy.GetHttpProxySetting(destination);
            Assert.True(manual.isEnabled());
            Assert.Equal("proxy.example", manual.getHost());
            Assert.Equal(3128, manual.getPort());
            Assert.False(manual.isAuthenticationEnabled());

            proxy.UserName = "user";
            proxy.Password = "secret";
            HttpProxySetting withAuth = proxy.GetHttpProxySetting(destination);
            Assert.True(withAuth.isAuthenticationEnabled());
            Assert.Equal("secret", withAuth.getPassword());

            // The system setting bypasses this machine, so the connection goes direct.
            proxy.Type = ProxyType.UseIeSetting;
            Assert.False(proxy.GetHttpProxySetting(destination).isEnabled());
        }

        [Fact]
        public void ProxySettingWithTheSystemChoiceIsValid()
        {
            // The constructor reads the shared default settings, so the saved value is put back in
            // finally for the other tests.
            var settings = ConciergeApp.Properties.Settings.Default;
            ProxyType saved = settings.ProxyType;
            settings.ProxyType = ProxyType.UseIeSetting;
            try
            {
                Assert.True(new ProxySetting().IsValid);
            }
            finally
            {
                settings.ProxyType = saved;
            }

            var proxy = new ProxySetting();
            proxy.Type = ProxyType.Manual;
            // The space and "!" make this host invalid for a manual proxy. Under the system choice
            // the host is not checked.
            proxy.Host = "bad host!";
            proxy.PortString = "3128";
            Assert.False(proxy.IsValid);
            proxy.Type = ProxyType.UseIeSetting;
            Assert.True(proxy.IsValid);
        }

        [Fact]
        public void ContactManagerListsCloudContactsAndPresenceBySkill()
        {
            string me = newCid("staff");
            var parties = new Dictionary<string, vc.RemoteParty>();
            var cloud = new List<RES.Models.Contact>();
            // name -> (presence, skills, in the cloud list)
            var setup = new[]
            {
                Tuple.Create("g1", Session.PresenceStateType.AVAILABLE, "A", true),
                Tuple.Create("c1", Session.PresenceStateType.OFFLINE, "B", true),
                Tuple.Create("c2", Session.PresenceStateType.BUSY, "B,C", true),
                Tuple.Create("x1", Session.PresenceStateType.AVAILABLE, "C", false),
            };
            var cids = new Dictionary<string, string>();
            var events = new List<Event>();
            using (Session session = login(me, events))
            {
                foreach (var s in setup)
                {
                    string cid = cids[s.Item1] = newCid(s.Item1);
                    var party = new vc.RemoteParty(cid, s.Item1);
                    // "mip_ability" lists skill codes separated by commas, so "B,C" puts c2 under
                    // both B and C.
                    party.changePresence(s.Item2, new Dictionary<string, string> { { "mip_ability", s.Item3 } });
                    party.addContact(me, "me");
                    session.addContact(cid, s.Item1, null);
                    if (s.Item4) cloud.Add(new RES.Models.Contact { udc_id = cid, name = "Name " + s.Item1, role = s.Item1.StartsWith("g") ? "guest" : "concierge" });
                }

                // D is offered here but held by no contact.
                var manager = new ContactManager(new SessionWrapper(session), me, cloud, new List<string> { "A", "B", "C", "D" });

                // x1 is a session contact, but it is missing from the cloud list, so it is left
                // out.
                Assert.Equal(new[] { cids["g1"], cids["c1"], cids["c2"] }.OrderBy(c => c), manager.ContactList.Select(c => c.getCid()).OrderBy(c => c));
                IContact g1 = manager.ContactList.Single(c => c.getCid() == cids["g1"]);
                Assert.Equal("Name g1", g1.DisplayName);
                Assert.Equal(AppType.Guest, g1.getAppType());
                Assert.Equal(AppType.Concierge, manager.ContactList.Single(c => c.getCid() == cids["c2"]).getAppType());
                Assert.Equal(new[] { "A", "B", "C", "D" }, manager.SelfContact.Skills.Select(s => s.Code));

                // g1 is a guest and the only holder of A, so guests count toward a skill's
                // presence.
                Assert.Equal(Session.PresenceStateType.PRESENCE_AVAILABLE, manager.PresenceBySkill["A"]);
                // Two holders: the best of their presences, not of everyone's.
                Assert.Equal(Session.PresenceStateType.PRESENCE_CONFERENCING, manager.PresenceBySkill["B"]);
                // x1 is not in the cloud list, so only c2 holds C.
                Assert.Equal(Session.PresenceStateType.PRESENCE_CONFERENCING, manager.PresenceBySkill["C"]);
                // A skill with no holder reads as offline.
                Assert.Equal(Session.PresenceStateType.PRESENCE_OFFLINE, manager.PresenceBySkill["D"]);
                Assert.True(manager.IsSameGroup(cids["c1"]));
                Assert.False(manager.IsSameGroup(cids["x1"]));

                // A refresh still queued when the view turns to History leaves the view as it is.
                manager.updateViewContactListType(ContactManager.ViewContactListType.History);
                // The private refresh is called through reflection, so renaming it breaks this
                // test at run time.
                typeof(ContactManager).GetMethod("refreshViewContactList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(manager, new object[] { new System.Collections.ObjectModel.ObservableCollection<IContact>(manager.ContactList) });
                Assert.Empty(manager.ViewContactList);
            }
        }
    
        [Fact]
        public void ReportIsSentWhenTheLoginsHaveCountedDownAndOncePerRun()
        {
            var settings = Properties.Settings.Default;
            // These edit the shared default settings and are not restored afterwards.
            settings.SendReportAutoInterval = 2;
            settings.SendReportAutoCount = 2;
            int finished = 0;
            var report = new ReportSender(settings);
            report.setOnFinished(() => finished++);
            Func<LogUploadClient> client = () => new LogUploadClient(new AuthToken("staff"), null);

            report.countDown();
            // One countdown out of two is not enough, so an unforced send is refused, while a
            // forced one goes ahead.
            Assert.False(report.send(false, client));
            Assert.True(report.send(true, client));
            Assert.Equal(1, finished);
            Assert.Equal(2, settings.SendReportAutoCount);
            Assert.False(report.IsSending);

            report.countDown();
            report.countDown();
            // The count has run down, but a report was already sent in this run, so it is refused
            // until enable().
            Assert.False(report.send(false, client));
            report.enable();
            // A failed upload still ends the report, and the next login tries again.
            Assert.True(report.send(false, () => new LogUploadClient(new AuthToken(""), null)));
            Assert.Equal(2, finished);
            Assert.Equal(0, settings.SendReportAutoCount);
            report.Dispose();
        }
    }
}
