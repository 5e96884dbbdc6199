/*
 * Provides the behaviour shared by the application's states. A state receives an Event in
 * handleEvent and returns the next state, or null. Each state gets the shared IAppContext from the
 * previous state passed to its constructor. The base handles application exit and SDK session
 * errors, which fall back to LogoutState. It also offers helpers to resend presence, start an
 * automatic report ending in SDKSendReportEnded, and raise an event once after a delay.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using log4net;
using ConciergeApp.UI.Popups;
using ConciergeApp.Utility;
using vc_cli;

namespace ConciergeApp.States
{
    public class State : IState
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(State));

        /// <summary>
        /// 状態の種別
        /// </summary>
        public enum StateType
        {
            Initial,
            Logout,
            LoggingIn,
            Standby,
            Ringing,
            StartingConference,
            InConference
        }

        public StateType Type { get; protected set; }
        protected IAppContext appContext;
        protected Properties.Settings settings;
        protected Window popupOwnerWindow;
        protected List<Session.PresenceStateType> sendPresenceTypes = new List<Session.PresenceStateType>()
        {
            Session.PresenceStateType.AVAILABLE,
            Session.PresenceStateType.AWAY
        };

        protected State(StateType type, State previousState)
        {
            Type = type;
            settings = Properties.Settings.Default;
            // The context is handed on, not created; with a null previousState, appContext stays
            // null.
            if (previousState != null) appContext = previousState.appContext;
        }

        public virtual void entry(Event e, IState previousState) { }
        public virtual void exit(Event e, IState nextState) { }

        /// <summary>
        /// The base reacts only to UIExitApplication and SDKSessionError. Any other event is logged
        /// as ignored, and null is returned.
        /// </summary>
        public virtual IState handleEvent(Event e)
        {
            IState nextState = null;

            switch (e.Type)
            {
                case Event.EventType.UIExitApplication:
                    nextState = onExitApplication(e);
                    break;

                case Event.EventType.SDKSessionError:
                    nextState = onSessionError(e);
                    break;

                default:
                    if (log.IsWarnEnabled) log.WarnFormat("Event {0} is Ignored", e);
                    break;
            }
            return nextState;
        }

        protected virtual State onSessionError(Event e)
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
                        msg = Properties.Resources.ErrorCommonLoginConflict;
                        break;
                }
            }

            // Only network-loss and login-conflict errors get their own text. Any other code, or
            // additional info that is not a SessionException, gets the generic connection-failure
            // message.
            if (msg == null) msg = Properties.Resources.ErrorConferenceConnectionFailed;

            appContext.showPopupOK(
                Application.Current.MainWindow,
                msg,
                getMessageBoxCaption(),
                Properties.Resources.LabelCommonOk,
                IconType.Error);

            // Passing this hands the shared context to the new LogoutState.
            return new LogoutState(this);
        }

        protected virtual string getMessageBoxCaption()
        {
            return Properties.Resources.LabelCommonCancel;
        }

        /// <summary>
        /// The context is disposed before Shutdown, and null is returned since no state follows.
        /// </summary>
        protected virtual State onExitApplication(Event e)
        {
            appContext.Dispose();
            Application.Current.Shutdown();
            return null;
        }

        protected void onContactPresenceChanged(Event e)
        {
            var presenceEvent = e as SDKContactPresenceChangedEvent;
            // e must be an SDKContactPresenceChangedEvent, as the cast is not null-checked. A
            // contact turning AVAILABLE gets our presence resent: a Guest while we are AVAILABLE
            // or AWAY, a Concierge only while we are AWAY. So a Concierge coming online while we
            // are AVAILABLE gets nothing.
            if (presenceEvent.presence == Session.PresenceStateType.AVAILABLE)
            {
                if (presenceEvent.appType == Utility.AppType.Guest &&
                    (appContext.CurrentPresenceType == Session.PresenceStateType.AVAILABLE || appContext.CurrentPresenceType == Session.PresenceStateType.AWAY))
                {
                    appContext.sendCurrentPresence();
                }
                else
                {
                    if (presenceEvent.appType == Utility.AppType.Concierge &&
                        appContext.CurrentPresenceType == Session.PresenceStateType.AWAY)
                    {
                        appContext.sendCurrentPresence();
                    }
                }
            }
        }

        protected virtual void sendReport(bool count)
        {
            // A report already in progress is not restarted, and this call raises no completion
            // event.
            if (appContext.IsReportSending) return;

            //送信完了後にSDKSendReportEndedをイベント発行する
            appContext.setOnFinishedSendReportCallback(
                () =>
                {
                    appContext.triggerEvent(Event.EventType.SDKSendReportEnded);
                });

            // The callback is set before sending starts so completion can reach it. A started
            // report sets presence to BUSY. When nothing starts, SDKSendReportEnded is raised at
            // once, so the event also follows a call that sends nothing.
            if (appContext.sendReportAuto(count))
            {
                appContext.CurrentPresenceType = Session.PresenceStateType.BUSY;
            }
            else
            {
                // 送信していなければSDKSendReportEndedをイベント発行する
                appContext.triggerEvent(Event.EventType.SDKSendReportEnded);
            }
        }

        /// <summary>
        /// 指定時間後に指定のイベントを発行するタイマを作成します。
        /// </summary>
        public DispatcherTimer startEventTimer(Event.EventType type, int intervalMs)
        {
            return startEventTimer(new Event(type), intervalMs);
        }

        /// <summary>
        /// 指定時間後に指定のイベントを発行するタイマを作成します。
        /// </summary>
        public DispatcherTimer startEventTimer(Event e, int intervalMs)
        {
            log.InfoFormat("{0}ms event timer is started.", intervalMs);
            // Event タイマー作成
            DispatcherTimer eventTimer = new DispatcherTimer();
            // The handler raises the event and then stops its own timer, so each timer fires once.
            // Stopping the returned timer earlier cancels it.
            eventTimer.Tick += new EventHandler(delegate(Object sender, EventArgs ev)
            {
                log.Info("event timer timed out.");
                appContext.triggerEvent(e);
                DispatcherTimer timer = sender as DispatcherTimer;
                timer.Stop();
            });
            // タイマーIntervalに引数で受けたintervalを設定
            eventTimer.Interval = new TimeSpan(Math.Max(0, intervalMs) * TimeSpan.TicksPerMillisecond);
            // Event タイマー開始
            eventTimer.Start();
            return eventTimer;
        }

        public override string ToString()
        {
            return Type.ToString();
        }
    }
}
