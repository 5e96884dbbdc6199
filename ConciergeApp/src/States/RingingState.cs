/*
 * Handles an incoming service request: it shows RequestWindow, plays the ringing sound and runs a
 * timeout measured from the moment the request was made. The request on screen lives in
 * appContext.CurrentRequest. Requests from other users that arrive meanwhile wait in requestQueue
 * in arrival order, with one entry per user id. Accepting sends a reply and moves to
 * StartingConferenceState, and rejecting or timing out moves to StandbyState. When the current
 * requester cancels or becomes unavailable, setupNextRequest promotes the next queued request that
 * has not timed out and restarts the sound, timer and window without leaving the state, or falls
 * back to StandbyState if none is left.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using log4net;

using System.Windows.Threading;
using vc_cli;

using ConciergeApp.Utility;
using static ConciergeApp.Loggers;

namespace ConciergeApp.States
{
    /// <summary>
    /// 着信中状態
    /// </summary>
    public class RingingState : State
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(RingingState));

        /// <summary>
        /// Replaced by setupNextRequest when a queued request is promoted, and closed by exit.
        /// </summary>
        protected RequestWindow window;
        /// <summary>
        /// Holds the single pending AppRingingTimeout timer for the current request; it is null
        /// once stopped.
        /// </summary>
        protected DispatcherTimer requestTimer;
        /// <summary>
        /// Waiting requests from users other than the current requester, in the order they arrived;
        /// findRequest keeps at most one entry per user id.
        /// </summary>
        protected List<ServiceRequest> requestQueue = new List<ServiceRequest>();

        public RingingState(State previousState)
            : base(StateType.Ringing, previousState)
        {
        }

        public override void entry(Event e, IState previousState)
        {
            // タイマーを設定する
            if (appContext.CurrentRequest != null)
            {
                startRequestTimer(appContext.CurrentRequest);
            }

            window = new RequestWindow(appContext, appContext.CurrentRequest.RequestType);
            window.Show();
            if (log.IsInfoEnabled)
            {
                log.Info("RequestWindow Window Open");
            }
            appContext.playRingingSound();
        }

        /// <summary>
        /// The remaining time is the configured interval minus the time since the request was made.
        /// For example, with an interval of 30000 ms and a request made 12 s ago, the timer is set
        /// to 18000 ms. Any earlier timer is stopped first, so only one timeout stays pending for
        /// each request.
        /// </summary>
        protected void startRequestTimer(ServiceRequest request)
        {
            if (requestTimer != null)
            {
                requestTimer.Stop();
            }
            TimeSpan ts = DateTime.Now - request.RequestDateTime;
            int timeoutInterval = settings.AppRingingTimeoutInterval - (int)ts.TotalMilliseconds;
            requestTimer = startEventTimer(Event.EventType.AppRingingTimeout, timeoutInterval);

        }

        public override void exit(Event e, IState nextState)
        {
            // The timer is stopped and cleared so that a timeout cannot arrive after the state has
            // been left.
            if (requestTimer != null)
            {
                requestTimer.Stop();
                requestTimer = null;
            }

            window.Close();
            if (log.IsInfoEnabled)
            {
                log.Info("RequestWindow Window Close");
            }
            appContext.stopSound();
        }
        public override IState handleEvent(Event e)
        {
            IState nextState = null;

            switch (e.Type)
            {
                case Event.EventType.UIAcceptCall:
                    if (log.IsInfoEnabled)
                    {
                        log.DebugFormat("Sending response from {0} to {1}, requestType={2} skill={3} requestType={4}"
                            , appContext.ContactID
                            , appContext.CurrentRequest.UserCid
                            , appContext.CurrentRequest.RequestType
                            , appContext.CurrentRequest.Skill
                            , "accept");
                    }
                    // A join_invitation is answered with a "join" message. Any other request type
                    // gets a "response"/"accept" message that carries the request type and skill.
                    ConciergeApp.Utility.DirectMessage response = null;
                    if (appContext.CurrentRequest.RequestType == "join_invitation")
                    {
                        response = ConciergeApp.Utility.DirectMessage.createOther(appContext.ContactID, "join");
                    }
                    else
                    {
                        response = ConciergeApp.Utility.DirectMessage.createResponse(appContext.ContactID, appContext.CurrentRequest.RequestType, appContext.CurrentRequest.Skill, "response", "accept");
                    }
                    // A failed send is only logged; the move to StartingConferenceState goes ahead
                    // either way.
                    try
                    {
                        appContext.Session.sendMessage(appContext.CurrentRequest.UserCid, response);
                    }
                    catch (Exception ex)
                    {
                        if (log.IsErrorEnabled)
                        {
                            log.ErrorFormat("Exception on Session.sendMessage(): {0}({1})", ex.GetType(), ex.Message);
                        }
                    }
                    nextState = new StartingConferenceState(this, appContext.CurrentRequest.UserCid);

                    break;
                case Event.EventType.UIRejectCall:
                    // On reject, only a join_invitation gets a cancel message; other requests get
                    // no reply before the move to standby.
                    if (appContext.CurrentRequest.RequestType == "join_invitation")
                    {
                        ConciergeApp.Utility.DirectMessage cancelMessage = ConciergeApp.Utility.DirectMessage.createResponse(appContext.ContactID, appContext.CurrentRequest.RequestType, new SkillInfo(""), "cancel", "");
                        try
                        {
                            appContext.Session.sendMessage(appContext.CurrentRequest.UserCid, cancelMessage);
                        }
                        catch (Exception ex)
                        {
                            if (log.IsErrorEnabled)
                            {
                                log.ErrorFormat("Send cancel message failed: {0}({1})", ex.GetType(), ex.Message);
                            }
                        }
                    }

                    nextState = new StandbyState(this);
                    break;
                case Event.EventType.SDKReceivedCall:
                    // A repeat call from the current requester is ignored. A call from a new user
                    // is queued once, and a second call from a user who is already queued is
                    // dropped.
                    SDKReceivedCallEvent invite = (SDKReceivedCallEvent)e;
                    // request from current user
                    if (invite.from == appContext.CurrentRequest.UserCid)
                    {
                        //NOP
                    }
                    // request from waiting user
                    else if (0 > findRequest(invite.from)) //同じIDがなければ
                    {
                        try
                        {
                            ServiceRequest request = new DirectMessageRequest(invite.from, invite.skill, appContext, invite.RequestDateTime, invite.requestType);
                            if (log.IsDebugEnabled)
                            {
                                log.DebugFormat("Add request from {0} to the queue.", invite.from);
                            }
                            requestQueue.Add(request);
                        }
                        catch (Exception ex)
                        {
                            if (log.IsWarnEnabled)
                            {
                                log.WarnFormat("did not create service request because illegal request comes. {0}", ex.Message);
                            }
                            break;
                        }
                    }

                    break;
                case Event.EventType.SDKReceivedCancelCall:
                    // current user canceled
                    SDKReceivedCancelCallEvent cancel = (SDKReceivedCancelCallEvent)e;

                    // When the current requester cancels, setupNextRequest chooses what follows.
                    // It returns null when a queued request took over, which keeps this state
                    // active.
                    if (cancel.from == appContext.CurrentRequest.UserCid)
                    {
                        if (log.IsDebugEnabled)
                        {
                            log.DebugFormat("Current user {0} canceled request.", cancel.from);
                        }
                        nextState = setupNextRequest();
                    }
                        // waiting user canceled
                    else
                    {
                        int cancelIndex = findRequest(cancel.from);
                        // A cancel from a user who is neither current nor queued is ignored.
                        if (0 > cancelIndex)
                        {
                            break;
                        }
                        if (log.IsDebugEnabled)
                        {
                            log.DebugFormat("Waiting user {0} canceled request", cancel.from);
                        }
                        requestQueue.RemoveAt(cancelIndex);
                    }
                    break;
                case Event.EventType.AppRingingTimeout:
                    if (log.IsInfoEnabled)
                    {
                        log.InfoFormat("AppRingingTimeout skill '{0}' from {1}", appContext.CurrentRequest.Skill, appContext.CurrentRequest.UserCid);
                    }

                    // The timeout goes straight to standby, and queued requests are not promoted
                    // on this path.
                    nextState = new StandbyState(this);
                    break;

                case Event.EventType.SDKContactPresenceChanged:

                    SDKContactPresenceChangedEvent presenceEvent = (SDKContactPresenceChangedEvent)e;

                    // current user is offline
                    if (presenceEvent.cid == appContext.CurrentRequest.UserCid)
                    {
                        // The current request is dropped only when the new presence no longer
                        // allows the request; other presence changes leave it ringing.
                        if (!appContext.CurrentRequest.IsRequestPossible(presenceEvent.presence))
                        {
                            if (log.IsDebugEnabled)
                            {
                                log.DebugFormat("Presence of current user {0} is changed to {1}.", presenceEvent.cid, presenceEvent.presence);
                            }
                            nextState = setupNextRequest();

                        }
                    }
                    else
                    {
                        int index = findRequest(presenceEvent.cid);
                        // A queued user whose presence no longer allows the request is removed
                        // from the queue.
                        if ((0 <= index) && (!requestQueue[index].IsRequestPossible(presenceEvent.presence)))
                        {
                            if (log.IsDebugEnabled)
                            {
                                log.DebugFormat("Presence of waiting user {0} is changed to {1}.", presenceEvent.cid, presenceEvent.presence);
                            }
                            requestQueue.RemoveAt(index);
                        }
                    }
                    // The base presence handling runs after any queue change, whatever the outcome
                    // above.
                    onContactPresenceChanged(e);

                    break;

                case Event.EventType.SDKSessionError:
                    // The ringing sound stops before onSessionError decides the next state.
                    appContext.stopSound();
                    nextState = onSessionError(e);
                    break;
                default:
                    nextState = base.handleEvent(e);
                    break;
            }
            return nextState;
        }

        /// <summary>
        /// Takes requests from the front of the queue and throws away those that have timed out,
        /// until one is still valid or the queue is empty. It returns null when a request was
        /// found, so the machine stays in this state with that request, and StandbyState otherwise.
        /// For example, with a queue of [A timed out, B valid], A is dropped, B becomes current,
        /// and the queue ends up empty.
        /// </summary>
        private IState setupNextRequest()
        {
            IState nextState = null;

            ServiceRequest nextRequest = null;
            // find next request from waiting queue
            while (requestQueue.Count > 0)
            {
                nextRequest = requestQueue[0];
                requestQueue.RemoveAt(0);

                if (nextRequest.IsTimeout())
                {
                    if (log.IsDebugEnabled)
                    {
                        log.DebugFormat("Next request: CID={0}, Skill={1}, DateTime={2}"
                            , nextRequest.UserCid, nextRequest.Skill, nextRequest.RequestDateTime.ToString());
                    }
                    nextRequest = null;
                }
                else
                {
                    if (log.IsDebugEnabled)
                    {
                        log.DebugFormat("Next request: CID={0}, Skill={1}"
                            , nextRequest.UserCid, nextRequest.Skill);
                    }
                    break;
                }
            }

            if (nextRequest == null)
            {
                // With no request left, the timer is stopped so that the old request's timeout
                // cannot fire during the move to standby.
                if (requestTimer != null)
                {
                    requestTimer.Stop();
                    requestTimer = null;
                }
                nextState = new StandbyState(this);
                if (log.IsDebugEnabled)
                {
                    log.DebugFormat("No more waiting request in the queue");
                }
            }

            // This is set even when nextRequest is null, so the current request is cleared on the
            // way to standby.
            appContext.CurrentRequest = nextRequest;

            if (nextRequest != null)
            {
                // The sound is stopped and played again so that ringing restarts for the new
                // requester.
                appContext.stopSound();
                appContext.playRingingSound();

                startRequestTimer(appContext.CurrentRequest);

                // The window is closed and opened again so that it shows the new request's type.
                if (window != null)
                {
                    window.Close();
                }
                window = new RequestWindow(appContext, appContext.CurrentRequest.RequestType);
                window.Show();
            }

            return nextState;

        }

        /// <summary>
        /// Returns the queue index of the request from cid, or -1 if that user has none queued.
        /// </summary>
        private int findRequest(string cid)
        {
            return requestQueue.FindIndex(x => (x.UserCid == cid));
        }
    }
}
