using System;
using System.Threading;
using log4net;
using RES.Models;
using static RES.Util;

namespace RES
{
    /// <summary>
    /// コンシェルジュWebサービスのクライアント
    /// </summary>
    public class RESClient
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(RESClient));

        /// <summary>
        /// Retries of the client-information upload.
        /// </summary>
        private const int UPLOAD_RETRY_COUNT = 3;

        private readonly ClientInfo aut;
        private readonly ClientInfo csp;
        private readonly ProxySetting? proxy;
        private readonly IAUTClient autClient;
        private readonly IVCAuthClient vcAuthClient;

        /// <summary>
        /// aut is the sign-in service, csp the video-conference service; proxy null connects as
        /// the system does.
        /// </summary>
        public RESClient(ClientInfo aut, ClientInfo csp, ProxySetting? proxy)
        {
            this.aut = aut;
            this.csp = csp;
            this.proxy = proxy;
            autClient = new AUTClient(aut, proxy);
            vcAuthClient = new VCAuthClient(csp, proxy);
        }

        #region Results of LoginAsConcierge
        public LoginInfo LoginInfo { get; private set; }
        public Contacts Contacts { get; private set; }
        public ConciergeSkills ConciergeSkills { get; private set; }
        public UpdateInfo UpdateInfo { get; private set; }
        /// <summary>
        /// The video-conference service's token, for the session login.
        /// </summary>
        public TokenInfo VCToken { get; private set; }
        #endregion

        /// <summary>
        /// Signs in on a worker thread, then fetches the login information, contacts, skills,
        /// update information and the video-conference token. callback gets (LoginInfo, null) or
        /// (null, the WebException or AuthClientException that stopped it).
        /// </summary>
        public void LoginAsConcierge(string email, string password, Action<object, Exception> callback)
        {
            ThreadPool.QueueUserWorkItem(_ =>
            {
                LoginInfo info;
                try
                {
                    info = login(email, password);
                }
                catch (Exception e)
                {
                    if (log.IsErrorEnabled) log.ErrorFormat("LoginAsConcierge failed: {0}({1})", e.GetType(), e.Message);
                    callback(null, e);
                    return;
                }
                callback(info, null);
            });
        }

        private LoginInfo login(string email, string password)
        {
            LoginInfo info = autClient.LoginInfo(email, password);
            string token = info.access_token;
            autClient.UploadClientInfo(token, typeof(RESClient).Assembly.GetName().Version.ToString(), UPLOAD_RETRY_COUNT);
            Contacts = GetJSON<Contacts>(aut.ConsoleUri + "/api/contacts", token, proxy);
            ConciergeSkills = GetJSON<ConciergeSkills>(aut.ConsoleUri + "/api/skills", token, proxy);
            UpdateInfo = GetJSON<UpdateInfo>(aut.ConsoleUri + "/api/update_info", token, proxy);

            string url = vcAuthClient.AuthAuthorize();
            url = vcAuthClient.IdPAuthorize(url, info.session_id);
            VCToken = RequestToken(csp, vcAuthClient.AuthorizeCallback(url), proxy);
            LoginInfo = info;
            if (log.IsInfoEnabled) log.Info("LoginAsConcierge succeeded");
            return info;
        }
    }
}
