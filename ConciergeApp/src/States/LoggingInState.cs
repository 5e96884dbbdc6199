/*
 * Runs the login sequence as one state of the state machine, driven almost entirely by events.
 * entry opens the login indicator, builds the client from settings and starts web authentication,
 * whose callback reports back as SDKAuthSuccess or SDKAuthError. handleEvent then moves step by
 * step through session login, CID fetch, report send, update check and skill confirmation, often
 * by triggering the next event itself. Fields carry data between steps: authToken from the worker
 * to the session login, httpProxySetting from session login to update(), and window and
 * checkSkillWindow as popup owners. Errors end in LogoutState, and the updater calls back into
 * exitApp and showErrorAndExit to retry, skip or quit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Threading;
using log4net;
using AppUpdater;
using RES;
using RES.Models;
using StringResources = ConciergeApp.Properties.Resources;
using ConciergeApp.UI.Popups;
using ConciergeApp.Utility;
using vc_cli;
using vc_cli.AuthClient;

namespace ConciergeApp.States
{
    using ProxySetting = RES.ProxySetting;
    /// <summary>
    /// Login sequence: web authentication, then session login, CID fetch, report send, update check
    /// and skill confirmation, then StandbyState.
    /// </summary>
    public class LoggingInState : State, IUpdater
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(LoggingInState));

        #region Private Member
        /// <summary>
        /// プロキシ設定
        /// </summary>
        protected HttpProxySetting httpProxySetting;

        /// <summary>
        /// 認証トークン
        /// </summary>
        protected AuthToken authToken;

        /// <summary>
        /// ログインインジケータウインドウ
        /// </summary>
        protected LoginIndicatorWindow window;

        /// <summary>
        /// ログインパスワード
        /// </summary>
        protected string loginPassword;
        #endregion

        /// <summary>
        /// Reads the auth token on a worker thread instead of inside the authentication callback;
        /// its DoWork and RunWorkerCompleted handlers are attached in that callback right after the
        /// worker is created.
        /// </summary>
        protected BackgroundWorker mLoginWorker;

        /// <summary>
        /// Stays null until AppUpdateSkipped opens the window. onSessionError uses that null check
        /// to choose the popup owner and to decide whether anything needs closing.
        /// </summary>
        protected CheckSkillWindow checkSkillWindow = null;
        /// <summary>
        /// Counts update retries for this state instance only. It is raised in showErrorAndExit on
        /// each retry path and never reset here, so a new LoggingInState starts again from zero.
        /// </summary>
        protected int updateRetryCount = 0;
        /// <summary>
        /// Retries allowed after a failed update. With 3, the first try plus 3 retries gives at
        /// most 4 attempts.
        /// </summary>
        protected static int UPDATE_RETRY_LIMIT = 3;


        /// <summary>
        /// Only stores the password; windows, client and session are all created later in entry.
        /// </summary>
        public LoggingInState(State previousState, string loginPassword)
            : base(StateType.LoggingIn, previousState)
        {
            this.loginPassword = loginPassword;
        }

        /// <summary>
        /// The indicator is shown first so that it exists as popup owner before any error can
        /// arrive. The client and session are then created, the old CID is cleared, and login
        /// starts. The method returns before authentication finishes, and the result comes back
        /// through the callback as an event.
        /// </summary>
        public override void entry(Event e, IState previousState)
        {
            // ログインDialog Open
            window = new LoginIndicatorWindow(appContext);
            window.Message = Properties.Resources.LabelLoginLoggingIn;
            window.Show();

            // onAuthError shows its popup over popupOwnerWindow, so at this point auth errors
            // appear over the login indicator.
            popupOwnerWindow = window;
            if (log.IsInfoEnabled) log.Info("LoginIndicatorWindow Window Open");

            // Left null unless the proxy setting is Manual, so other proxy types pass no explicit
            // proxy to the client.
            ProxySetting? proxySetting = null;
            if (appContext.ProxySetting.Type == ProxyType.Manual)
            {
                // Builds the explicit proxy from the host, port, user name and password of the
                // app's manual proxy setting.
                proxySetting = new ProxySetting(appContext.ProxySetting.Host,
                    appContext.ProxySetting.Port, appContext.ProxySetting.UserName, appContext.ProxySetting.Password);
            }
            // Both client ids and secrets are kept encrypted in settings and decrypted only here.
            // The CSP scope is the AuthScopes collection joined with spaces, e.g. ["a","b"]
            // becomes "a b".
            appContext.RESClient = new RESClient(
                new ClientInfo(
                    CryptoService.decrypt(settings.AUTClientId),
                    CryptoService.decrypt(settings.AUTClientSecret),
                    settings.AUTRedirectUri,
                    settings.AUTEndpoint,
                    settings.AUTConsoleUri,
                    settings.AUTScope,
                    false),
                new ClientInfo(
                    CryptoService.decrypt(settings.CSPClientId),
                    CryptoService.decrypt(settings.CSPClientSecret),
                    settings.CSPRedirectUri,
                    settings.CSPEndpoint,
                    null,
                    string.Join(" ", settings.AuthScopes.Cast<string>()),
                    true),
                proxySetting);

            // Creates the session for this attempt before authentication, because handleEvent
            // later sets its proxy and logs in on it.
            appContext.InitSession();
            // Cleared so that no CID left over from the previous login is used before getCid()
            // fills it again.
            appContext.ContactID = null;    // 前回の contactID を消しておく(600 への送信をバイパスする条件が正しくなるように)
            // LoginPassword is held encrypted in the context and decrypted only for this call. The
            // same encrypted value is what SDKSessionLoginSuccess later copies into settings.
            appContext.RESClient.LoginAsConcierge(appContext.LoginEmail, CryptoService.decrypt(appContext.LoginPassword), (object result, Exception error) =>
            {
                // Authentication errors are sent back as events so the state machine handles them,
                // not the callback.
                if (error != null)
                {
                    // 認証NG
                    appContext.triggerEvent(Event.EventType.SDKAuthError, error);
                    // Returning here means no worker is started, so SDKAuthSuccess is never raised
                    // for a failed authentication.
                    return;
                }

                // A fresh worker is created for each successful authentication; the field is
                // cleared when the worker completes.
                if (mLoginWorker == null) mLoginWorker = new BackgroundWorker();
                // An exception while reading the token takes the same SDKAuthError path as an
                // error passed to the callback, so onAuthError handles both.
                mLoginWorker.DoWork += ((sender, arg) =>
                {
                    // 認証OK
                    try
                    {
                        // ログイン認証結果に基づき、SDKログインに必要なトークンを取得
                        authToken = appContext.AuthToken;
                        // authToken must be assigned before this trigger, because the
                        // SDKAuthSuccess case passes it to Session.login.
                        appContext.triggerEvent(Event.EventType.SDKAuthSuccess);
                    }
                    catch (Exception ex)
                    {
                        if (log.IsErrorEnabled) log.ErrorFormat("Exception occurred: {0}", ex.Message);
                        appContext.triggerEvent(Event.EventType.SDKAuthError, ex);
                    }
                });
                mLoginWorker.RunWorkerCompleted += ((sender, arg) =>
                {
                    mLoginWorker = null;
                });
                // Returns at once, so the callback ends while the worker is still running.
                mLoginWorker.RunWorkerAsync();
            });
        }

        /// <summary>
        /// Clears the report-finished callback on every exit, whatever event led out of the state,
        /// and then closes the indicator.
        /// </summary>
        public override void exit(Event e, IState nextState)
        {
            appContext.setOnFinishedSendReportCallback(null);

            // ログインDialog Close
            window.Close();
            if (log.IsInfoEnabled) log.Info("LoginIndicatorWindow Window Close");
        }

        /// <summary>
        /// Returns null for events that keep the sequence in this state. It returns a StandbyState
        /// or LogoutState when the sequence ends, and it passes unlisted event types to the base
        /// class.
        /// </summary>
        public override IState handleEvent(Event evt)
        {
            IState nextState = null;

            switch (evt.Type)
            {
                case Event.EventType.SDKAuthSuccess:
                    try
                    {
                        // Uses the proxy setting for the CSP auth URI; this value is kept and used
                        // again later by update().
                        httpProxySetting = appContext.ProxySetting.GetHttpProxySetting(new Uri(settings.CSPAuthUri));
                        // The proxy has to be set on the session before login, so that the login
                        // request uses it.
                        appContext.Session.setProxyConfiguration(httpProxySetting);
                        // Login success is not handled here. It arrives later as
                        // SDKSessionLoginSuccess and drives the next step.
                        appContext.Session.login(authToken);
                    }
                    catch (Exception e)
                    {
                        if (log.IsErrorEnabled)
                            log.ErrorFormat("Exception on handling SDKAuthSuccess: {0}({1})", e.GetType(), e.Message);
                        // Failures are turned into an SDKSessionError event rather than a returned
                        // state, so they reach onSessionError through the case below.
                        appContext.triggerEvent(Event.EventType.SDKSessionError, e);
                    }
                    break;

                case Event.EventType.SDKAuthError:
                    nextState = onAuthError(evt);
                    break;

                case Event.EventType.SDKSessionLoginSuccess:
                    //ログイン成功後のみログイン情報を保存
                    if (settings.RememberLoginAccount)
                    {
                        // ログイン情報記憶設定有効時、ログインEmail/パスワードを保存
                        settings.LoginEmail = appContext.LoginEmail;
                        // Stores the password in its encrypted form, exactly as it is held in the
                        // context.
                        settings.LoginPassword = appContext.LoginPassword;
                        //環境ファイル保存
                        settings.Save();
                    }
                    try
                    {
                        // Sets the CID that the ContactManager constructor reads in the
                        // SDKSendReportEnded case.
                        appContext.ContactID = appContext.Session.getCid();
                    }
                    catch (Exception e)
                    {
                        if (log.IsErrorEnabled)
                            log.ErrorFormat("Exception on Session.getCid(): {0}({1})", e.GetType(), e.Message);
                        // The session error is raised but processing goes on, so a report is still
                        // sent with a null ContactID.
                        appContext.triggerEvent(Event.EventType.SDKSessionError, e);
                    }
                    // ContactID may still be null here if getCid failed.
                    if (log.IsInfoEnabled) log.InfoFormat("Get cid from SDK session. {0}", appContext.ContactID);

                    // The next step in this class, building the ContactManager and checking for
                    // updates, runs on SDKSendReportEnded.
                    sendReport(false);
                    break;

                case Event.EventType.SDKSendReportEnded:
                    try
                    {
                        // Combines the session, the CID, the client's contact list and the skill
                        // list. If this fails, the break below skips both listener registration
                        // and the update check.
                        appContext.ContactManager = new ContactManager(
                            appContext.Session,
                            appContext.ContactID,
                            appContext.RESClient.Contacts.contacts,
                            appContext.RESClient.ConciergeSkills.SkillList());
                    }
                    catch (Exception ex)
                    {
                        if (log.IsErrorEnabled) log.ErrorFormat("Exception on Construct ContactManager: {0}({1})", ex.GetType(), ex.Message);
                        appContext.triggerEvent(Event.EventType.SDKSessionError, ex);
                        break;
                    }
                    // ContactManager初期化後にイベントリスナー登録を行う
                    appContext.ContactManager.addContactChangeListener(appContext as ContactManagerListener);
                    // 自らの連絡先情報に対しDisplayNameを仮登録する(DataBinding初期化時のNullエラー対策)
                    appContext.ContactManager.SelfContact.DisplayName = appContext.RESClient.LoginInfo.name;

                    if (log.IsInfoEnabled) log.Info("report is sent");

                    // Need asks the user first, Force only informs; anything else skips the
                    // update.
                    if (appContext.RESClient.UpdateInfo.GetUpdateType(appContext.AssemblyName.Version, DateTime.Now) == UpdateType.Need)
                    {
                        // popupOwnerWindow is still the login indicator here, because the skill
                        // window is only created on AppUpdateSkipped.
                        var answer = appContext.showPopupOKCancel(popupOwnerWindow,
                            Properties.Resources.MessageUpdateNotification,
                            Properties.Resources.LabelUpdateConfirm,
                            null, null, IconType.NoIcon);
                        if (answer == MessageBoxResult.OK)
                        {
                            // Sending reports is turned back on before updating, whichever way the
                            // update is reached.
                            appContext.enableSendReport();
                            // アプデダウンロード確認にOKした場合はアプデへ
                            appContext.triggerEvent(Event.EventType.AppUpdateNeeded);
                        }
                        else
                        {
                            // アプデダウンロード確認にキャンセルした場合はアプデせずスキップ
                            appContext.triggerEvent(Event.EventType.AppUpdateSkipped);
                        }
                    }
                    else if (appContext.RESClient.UpdateInfo.GetUpdateType(appContext.AssemblyName.Version, DateTime.Now) == UpdateType.Force)
                    {
                        // A Force update only informs the user with an OK popup; the user cannot
                        // decline it.
                        appContext.showPopupOK(popupOwnerWindow,
                            Properties.Resources.MessageUpdateForce,
                            Properties.Resources.LabelUpdateConfirm, null, IconType.NoIcon);
                        appContext.enableSendReport();
                        appContext.triggerEvent(Event.EventType.AppUpdateNeeded);
                    }
                    else
                    {
                        // アプデが無い場合はアプデせずスキップ
                        appContext.triggerEvent(Event.EventType.AppUpdateSkipped);
                    }
                    break;

                case Event.EventType.UIDoCheck:
                    // Valid only after AppUpdateSkipped has created the skill window; before that
                    // checkSkillWindow is null.
                    checkSkillWindow.Close();

                    // StandbyState is chosen first; the skill codes and AVAILABLE presence are
                    // then written to the shared context, where they stay after the transition.
                    nextState = new StandbyState(this);
                    var skills = new List<string>(appContext.ContactManager.SelfContact.Skills
                        .Select(skill => skill.Code));
                    // The confirmed skill codes are joined with commas, e.g. ["A1","B2"] becomes
                    // "A1,B2".
                    appContext.ExtendedPresence["mip_ability"] = string.Join(",", skills);
                    appContext.CurrentPresenceType = Session.PresenceStateType.AVAILABLE;
                    break;

                case Event.EventType.UIDoLogout:
                    try
                    {
                        // A logout failure is only logged, so the skill window still closes and
                        // LogoutState still follows.
                        appContext.Session.logout();
                    }
                    catch (Exception e)
                    {
                        if (log.IsErrorEnabled) log.ErrorFormat("Exception on Session.logout(): {0}({1})", e.GetType(), e.Message);
                    }
                    // Like UIDoCheck, this relies on AppUpdateSkipped having already created
                    // checkSkillWindow.
                    checkSkillWindow.Close();

                    nextState = new LogoutState(this);
                    break;

                case Event.EventType.SDKSessionError:
                    nextState = onSessionError(evt);
                    break;

                case Event.EventType.SDKReceivedCall:
                    //受信した時は変更
                    appContext.CurrentPresenceType = Session.PresenceStateType.BUSY;
                    break;

                case Event.EventType.SDKContactPresenceChanged:
                    // Handled by the base class method, without any change of state.
                    onContactPresenceChanged(evt);
                    break;

                case Event.EventType.AppUpdateNeeded:
                    // A retry comes back through this case and runs the update again.
                    update(appContext.RESClient.UpdateInfo.download_uri);
                    break;

                case Event.EventType.AppUpdateSkipped:
                    // The login indicator closes and the skill window becomes the owner of later
                    // popups.
                    window.Close();
                    // This is the last window of the state. It is closed by UIDoCheck, by
                    // UIDoLogout, or by onSessionError.
                    checkSkillWindow = new CheckSkillWindow(appContext, false, Session.PresenceStateType.BUSY);
                    checkSkillWindow.Show();
                    popupOwnerWindow = checkSkillWindow;
                    break;

                default:
                    nextState = base.handleEvent(evt);
                    break;
            }
            return nextState;
        }

        /// <summary>
        /// Chooses the message in two passes. A WebException sets it from the HTTP status code when
        /// there is a response, or from Status when there is not; an AuthClientException then
        /// overrides it, except for WEB_PROTOCOL_ERROR. For example, an AuthClientException with
        /// TIMEOUT gives ErrorCommonServiceTimeout. The method always shows an OK popup and returns
        /// LogoutState.
        /// </summary>
        protected State onAuthError(Event e)
        {
            string msg = null;

            // AdditionalInfo is the object passed to triggerEvent. If it is null or of another
            // type, both blocks are skipped and the default message is used.
            WebException webEx = e.AdditionalInfo as WebException;
            if (webEx != null)
            {
                if (webEx.Response != null)
                {
                    // WebException.Scodeがセットされた場合

                    // Webレスポンスの詳細情報(ビジネス上NGな情報ではない)を見てエラーを特定する
                    switch (((HttpWebResponse)webEx.Response).StatusCode)
                    {
                        // ID/パスが不正※現状では使われない
                        case HttpStatusCode.Unauthorized:
                            msg = Properties.Resources.ErrorLoginInvalidAccount;
                            break;

                        // Proxy認証が必要
                        case HttpStatusCode.ProxyAuthenticationRequired:
                            msg = Properties.Resources.ErrorLoginNeedProxyAuth;
                            break;

                        // その他のWebサーバレスポンスが存在する
                        case HttpStatusCode.RequestTimeout:
                            msg = Properties.Resources.ErrorCommonServiceTimeout;
                            break;

                        // 不正・またはその他のエラー
                        default:
                            msg = Properties.Resources.ErrorCommonConnectionFailed;
                            break;
                    }
                }
                else
                {
                    //Scodeがない場合は、Statusにより理由が特定される

                    switch (webEx.Status)
                    {
                        // A failed name lookup and a refused connection get the same
                        // network-disconnect message.
                        case WebExceptionStatus.NameResolutionFailure:
                        case WebExceptionStatus.ConnectFailure:
                            msg = Properties.Resources.ErrorCommonNetworkDisconnect;
                            break;

                        case WebExceptionStatus.Timeout:
                            msg = Properties.Resources.ErrorCommonServiceTimeout;
                            break;

                        // 不正・またはその他のエラー
                        default:
                            msg = Properties.Resources.ErrorCommonConnectionFailed;
                            break;
                    }
                }
            }

            AuthClientException authEx = e.AdditionalInfo as AuthClientException;
            if (authEx != null)
            {
                switch (authEx.getError())
                {
                    // HTTPプロトコルエラー
                    case AuthError.WEB_PROTOCOL_ERROR:
                        // A protocol error keeps any message already set from the WebException
                        // above; otherwise the generic failure is used.
                        break;

                    // 入力値不正
                    case AuthError.INVALID_PARAM:
                        msg = Properties.Resources.ErrorLoginInvalidAccount;
                        break;

                    // 通信エラー
                    case AuthError.NETWORK_ERROR:
                        msg = Properties.Resources.ErrorCommonNetworkDisconnect;
                        break;

                    // Proxy認証エラー
                    case AuthError.PROXY_AUTH_ERROR:
                        msg = Properties.Resources.ErrorLoginNeedProxyAuth;
                        break;

                    // タイムアウトエラー
                    case AuthError.TIMEOUT:
                        msg = Properties.Resources.ErrorCommonServiceTimeout;
                        break;

                    // 不正・またはその他のエラー
                    default:
                        msg = Properties.Resources.ErrorCommonConnectionFailed;
                        break;
                }
            }

            // Covers an AuthClientException with WEB_PROTOCOL_ERROR and no WebException, and any
            // other unrecognised error.
            if (msg == null) msg = Properties.Resources.ErrorCommonConnectionFailed;

            appContext.showPopupOK(
                popupOwnerWindow,
                msg,
                Properties.Resources.LabelLoginLogin,
                Properties.Resources.LabelCommonOk,
                IconType.Error);
            return new LogoutState(this);
        }

        /// <summary>
        /// Only a SessionException with one of the listed errors gets its own message. Every other
        /// error, including info that is not a SessionException, falls back to
        /// ErrorCommonConnectionFailed. The three timeout codes share one message.
        /// </summary>
        protected override State onSessionError(Event e)
        {
            string msg = null;

            SessionException exception = e.AdditionalInfo as SessionException;
            if (exception != null)
            {
                switch (exception.getError())
                {
                    case SessionException.SessionError.LOGIN_NETWORK_ERROR:
                        msg = Properties.Resources.ErrorCommonNetworkDisconnect;
                        break;

                    case SessionException.SessionError.LOGIN_CONFLICT:
                        // Core: 既にログイン済み多重
                        msg = Properties.Resources.ErrorCommonLoginConflict;
                        break;

                    case SessionException.SessionError.LOGIN_PROXY_AUTHENTICATION_REQUIRED:
                        // Core:Proxy認証失敗
                        msg = Properties.Resources.ErrorLoginNeedProxyAuth;
                        break;

                    case SessionException.SessionError.LOGIN_REQUEST_TIMEOUT:
                    case SessionException.SessionError.LOGIN_TIMEOUT:
                    case SessionException.SessionError.LOGIN_TIMED_OUT:
                        // Core:タイムアウト
                        msg = Properties.Resources.ErrorCommonServiceTimeout;
                        break;
                }
            }

            if (msg == null) msg = Properties.Resources.ErrorCommonConnectionFailed;

            // Popups are owned by the skill window when it exists; otherwise by the login
            // indicator.
            var owner = checkSkillWindow ?? (Window)window;
            appContext.showPopupOK(
                owner,
                msg,
                Properties.Resources.LabelLoginLogin,
                Properties.Resources.LabelCommonOk,
                IconType.Error);

            // The skill window is closed only after the popup owned by it returns, and before the
            // state switches to LogoutState.
            if (checkSkillWindow != null)
            {
                checkSkillWindow.Close();
            }

            return new LogoutState(this);
        }

        /// <summary>
        /// Builds an updater from the proxy settings stored in httpProxySetting, passing this
        /// state, which implements IUpdater, so the updater can call exitApp or showErrorAndExit.
        /// </summary>
        private void update(string updateUri)
        {
            HttpProxySetting proxy = httpProxySetting;
            // Throws if update runs before SDKAuthSuccess has set httpProxySetting.
            var updater = new AppUpdater.Updater("jp.co.ralvirix.res.concierge", this, proxy.isEnabled(), proxy.isAuthenticationEnabled(),
                proxy.getHost(), proxy.getPassword(), proxy.getPort(), proxy.getUsername());
            // updateUri is the download_uri from the client's UpdateInfo, read in the
            // AppUpdateNeeded case.
            updater.update(updateUri);
        }

        /// <summary>
        /// Raises UIExitApplication so the state machine, not the caller, ends the program.
        /// </summary>
        public void exitApp()
        {
            appContext.triggerEvent(Event.EventType.UIExitApplication);
        }

        /// <summary>
        /// Called by the updater when an update fails. The dialogs are marshalled to the window's
        /// dispatcher, since this may run on another thread.
        /// </summary>
        public void showErrorAndExit()
        {
            //updateの失敗はログインウィンドが開いている状態
            switch (appContext.RESClient.UpdateInfo.GetUpdateType(appContext.AssemblyName.Version, DateTime.Now))
            {
                //ユーザが選択
                case UpdateType.Need:
                    // With Need the user chooses to retry or skip; once the limit is reached the
                    // update is skipped and login continues.
                    if (this.updateRetryCount < LoggingInState.UPDATE_RETRY_LIMIT)
                    {
                        // Defaults to Cancel. The lambda writes the user's choice, and Invoke
                        // waits for it to finish, so the value read below is the button actually
                        // pressed.
                        MessageBoxResult result = MessageBoxResult.Cancel;
                        window.Dispatcher.Invoke((Action)(() =>
                        {
                            //リトライ
                            result = appContext.showPopupOKCancel(window, Properties.Resources.ErrorUpdateFailed, 
                                Properties.Resources.LabelCommonError,
                                Properties.Resources.LabelCommonRetry,
                                Properties.Resources.LabelCommonCancel,
                                IconType.Error);
                        }));
                        // Retry raises the count and triggers AppUpdateNeeded, which calls
                        // update() again with the same URI.
                        if (result == MessageBoxResult.OK)
                        {
                            updateRetryCount++;
                            appContext.triggerEvent(Event.EventType.AppUpdateNeeded);
                        }
                        else
                        {
                            appContext.triggerEvent(Event.EventType.AppUpdateSkipped);
                        }
                    }
                    else
                    {
                        // At the limit the failure dialog is shown, and login then continues
                        // without the update.
                        window.Dispatcher.Invoke(new Action(() =>
                        {
                            //全て失敗(リトライ回数オーバー)
                            window.showUpdateFailedDialog(Properties.Resources.ErrorUpdateFailed, Properties.Resources.LabelCommonCancel);
                        }));
                        appContext.triggerEvent(Event.EventType.AppUpdateSkipped);
                    }
                    break;
                //必須
                case UpdateType.Force:
                    // With Force the retry runs without asking; once the limit is reached the app
                    // exits.
                    if (this.updateRetryCount < LoggingInState.UPDATE_RETRY_LIMIT)
                    {
                        // The count rises before each automatic retry. Failures seen at counts 0,
                        // 1 and 2 retry, taking the count to 3, so the next failure takes the
                        // branch below.
                        updateRetryCount++;
                        window.Dispatcher.Invoke(new Action(() =>
                        {
                            //リトライ
                            window.showUpdateFailedDialog(Properties.Resources.ErrorUpdateFailed, Properties.Resources.LabelCommonRetry);
                        }));
                        appContext.triggerEvent(Event.EventType.AppUpdateNeeded);
                    }
                    else
                    {
                        window.Dispatcher.Invoke(new Action(() =>
                        {
                            //全て失敗(リトライ回数オーバー)
                            window.showUpdateFailedDialog(Properties.Resources.ErrorUpdateLimitMax, Properties.Resources.LabelCommonOk);
                        }));
                        // Ends the app, because a Force update that keeps failing does not allow
                        // login to continue.
                        appContext.triggerEvent(Event.EventType.UIExitApplication);
                    }
                    break;
                // For any other update type a failed update is simply skipped.
                default:
                    appContext.triggerEvent(Event.EventType.AppUpdateSkipped);
                    break;
            }
        }
    }
}
