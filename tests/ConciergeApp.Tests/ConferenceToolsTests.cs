using System;
using System.Windows.Threading;
using ConciergeApp.Utility;
using Xunit;

namespace ConciergeApp.Tests
{
    /// <summary>
    /// The join invitation timers (one per invited colleague) kept by TimerManager.
    /// </summary>
    public class ConferenceToolsTests
    {
        /// <summary>
        /// Runs the dispatcher, so the timers tick, until the condition holds (at most 10 s).
        /// </summary>
        private static void runDispatcherUntil(Func<bool> done)
        {
            DispatcherFrame frame = new DispatcherFrame();
            DateTime deadline = DateTime.Now.AddSeconds(10);
            DispatcherTimer check = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(10) };
            check.Tick += (s, e) => { if (done() || DateTime.Now > deadline) { check.Stop(); frame.Continue = false; } };
            check.Start();
            Dispatcher.PushFrame(frame);
        }

        // Each handler keeps the timer that ticked it (the sender). Whether a stopped timer still
        // runs is read from IsEnabled: counting ticks is not exact, since a tick queued before the
        // stop may still arrive.
        [Fact]
        public void StoppingOneInvitationLeavesTheOtherRunningUntilTheTypeStops()
        {
            DispatcherTimer timerA = null, timerB = null;
            TimerManager.startTimerWithKey(TimerType.JoinInvitation, "cid-a", 20, (s, e) => timerA = (DispatcherTimer)s);
            TimerManager.startTimerWithKey(TimerType.JoinInvitation, "cid-b", 20, (s, e) => timerB = (DispatcherTimer)s);
            runDispatcherUntil(() => timerA != null && timerB != null);
            Assert.NotSame(timerA, timerB);
            Assert.True(timerA.IsEnabled && timerB.IsEnabled);

            TimerManager.stopTimerWithKey(TimerType.JoinInvitation, "cid-a");
            Assert.False(timerA.IsEnabled);
            Assert.True(timerB.IsEnabled);

            TimerManager.stopTimer(TimerType.JoinInvitation);
            Assert.False(timerB.IsEnabled);
        }

        [Fact]
        public void StopTimerStopsThePlainTimerOfTheType()
        {
            DispatcherTimer timer = null;
            TimerManager.startTimer(TimerType.JoinInvitation, 20, (s, e) => timer = (DispatcherTimer)s);
            runDispatcherUntil(() => timer != null);
            Assert.True(timer.IsEnabled);

            TimerManager.stopTimer(TimerType.JoinInvitation);
            Assert.False(timer.IsEnabled);

            // Stopping a key that was never started does nothing.
            TimerManager.stopTimerWithKey(TimerType.JoinInvitation, "never-started");
        }

        [Fact]
        public void StartingATimerAgainStopsTheOneItReplaces()
        {
            DispatcherTimer plain = null, keyed = null;
            TimerManager.startTimer(TimerType.JoinInvitation, 20, (s, e) => plain = (DispatcherTimer)s);
            TimerManager.startTimerWithKey(TimerType.JoinInvitation, "cid-a", 20, (s, e) => keyed = (DispatcherTimer)s);
            runDispatcherUntil(() => plain != null && keyed != null);

            TimerManager.startTimer(TimerType.JoinInvitation, 20, (s, e) => { });
            TimerManager.startTimerWithKey(TimerType.JoinInvitation, "cid-a", 20, (s, e) => { });
            Assert.False(plain.IsEnabled);
            Assert.False(keyed.IsEnabled);
            TimerManager.stopTimer(TimerType.JoinInvitation);
        }
    }
}
