// Stand-in for the concierge web service: sign-in, OAuth authorize and token (for the sign-in
// service and the video-conference service), login and client information, contacts, skills and
// update information. An HttpListener on 127.0.0.1 serving the data it is started with.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace RESService
{
    public class Account
    {
        public string mail_address, password, name, udc_id, app_version;
        public List<string> skills = new List<string>();
    }

    public class Contact
    {
        public string udc_id, name, role;
    }

    public class UpdateInfo
    {
        public string version, download_uri, force_date;
    }

    /// <summary>What the service serves; also the layout of the console program's JSON file.</summary>
    public class ServiceData
    {
        public List<Account> accounts = new List<Account>();
        public List<Contact> contacts = new List<Contact>();
        public UpdateInfo update_info = new UpdateInfo();
    }

    /// <summary>
    /// Paths: aut/login/mailaddress, aut/oauth/authorize, aut/oauth/token, console/api/{login_info,
    /// client_info, contacts, skills, update_info}, csp/oauth/authorize, csp/oauth/callback,
    /// csp/oauth/token. The video-conference service signs its users in through aut as client "csp"
    /// and gives the account's udc_id as its token.
    /// </summary>
    public class Service : IDisposable
    {
        private class Grant { public Account account; public string client_id, redirect_uri; }

        private readonly ServiceData data;
        private readonly HttpListener listener = new HttpListener();
        private readonly JavaScriptSerializer json = new JavaScriptSerializer();
        private readonly Dictionary<string, Account> sessions = new Dictionary<string, Account>();
        private readonly Dictionary<string, Account> tokens = new Dictionary<string, Account>();
        private readonly Dictionary<string, Grant> codes = new Dictionary<string, Grant>();
        private readonly Dictionary<string, Grant> pending = new Dictionary<string, Grant>();
        private readonly Dictionary<string, string> pendingState = new Dictionary<string, string>();

        /// <summary>port 0 takes a free one.</summary>
        public Service(ServiceData data, int port = 0)
        {
            this.data = data;
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            BaseUri = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(BaseUri);
        }

        public string BaseUri { get; private set; }

        public Service Start()
        {
            listener.Start();
            new Thread(loop) { IsBackground = true }.Start();
            return this;
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void loop()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; }
                try { handle(ctx.Request, ctx.Response); }
                catch (Exception e) { write(ctx.Response, 500, new { error = e.Message }); }
                finally { ctx.Response.Close(); }
            }
        }

        private void handle(HttpListenerRequest req, HttpListenerResponse res)
        {
            string body = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd();
            var form = parseForm(body);
            var q = req.QueryString;
            string path = req.Url.AbsolutePath.Trim('/');
            Account who = null;
            string auth = req.Headers["Authorization"] ?? "";
            if (auth.StartsWith("Bearer ")) tokens.TryGetValue(auth.Substring(7), out who);
            if (path.StartsWith("console/") && who == null) { write(res, 401, new { error = "invalid_token" }); return; }

            switch (path)
            {
                case "aut/login/mailaddress":
                    // Wrong credentials answer the sign-in page again, with no session cookie.
                    var account = data.accounts.FirstOrDefault(a => a.mail_address == get(form, "mailaddress") && a.password == get(form, "password"));
                    if (account != null)
                    {
                        string sid = newId();
                        sessions[sid] = account;
                        res.AppendHeader("Set-Cookie", "session_id=" + sid + "; Path=/");
                    }
                    write(res, 200, new { });
                    break;
                case "aut/oauth/authorize":
                    Cookie cookie = req.Cookies["session_id"];
                    if (cookie == null || !sessions.TryGetValue(cookie.Value, out account)) { write(res, 401, new { error = "login_required" }); break; }
                    redirect(res, q["redirect_uri"], issue(account, q["client_id"], q["redirect_uri"]), q["state"]);
                    break;
                case "csp/oauth/authorize":
                    string inner = newId();
                    pending[inner] = new Grant { client_id = q["client_id"], redirect_uri = q["redirect_uri"] };
                    pendingState[inner] = q["state"];
                    redirect(res, BaseUri + "aut/oauth/authorize?response_type=code&client_id=csp&redirect_uri=" + Uri.EscapeDataString(BaseUri + "csp/oauth/callback"), null, inner);
                    break;
                case "csp/oauth/callback":
                    Grant waiting, grant = take(q["code"]);
                    if (grant == null || grant.client_id != "csp" || q["state"] == null || !pending.TryGetValue(q["state"], out waiting)) { write(res, 400, new { error = "invalid_request" }); break; }
                    pending.Remove(q["state"]);
                    redirect(res, waiting.redirect_uri, issue(grant.account, waiting.client_id, waiting.redirect_uri), pendingState[q["state"]]);
                    break;
                case "aut/oauth/token":
                case "csp/oauth/token":
                    string clientId = get(form, "client_id");
                    if (auth.StartsWith("Basic ")) clientId = Encoding.UTF8.GetString(Convert.FromBase64String(auth.Substring(6))).Split(':')[0];
                    grant = take(get(form, "code"));
                    if (grant == null || grant.client_id != clientId || grant.redirect_uri != get(form, "redirect_uri")) { write(res, 400, new { error = "invalid_grant" }); break; }
                    // The video-conference token is the account's udc_id, the cid that the SDK
                    // stand-in logs in for a token.
                    string token = path.StartsWith("csp/") ? grant.account.udc_id : newId();
                    if (!path.StartsWith("csp/")) tokens[token] = grant.account;
                    write(res, 200, new { access_token = token });
                    break;
                case "console/api/login_info":
                    write(res, 200, new { who.name });
                    break;
                case "console/api/client_info":
                    who.app_version = get(json.Deserialize<Dictionary<string, string>>(body), "app_version");
                    write(res, 200, new { who.udc_id, who.name, who.mail_address, who.app_version });
                    break;
                case "console/api/contacts":
                    write(res, 200, new { data.contacts });
                    break;
                case "console/api/skills":
                    write(res, 200, new { who.skills });
                    break;
                case "console/api/update_info":
                    write(res, 200, data.update_info);
                    break;
                default:
                    write(res, 404, new { error = "not_found" });
                    break;
            }
        }

        private string issue(Account account, string clientId, string redirectUri)
        {
            string code = newId();
            codes[code] = new Grant { account = account, client_id = clientId ?? "", redirect_uri = redirectUri };
            return code;
        }

        /// <summary>A code is good for one use.</summary>
        private Grant take(string code)
        {
            Grant grant;
            if (code == null || !codes.TryGetValue(code, out grant)) return null;
            codes.Remove(code);
            return grant;
        }

        private static void redirect(HttpListenerResponse res, string uri, string code, string state)
        {
            string query = (code == null ? "" : "&code=" + Uri.EscapeDataString(code)) + (state == null ? "" : "&state=" + Uri.EscapeDataString(state));
            res.StatusCode = 302;
            res.AddHeader("Location", uri + (uri.Contains("?") ? "&" : "?") + query.TrimStart('&'));
        }

        private void write(HttpListenerResponse res, int status, object value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(json.Serialize(value));
            res.StatusCode = status;
            res.ContentType = "application/json; charset=utf-8";
            res.ContentLength64 = bytes.Length;
            res.OutputStream.Write(bytes, 0, bytes.Length);
        }

        private static Dictionary<string, string> parseForm(string body)
        {
            var form = new Dictionary<string, string>();
            foreach (string pair in body.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = pair.Split(new[] { '=' }, 2);
                if (kv.Length == 2) form[Uri.UnescapeDataString(kv[0])] = Uri.UnescapeDataString(kv[1].Replace('+', ' '));
            }
            return form;
        }

        private static string get(Dictionary<string, string> d, string key)
        {
            string value;
            return d != null && d.TryGetValue(key, out value) ? value : null;
        }

        private static string newId()
        {
            return Guid.NewGuid().ToString("N");
        }
    }
}
