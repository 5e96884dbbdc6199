/*
 * Keeps the signed-in staff member on the contact list window between calls and picks the way out
 * of idle. entry publishes presence according to whether a decline led here, and opens the window.
 * handleEvent then starts a conference from the UI (an appointed invite or a join), takes an
 * incoming call by moving to RingingState, or signs out to LogoutState; anything else goes to the
 * base handler. The window's Acceptable flag is the state shared across events: it sets presence
 * on each toggle and decides whether incoming calls are taken.
 */
using System;
using System.Linq;
using log4net;

using ConciergeApp.Utility;

namespace ConciergeApp.States
{
    /// <summary>
    /// 着信終了〜着信待受〜着信開始
    /// </summary>
    public class StandbyState : State
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(StandbyState));

        /// <summary>
        /// Created in entry and closed in exit; handleEvent reads its Acceptable flag and Popup, so
        /// entry must have run before any event is handled here.
        /// </summary>
        protected ContactListWindow window;

        public StandbyState(State previousState)
            : base(StateType.Standby, previousState)
        {
        }

        /// <summary>
        /// Entering after a decline starts the staff member as not available (OFFLINE); any other
        /// entry starts available (ACTIVE).
        /// </summary>
        public override void entry(Event e, IState previousState)
        {

            // The entry event is checked, so arriving through UIRejectCall (a decline in
            // RingingState) gives false, while a ringing timeout, a cancel or a finished
            // conference gives true.
            bool acceptable = (e.Type != Event.EventType.UIRejectCall);

            changePresence(acceptable);

            // open ContactListWindow
            window = new ContactListWindow(appContext, acceptable);
            window.Show();
            if (log.IsInfoEnabled)
            {
                log.Info("ContactListWindow Window Open");
            }
            // Runs on every entry, not only after sign-in, so this record repeats each time a call
            // ends and standby is entered again.
            ConciergeApp.Loggers.DeviceInfoLog.Info(
                "Login"
                , ConciergeApp.Properties.Settings.Default
                , false
                );

        }
        public override void exit(Event e, IState nextState)
        {
            // Relies on entry having created the window.
            window.Close();
            if (log.IsInfoEnabled)
            {
                log.Info("ContactListWindow Window Close");
            }
        }
        /// <summary>
        /// Presence follows the window's Acceptable flag, and incoming calls are only taken while
        /// it is set.
        /// </summary>
        public override IState handleEvent(Event e)
        {
            // Null keeps the state in standby.
            IState nextState = null;

            switch (e.Type)
            {
                case Event.EventType.UIToggleStandby:
                    // toggle presence
                    changePresence(window.Acceptable);
                    break;
                case Event.EventType.UISendCallByAppoint:
                    UISendCallByAppointEvent ev = e as UISendCallByAppointEvent;
                    // The "dummy" skill and "appoint" type mark a direct invite that has no skill.
                    appContext.CurrentRequest = new DirectMessageRequest(ev.contactId, ServiceRequest.DUMMY_SKILL, appContext, DateTime.Now, "appoint");
                    if (log.IsInfoEnabled)
                    {
                        log.InfoFormat("invite contactId={0} directly", ev.contactId);
                    }
                    try
                    {
                        // An invite failure is only logged; StartingConferenceState still starts,
                        // and its connecting timeout brings the state back to standby.
                        appContext.Conference.invite(ev.contactId);
                    }
                    catch (Exception ex)
                    {
                        if (log.IsErrorEnabled)
                        {
                            log.ErrorFormat("Exception on Conference.invite(): {0}({1})", ex.GetType(), ex.Message);
                        }
                    }
                    // This contact becomes the connecting guest, which StartingConferenceState
                    // copies to CallBackContactId and watches for going OFFLINE.
                    nextState = new StartingConferenceState(this, ev.contactId);

                    break;
                case Event.EventType.UIJoinConference:
                    {
                        // The join request carries only the dummy skill; StartingConferenceState
                        // replaces it once SDKReceivedJoinResponse brings the skill.
                        UIJoinConferenceEvent joinConferenceEvent = (e as UIJoinConferenceEvent);

                        //内部状態生成
                        appContext.CurrentRequest = new JoinRequest(joinConferenceEvent.contactId, ServiceRequest.DUMMY_SKILL, appContext, DateTime.Now);
                        // Find returns null for a contact not in the list. The null then makes
                        // getCid throw inside the try, so the join message is skipped but the
                        // state still moves on.
                        IContact joinParticipant = appContext.ContactManager.ContactList.Find(c => c.getCid() == joinConferenceEvent.contactId);

                        //参加するメッセージを送る
                        ConciergeApp.Utility.DirectMessage sendMessage = ConciergeApp.Utility.DirectMessage.createOther(appContext.ContactID, "join");

                        try
                        {
                            if (log.IsInfoEnabled)
                            {
                                log.InfoFormat("sending Join Message to contactId={0}", joinParticipant.getCid());
                            }

                            // The join message goes to the chosen contact; StartingConferenceState
                            // reads that contact's "conf_id" status when its join response
                            // arrives.
                            appContext.Session.sendMessage(joinParticipant.getCid(), sendMessage);
                        }
                        catch (Exception ex)
                        {
                            if (log.IsErrorEnabled)
                            {
                                log.ErrorFormat("Exception on Session.sendMessage(): {0}({1})", ex.GetType(), ex.Message);
                            }
                        }

                        // A null guest id: the guest is learned later from the join response.
                        nextState = new StartingConferenceState(this, null);
                    }

                    break;

                case Event.EventType.SDKReceivedCall:
                    // While not acceptable, the call gets no reply at all and the state stays in
                    // standby.
                    if (window.Acceptable)
                    {
                        SDKReceivedCallEvent requestEvent = e as SDKReceivedCallEvent;
                        // create service request and pass it
                        try
                        {
                            // CurrentRequest is set before the skill check, so a rejected call
                            // still leaves this caller's request in the context while the state
                            // stays in standby.
                            appContext.CurrentRequest = new DirectMessageRequest(requestEvent.from, requestEvent.skill, appContext, requestEvent.RequestDateTime, requestEvent.requestType);

                            //スキル情報が空、かつ参加招待でなければ拒否を返す
                            if ((requestEvent.requestType != "join_invitation") &&
                                (null == appContext.CurrentRequest.Skill))
                            {
                                // The reject reply carries the caller's own request type and an
                                // empty skill, and no state change follows.
                                ConciergeApp.Utility.DirectMessage rejectMessage =
                                    ConciergeApp.Utility.DirectMessage.createResponse(appContext.ContactID, requestEvent.requestType, new SkillInfo(""), "response", "reject");

                                try
                                {
                                    appContext.Session.sendMessage(appContext.CurrentRequest.UserCid, rejectMessage);
                                }
                                catch (Exception ex)
                                {
                                    if (log.IsErrorEnabled)
                                    {
                                        log.ErrorFormat("Exception on Session.sendMessage(): {0}({1})", ex.GetType(), ex.Message);
                                    }
                                }

                            }
                            else
                            {
                                // RingingState reads CurrentRequest on entry, so it has to be set,
                                // as above, before this transition.
                                nextState = new RingingState(this);
                            }

                        }
                        catch (Exception ex)
                        {
                            if (log.IsWarnEnabled)
                            {
                                log.WarnFormat("did not create service request because illegal request comes. {0}", ex.Message);
                            }
                            // A request whose construction throws is dropped, nextState stays null
                            // and the state stays in standby.
                            break;
                        }
                    }
                    break;
                case Event.EventType.UIDoLogout:
                    // The state moves to LogoutState even if the SDK logout throws.
                    try
                    {
                        appContext.Session.logout();
                    }
                    catch (Exception ex)
                    {
                        if (log.IsErrorEnabled)
                        {
                            log.ErrorFormat("Exception on Session.logout(): {0}({1})", ex.GetType(), ex.Message);
                        }
                    }

                    // LogoutState forces presence to OFFLINE on entry.
                    nextState = new LogoutState(this);
                    break;
                case Event.EventType.SDKContactPresenceChanged:
                    // Presence of other contacts is only forwarded here; it never moves the state.
                    onContactPresenceChanged(e);
                    break;

                case Event.EventType.SDKSessionError:
                    // An open pop-up is closed first so it is not left owned by the window that
                    // the base handler may close.
                    if (null != window.Popup)
                    {
                        window.Popup.Close();
                    }
                    // The base handler chooses the state that follows a session error.
                    nextState = base.handleEvent(e);
                    break;

                default:
                    nextState = base.handleEvent(e);
                    break;
            }
            return nextState;
        }
        protected override string getMessageBoxCaption()
        {
            // Standby's own label is returned as the message box caption.
            return Properties.Resources.LabelHomeWaiting;
        }


        /// <summary>
        /// Away is published as OFFLINE, not a separate away presence.
        /// </summary>
        private void changePresence(bool acceptable)
        {
            // ACTIVE when true, OFFLINE when false; no other presence is set from this state.
            appContext.CurrentPresenceType = acceptable ? vc_cli.Session.PresenceStateType.ACTIVE : vc_cli.Session.PresenceStateType.OFFLINE;
        }
    }

}
