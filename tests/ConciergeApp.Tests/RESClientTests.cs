using System;
using System.Net;
using System.Threading;
using RES;
using RES.Models;
using RESService;
using vc_cli.AuthClient;
using Xunit;

namespace ConciergeApp.Tests
{
    /// <summary>
    /// RESClient as LoggingInState uses it, against the concierge service stand-in.
    /// </summary>
    public class RESClientTests : IDisposable
    {
        private readonly Service service;

        public RESClientTests()
        {
            var data = new ServiceData();
            // Skills are checked in this order.
            data.accounts.Add(new Account { mail_address = "c1@example.com", password = "pw1", name = "Concierge One", udc_id = "c1", skills = { "A1", "B2" } });
            data.contacts.Add(new RESService.Contact { udc_id = "g1", name = "Guest", role = "guest" });
            // Before force_date an older version gets Need, and from it on Force. The same version
            // gets None even after that date.
            data.update_info = new RESService.UpdateInfo { version = "2.0.0.0", download_uri = "http://127.0.0.1/setup.exe", force_date = "2030-01-01 00:00:00" };
            service = new Service(data).Start();
        }

        public void Dispose()
        {
            service.Dispose();
        }

        private RESClient client()
        {
            return new RESClient(
                new ClientInfo("aut-id", "aut-secret", "http://127.0.0.1/aut-callback", service.BaseUri + "aut", service.BaseUri + "console", "concierge", false),
                new ClientInfo("csp-id", "csp-secret", "http://127.0.0.1/csp-callback", service.BaseUri + "csp", null, "login conference", true),
                null);
        }

        private static Exception login(RESClient c, string email, string password)
        {
            Exception error = null;
            var done = new ManualResetEvent(false);
            c.LoginAsConcierge(email, password, (result, e) => { error = e; done.Set(); });
            // The 30 s bound makes a callback that never comes fail the test instead of blocking
            // it.
            Assert.True(done.WaitOne(30000));
            return error;
        }

        [Fact]
        public void KnownAccountBringsBackWhatTheLoginNeeds()
        {
            var c = client();
            Assert.Null(login(c, "c1@example.com", "pw1"));

            Assert.Equal("Concierge One", c.LoginInfo.name);
            var contact = Assert.Single(c.Contacts.contacts);
            Assert.Equal(("g1", "Guest", "guest"), (contact.udc_id, contact.name, contact.role));
            Assert.Equal(new[] { "A1", "B2" }, c.ConciergeSkills.SkillList());
            Assert.Equal(UpdateType.None, c.UpdateInfo.GetUpdateType(new Version(2, 0, 0, 0), new DateTime(2031, 1, 1)));
            Assert.Equal(UpdateType.Need, c.UpdateInfo.GetUpdateType(new Version(1, 9), new DateTime(2029, 12, 31)));
            Assert.Equal(UpdateType.Force, c.UpdateInfo.GetUpdateType(new Version(1, 9), new DateTime(2030, 1, 1)));
            Assert.Equal("http://127.0.0.1/setup.exe", c.UpdateInfo.download_uri);
            // The VC access token comes back as the account's udc_id.
            Assert.Equal("c1", c.VCToken.access_token);
        }

        [Fact]
        public void WrongPasswordGivesInvalidParam()
        {
            var error = Assert.IsAssignableFrom<AuthClientException>(login(client(), "c1@example.com", "wrong"));
            Assert.Equal(AuthError.INVALID_PARAM, error.getError());
        }

        [Fact]
        public void NoServiceGivesConnectFailure()
        {
            var c = client();
            // With the service gone, the connection is refused and the callback gets the
            // WebException itself.
            service.Dispose();
            var error = Assert.IsType<WebException>(login(c, "c1@example.com", "pw1"));
            Assert.Equal(WebExceptionStatus.ConnectFailure, error.Status);
        }
    }
}
