/*
 * Holds the application's current state and runs every event on the dispatcher of the thread that
 * built the machine. When a state's handleEvent returns a new state, the machine calls exit on the
 * old state and entry on the new one. triggerEvent can be called from any thread: it posts to the
 * dispatcher, where events enter a first-in first-out queue that is drained one event at a time.
 * While Suspended is true, events stay queued, and setting the flag posts a drain so that they
 * resume once it is false. start must be called after construction to enter InitialState, which
 * raises Initialized and leads to LogoutState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using log4net;

namespace ConciergeApp.States
{
    /// <summary>
    /// ConciergeApp for S全般における状態保持、遷移を行うStateMachine
    /// オブジェクトの複数スレッドからの参照を考慮し、UIDispatcher上での処理を行う
    /// </summary>
    public class StateMachine
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(StateMachine));

        protected bool suspended;
        protected IState currentState;
        protected Dispatcher uiDispatcher;
        protected IAppContext appContext;
        protected object mSuspendedLock = new object();
        protected Queue<Event> eventQueue = new Queue<Event>();

        public StateMachine(IAppContext appContext)
        {
            this.appContext = appContext;
            // The machine registers itself on the context so that states and other code can reach
            // it through appContext.
            appContext.StateMachine = this;

            // get current dispatcher
            uiDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

            // Start with the first state
            currentState = new InitialState(appContext);
        }

        public void start()
        {
            // InitialState is entered with no event and no previous state.
            currentState.entry(null, null);
        }

        public void triggerEvent(Event e)
        {
            // Presence-change events are left out of the debug log here and in handleEvent.
            SDKContactPresenceChangedEvent ev = e as SDKContactPresenceChangedEvent;
            if (ev == null)
            {
                if (log.IsDebugEnabled)
                {
                    log.DebugFormat("triggerEvent({0})", e);
                }
            }
            uiDispatcher.BeginInvoke(new Action<Event>(handleEvent), e);
        }

        /// <summary>
        /// A null event, posted by the Suspended setter, only drains the queue. Suspended is
        /// checked before each dequeue, so if a handler suspends the machine, the remaining events
        /// stay queued until it is resumed.
        /// </summary>
        protected void handleEvent(Event e)
        {
            if (e != null)
            {
                eventQueue.Enqueue(e);
            }
            while (0 < eventQueue.Count)
            {
                if (suspended)
                {
                    return;
                }
                e = eventQueue.Dequeue();
                SDKContactPresenceChangedEvent ev = e as SDKContactPresenceChangedEvent;
                if (ev == null)
                {
                    if (log.IsDebugEnabled)
                    {
                        log.DebugFormat("in  handleEvent({0}) at {1} state suspended:{2}", e, currentState, suspended);
                    }
                }

                IState nextState = currentState.handleEvent(e);
                if (nextState != null)
                {
                    if (log.IsDebugEnabled)
                    {
                        log.DebugFormat("State is changing to {0}", nextState);
                    }
                    IState prevState = currentState;
                    // exit runs while the old state is still current. The new state's entry then
                    // receives the triggering event and the old state, which LogoutState uses to
                    // detect a start from InitialState.
                    currentState.exit(e, nextState);

                    currentState = nextState;//遷移先のentry情報にも現在の値を入れる
                    currentState.entry(e, prevState);
                }
                if (ev == null)
                {
                    if (log.IsDebugEnabled)
                    {
                        log.DebugFormat("out handleEvent({0})", e);
                    }
                }
            }
        }
        /// <summary>
        /// STATEの取得
        /// 直近の状態なので、handleEvent中の状態は遷移後の状態になる
        /// </summary>
        /// <returns></returns>
        public IState getCurrentState()
        {
            return currentState;
        }

        /// <summary>
        /// Rebuilds the queue without any events of the given type, and keeps the remaining events
        /// in their original order.
        /// </summary>
        public void DeleteQueuingEvent(Event.EventType deleteEventType)
        {
            // イベントの中に削除対象があるものを削除する
            Queue<Event> newQueue = new Queue<Event>();
            foreach (Event unhandledEvent in eventQueue)
            {
                if (unhandledEvent.Type != deleteEventType)
                {
                    newQueue.Enqueue(unhandledEvent);
                }
                else
                {
                    if (log.IsDebugEnabled)
                    {
                        log.DebugFormat("DeleteQueuingEvent({0})", unhandledEvent.ToString());
                    }
                }
            }
            eventQueue.Clear();
            foreach (Event unhandledEvent in newQueue)
            {
                eventQueue.Enqueue(unhandledEvent);
            }
        }

        public bool Suspended
        {
            set
            {
                lock (mSuspendedLock)
                {
                    if (log.IsDebugEnabled)
                    {
                        log.DebugFormat("suspended {0} -> {1}", suspended, value);
                    }
                    suspended = value;
                }
                // A drain is posted whichever value is set; when the value is true, that drain
                // returns before handling anything.
                uiDispatcher.BeginInvoke(new Action(() => { this.handleEvent(null); }));
            }
            get
            {
                return suspended;
            }
        }

        /// <summary>
        /// Built with no previous state and given the context directly. Its entry asks the context
        /// to raise Initialized, and handling that event moves the machine to LogoutState.
        /// </summary>
        public class InitialState : State
        {
            public InitialState(IAppContext appContext)
                : base(StateType.Initial, null)
            {
                this.appContext = appContext;
            }
            public override void entry(Event e, IState previousState)
            {
                appContext.triggerEvent(Event.EventType.Initialized);
            }
            public override void exit(Event e, IState nextState)
            {
            }

            public override IState handleEvent(Event e)
            {
                IState nextState = null;

                switch (e.Type)
                {
                    case Event.EventType.Initialized:
                        nextState = new LogoutState(this);
                        break;
                    default:
                        nextState = base.handleEvent(e);
                        break;
                }
                return nextState;
            }
        }
    }
}
