/*
 * Waits for a conference to become ready, and takes one of three routes to it: the expected
 * caller's conference ring is accepted, an invite the staff member sent is accepted or rejected,
 * or a join response names a conference to join and SDKJoinAccepted follows. entry starts one
 * connecting timer, opens the waiting window and makes it the owner for pop-ups; exit stops the
 * timer and closes the window. Events share connectingGuestContactId and
 * appContext.CurrentRequest, and each successful route sets presence to BUSY before moving to
 * InConferenceState. Rejection, timeout, conference errors and the guest going offline return to
 * StandbyState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;

using System.Windows.Threading;
using static ConciergeApp.Loggers;
using ConciergeApp.Utility;

namespace ConciergeApp.States
{
    /// <summary>
    /// 開始処理中状態
    /// </summary>
    public class StartingConferenceState : State
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(StartingConferenceState));
        /// <summary>
        /// Created in entry and closed in exit; success and error paths in handleEvent also close
        /// it earlier.
        /// </summary>
        protected WaitingResponseWindow waitingResponseWindow;
        /// <summary>
        /// Raises AppConnectingTimeout after ServiceResponseTimeout ms; stopped in exit so it
        /// cannot fire once the state is left.
        /// </summary>
        protected DispatcherTimer responseTimer;
        /// <summary>
        /// The contact whose going OFFLINE aborts the wait. On the join path it starts null and is
        /// filled from the join response.
        /// </summary>
        protected string connectingGuestContactId;

        public StartingConferenceState(State previousState, string connectingGuestContactId) :
            base(StateType.StartingConference, previousState)
        {
            // From standby this is the invited contact, from ringing the accepted caller, and from
            // a UI join null.
            this.connectingGuestContactId = connectingGuestContactId;
        }

        /// <summary>
        /// The timer bounds the whole wait; the AppConnectingTimeout it raises brings the state
        /// back to standby.
        /// </summary>
        public override void entry(Event e, IState previousState)
        {

            // start response timer
            responseTimer = startEventTimer(Event.EventType.AppConnectingTimeout, settings.ServiceResponseTimeout);

            // open WaitingResponseWindow
            waitingResponseWindow = new WaitingResponseWindow(appContext);

            waitingResponseWindow.Show();

            // Pop-ups raised while waiting are owned by the waiting window.
            popupOwnerWindow = waitingResponseWindow; //ポップアップの親の設定

            if (log.IsInfoEnabled)
            {
                log.Info("waitingResponseWindow Opened");
            }
            // On the join path this is null at first; SDKJoinAccepted later sets or clears it
            // according to the group check.
            appContext.CallBackContactId = connectingGuestContactId;

        }
        public override void exit(Event e, IState nextState)
        {
            // Stopping the timer here keeps a late AppConnectingTimeout from reaching the next
            // state.
            if (responseTimer != null)
            {
                responseTimer.Stop();
            }
            waitingResponseWindow.Close();
        }

        /// <summary>
        /// Any error message set below is shown once after the switch, and the waiting window is
        /// closed with it.
        /// </summary>
        public override IState handleEvent(Event e)
        {
            // Null keeps waiting in this state.
            IState nextState = null;
            String eventErrorMessage = null;

            switch (e.Type)
            {
                case Event.EventType.SDKConferenceRinging:
                    try
                    {
                        // CurrentRequest.UserCid was set by RingingState or StandbyState before
                        // this state was entered, and is the only caller whose ring is accepted.
                        SDKConferenceRingingEvent ev = e as SDKConferenceRingingEvent;
                        // Only the ringing of the expected caller is accepted; other incoming
                        // conference rings are rejected.
                        if (ev.cid == appContext.CurrentRequest.UserCid)
                        {
                            // necessary short pause for illegal accepting [313779]
                            System.Threading.Thread.Sleep(200);
                            // special presence to prevent invite from other user again
                            appContext.CurrentPresenceType = vc_cli.Session.PresenceStateType.BUSY;
                            // Presence is set to BUSY before accept, so other users see the staff
                            // member as busy by the time the conference starts.
                            appContext.Conference.accept();
                            Loggers.IPBusinessLog.Info("Accept");
                            // close waiting dialog
                            waitingResponseWindow.Close();
                            // wait for conference ready
                            nextState = new InConferenceState(this);
                        }
                        // invite by other user
                        else
                        {
                            if (log.IsWarnEnabled)
                            {
                                log.WarnFormat("Ignored ringing from {0}", ev.cid);
                            }
                            // Rejecting leaves nextState null, so the wait for the expected caller
                            // goes on.
                            appContext.Conference.reject();
                        }
                    }
                    catch (Exception ex)
                    {
                        if (log.IsErrorEnabled)
                        {
                            log.ErrorFormat("Exception on handling SDKConferenceRinging: {0}({1})", ex.GetType(), ex.Message);
                        }
                        // A failure while accepting is raised again as a conference error, so it
                        // reaches the error branch below on a later pass.
                        appContext.triggerEvent(Event.EventType.SDKConferenceError);
                    }

                    break;

                case Event.EventType.SDKReceivedCall:
                    // handle calls that came from guest but not to you from agent directory
                    SDKReceivedCallEvent request = e as SDKReceivedCallEvent;
                    // Calls from anyone other than the expected caller get a cancel reply while
                    // this state waits.
                    if (request.from != appContext.CurrentRequest.UserCid)
                    {
                        // The cancel echoes the other caller's request type and skill back to that
                        // caller.
                        ConciergeApp.Utility.DirectMessage cancelMessage =
                            ConciergeApp.Utility.DirectMessage.createResponse(appContext.ContactID, request.requestType, new ConciergeApp.SkillInfo(request.skill), "cancel", "");

                        try
                        {
                            if (log.IsInfoEnabled)
                            {
                                log.InfoFormat("cancel message sent to contactId={0}", appContext.CurrentRequest.UserCid);
                            }

                            appContext.Session.sendMessage(request.from, cancelMessage);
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
                        if (log.IsInfoEnabled)
                        {
                            // The expected caller calling at the same time as this side is only
                            // logged; the conference ring or the invite answer is still awaited.
                            log.InfoFormat("passing through happened between invite contact={0} and request contact={1}", appContext.ContactID, appContext.CurrentRequest.UserCid);
                        }
                    }
                    break;
                case Event.EventType.SDKInviteAccepted:
                    // The invited contact accepted; as on the other success routes, presence goes
                    // to BUSY before InConferenceState.
                    appContext.CurrentPresenceType = vc_cli.Session.PresenceStateType.BUSY;
                    waitingResponseWindow.Close();
                    nextState = new InConferenceState(this);
                    break;
                // A rejected invite returns to standby with no error pop-up, because
                // eventErrorMessage stays null.
                case Event.EventType.SDKInviteRejected:
                    SDKInviteRejectedEvent rejectedEvent = e as SDKInviteRejectedEvent;

                    if (log.IsInfoEnabled)
                    {
                        log.InfoFormat("contact={0} rejected invite", rejectedEvent.contactId);
                    }

                    waitingResponseWindow.Close();
                    nextState = new StandbyState(this);

                    break;
                // The skill comes from the message first, then from the sender's "mip_chat"
                // status, else "dummy". The conference id must come from the sender's "conf_id"
                // status.
                case Event.EventType.SDKReceivedJoinResponse:

                    //メッセージ獲得	
                    vc_cli.JSONObject message = e.AdditionalInfo as vc_cli.JSONObject;

                    //リストから相手を探し出す
                    IContact joinFromContact = appContext.ContactManager.ContactList.Find(c => c.getCid() == message.getString("from"));

                    //参加先のスキルが記載された拡張ステータス情報を入手する
                    Dictionary<string, string> userStatus = joinFromContact.getExtendedStatus();

                    //実際に参加したい先のスキルを取得する
                    string skillForJoin;
                    // For example, an empty message skill and a "mip_chat" status of "sales" give
                    // "sales"; both empty give the dummy skill.
                    if (message.hasString("skill") && message.getString("skill") != "")
                    {
                        skillForJoin = message.getString("skill");
                    }
                    else if (((null != userStatus) && userStatus.ContainsKey("mip_chat")) && userStatus["mip_chat"] != "")
                    {
                        //古いコンシェルジェとの相互接続のための処置
                        //コンシェルジェからはacceptメッセージにスキルを乗っけないことが相手がdummyか判断出来ないので
                        //dummyを当てはめるがチャット側には情報があるからチャットのものを使用する
                        if (log.IsInfoEnabled)
                        {
                            log.InfoFormat("IM doesn't have skill so assigned from status. preparing to join skill conference, other contactId={0}, skill={1}", joinFromContact.getCid(), userStatus["mip_chat"]);
                        }
                        skillForJoin = userStatus["mip_chat"];
                    }
                    else
                    {
                        if (log.IsInfoEnabled)
                        {
                            log.InfoFormat("IM and status don't have skill so assigned from DUMMY_DATA, preparing to join appoint conference, other contactId={0}", joinFromContact.getCid());
                        }
                        skillForJoin = ServiceRequest.DUMMY_SKILL;
                    }
                    //作成する内部状態はスキル情報以外は相手方と対称のために先ほどまでと状況は変わらない（先とcurrentRequestの上書きをしても何も変わらない）
                    appContext.CurrentRequest = new JoinRequest(joinFromContact.getCid(), skillForJoin, appContext, DateTime.Now);

                    //参加先情報を入手する
                    if ((userStatus == null) || (!userStatus.ContainsKey("conf_id")) || userStatus["conf_id"] == "")
                    {
                        // Without a conference id there is nothing to join, so the wait ends with
                        // the connection-failed message; the JoinRequest built above is still left
                        // in CurrentRequest.
                        if (log.IsInfoEnabled)
                        {
                            log.InfoFormat("presence not contains 'conf_id_key'");
                        }
                        eventErrorMessage = ConciergeApp.Properties.Resources.ErrorConferenceConnectionFailed;
                        nextState = new StandbyState(this);
                    }
                    else
                    {
                        if (log.IsInfoEnabled)
                        {
                            log.InfoFormat("join to confId={0}", userStatus["conf_id"]);
                        }
                        try
                        {
                            // The conference id comes from the join sender's status, not from the
                            // message itself.
                            appContext.Conference.join(userStatus["conf_id"]);
                            // The guest id is only stored when join did not throw; SDKJoinAccepted
                            // later reads it.
                            connectingGuestContactId = message.getString("guest");
                        }
                        catch (Exception ex)
                        {
                            if (log.IsInfoEnabled)
                            {
                                log.InfoFormat("Exception on handling Conference.join(): {0}({1})", ex.GetType(), ex.Message);
                            }
                            // A throwing join ends the wait with the same message as a missing
                            // conference id.
                            eventErrorMessage = ConciergeApp.Properties.Resources.ErrorConferenceConnectionFailed;
                            nextState = new StandbyState(this);
                        }
                    }

                    break;
                // Reached only after a successful join above, which set connectingGuestContactId
                // from the message's "guest" field.
                case Event.EventType.SDKJoinAccepted:

                    // This cast requires CurrentRequest to be a JoinRequest, which holds only on
                    // the join path.
                    IContact guestContact = appContext.getContact(connectingGuestContactId);
                    (appContext.CurrentRequest as JoinRequest).GuestContact = guestContact;

                    // Call-back is allowed only for a guest in the same group; otherwise it is
                    // cleared.
                    if (appContext.ContactManager.IsSameGroup(connectingGuestContactId))
                    {
                        appContext.CallBackContactId = connectingGuestContactId;
                    }
                    else
                    {
                        appContext.CallBackContactId = null;
                    }

                    // Presence goes to BUSY before InConferenceState, as on the other success
                    // routes.
                    appContext.CurrentPresenceType = vc_cli.Session.PresenceStateType.BUSY;
                    waitingResponseWindow.Close();
                    nextState = new InConferenceState(this);
                    break;

                case Event.EventType.AppConnectingTimeout:
                    // Any outstanding invitation is withdrawn before returning to standby; on the
                    // ring or join route no invitation is out, and the failure is only logged.
                    cancelInvite();
                    nextState = new StandbyState(this);
                    eventErrorMessage = Properties.Resources.ErrorConferenceTimeout;
                    if (log.IsInfoEnabled)
                    {
                        log.Info("Service Response Timeout happened at StartingConference");
                    }
                    break;
                // An ended conference is treated like an error, including the SDKConferenceError
                // raised from a failed accept above.
                case Event.EventType.SDKConferenceEnded:
                case Event.EventType.SDKConferenceError:
                    // Conference cancel
                    eventErrorMessage = Properties.Resources.ErrorCommonConnectionFailed;
                    nextState = new StandbyState(this);
                    if (log.IsInfoEnabled)
                    {
                        log.Info("Conference Error happened at StartingConference");
                    }
                    break;
                case Event.EventType.SDKContactPresenceChanged:
                    // Forwarded first, so the contact's presence is passed on even when the wait
                    // is aborted below.
                    onContactPresenceChanged(e);

                    SDKContactPresenceChangedEvent presenceEvent = e as SDKContactPresenceChangedEvent;
                    // Only the connecting guest going OFFLINE aborts the wait; other presence
                    // changes are just passed on.
                    if (presenceEvent.presence == vc_cli.Session.PresenceStateType.OFFLINE)
                    {
                        // While connectingGuestContactId is still null on the join path, no
                        // contact id matches here.
                        if (presenceEvent.cid == connectingGuestContactId)
                        {
                            if (log.IsInfoEnabled)
                            {
                                log.InfoFormat("connecting guest contactId={0} changed to OFFLINE", presenceEvent.cid);
                            }
                            cancelInvite();
                            eventErrorMessage = Properties.Resources.ErrorCommonConnectionFailed;
                            nextState = new StandbyState(this);
                        }
                    }
                    break;
                default:
                    nextState = base.handleEvent(e);
                    break;
            }

            //エラー表示
            if (eventErrorMessage != null)
            {
                // The pop-up is raised with the waiting window as owner before that window is
                // closed below, and uses the conference-start label as caption with no icon.
                appContext.showPopupOK(popupOwnerWindow, eventErrorMessage, Properties.Resources.LabelConferenceStart, null, ConciergeApp.UI.Popups.IconType.NoIcon);

                // close waiting dialog
                waitingResponseWindow.Close();
            }

            // Returned after the pop-up, so the message is raised while this state is still
            // current.
            return nextState;
        }

        // Cancel invite; when no invitation is out (waiting for the guest's ring), the failure is only logged.
        private void cancelInvite()
        {
            try
            {
                // An error from the SDK here is caught and logged, so timeout and offline handling
                // always go on to choose standby.
                appContext.Conference.cancelInvite();
            }
            catch(Exception ex)
            {
                if (log.IsInfoEnabled)
                {
                    log.InfoFormat("Invite cancel failed. {0}", ex.Message);
                }
            }
        }
    }
}
