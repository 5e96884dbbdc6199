/*
 * Shows the login window while the user is signed out, and turns a login request into a move to
 * the logging-in state. entry sets presence to offline, works out whether the session ended
 * because of an exclusive-login error, and opens LoginWindow with the decrypted stored password.
 * exit closes that same window, so it relies on entry having created it. handleEvent keeps the
 * login details in the app context with the password encrypted, tidies up after a recording that
 * finishes while signed out, and passes other events to the base State.
 */
using System;
using System.Windows;
using log4net;

namespace ConciergeApp.States
{
    public class LogoutState : State
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(LogoutState));
        protected LoginWindow window;

        public LogoutState(State previousState)
            : base(StateType.Logout, previousState)
        {
        }

        public override void entry(Event e, IState previousState)
        {
            // Becomes true only when the state was not entered from LoggingIn, the triggering
            // event is SDKSessionError, and its AdditionalInfo is a SessionException with
            // SESSION_ERROR_EXCLUSIVE; LoginWindow receives the flag.
            bool errorOtherApplication = false;

            appContext.CurrentPresenceType = vc_cli.Session.PresenceStateType.OFFLINE;
            if (previousState.Type != State.StateType.LoggingIn)
            {
                if (e.Type == Event.EventType.SDKSessionError)
                {
                    vc_cli.SessionException ex = e.AdditionalInfo as vc_cli.SessionException;
                    if (ex != null)
                    {
                        if (ex.getError() == vc_cli.SessionException.SessionError.SESSION_ERROR_EXCLUSIVE)//已他アプリに2重ログインした場合
                        {
                            errorOtherApplication = true;
                        }
                    }
                }
            }

            // appContext keeps the password only in encrypted form (see the UIDoLogin case), so it
            // is decrypted here just to hand it to the window.
            window = new LoginWindow(this.appContext
                , ConciergeApp.Utility.CryptoService.decrypt(appContext.LoginPassword)
                , errorOtherApplication);

            // When StateMachine has just started and InitialState hands over, the window is shown
            // while disabled, and it is enabled again after Show and the log line.
            if (previousState is StateMachine.InitialState)
            {
                window.IsEnabled = false;
            }
            window.Show();
            if (log.IsInfoEnabled)
            {
                log.Info("LoginWindow Window Open");
            }
            window.IsEnabled = true;

        }
        public override void exit(Event e, IState nextState)
        {
            window.Close();
            if (log.IsInfoEnabled)
            {
                log.Info("LoginWindow Window Close");
            }
        }
        public override IState handleEvent(Event e)
        {
            IState nextState = null;
            string eventErrorMessage = null;

            // Starts as true so that the storage-capacity popup below appears only when the
            // recording case sets it to false.
            bool isRecordingEnableNextTime = true;

            switch (e.Type)
            {
                case Event.EventType.UIDoLogin:
                    UIDoLoginEvent ev = (UIDoLoginEvent)e;
                    appContext.ContactID = ev.cid;
                    appContext.LoginEmail = ev.email;
                    // Only the encrypted password is stored; the plain text goes straight to
                    // LoggingInState for the sign-in.
                    appContext.LoginPassword = ConciergeApp.Utility.CryptoService.encrypt(ev.password);
                    ConciergeApp.Loggers.IPBusinessLog.Info("Login");
                    nextState = new LoggingInState(this, ev.password);
                    break;

                case Event.EventType.SDKRecordingCompleted:
                    SDKRecordingCompletedEvent recordingCompletedEvent = e as SDKRecordingCompletedEvent;

                    // Asks the recorder whether another recording fits in the configured save
                    // folder; a false result triggers the capacity warning after the switch.
                    isRecordingEnableNextTime = appContext.ConferenceRecorder.isRecordingEnableNextTime(settings.RecordSaveFolderPath);

                    if (!string.IsNullOrEmpty(recordingCompletedEvent.errorMessage))
                    {
                        eventErrorMessage = recordingCompletedEvent.errorMessage;
                    }
                    // The recorder listener is removed once the completion event has been handled.
                    appContext.ConferenceRecorder.removeListener();
                    break;
                
                // Session errors are ignored here, so they never reach the base handler while
                // signed out.
                case Event.EventType.SDKSessionError:
                    //nop
                    break;

                default:
                    nextState = base.handleEvent(e);
                    break;
            }

            // The login window owns both popups; one recording event can show the error message
            // first and then the capacity warning.
            if (eventErrorMessage != null)
            {
                appContext.showPopupOK(window, eventErrorMessage, Properties.Resources.LabelConferenceConference, Properties.Resources.LabelCommonOk, ConciergeApp.UI.Popups.IconType.Error);
            }

            if (!isRecordingEnableNextTime)
            {
                string size = string.Format("{0}MB", settings.RecordFreeSpaceWarningMB);
                string message = string.Format(ConciergeApp.Properties.Resources.ErrorRecordStorageCapacityLimit, size);

                appContext.showPopupOK(window, message, Properties.Resources.LabelConferenceConference, Properties.Resources.LabelCommonOk, ConciergeApp.UI.Popups.IconType.Error);

            }

            return nextState;
        }

    }
}
