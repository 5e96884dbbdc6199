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
        /// Runs the dispatcher, so the timers tick, for the given time. After a stop it runs
        /// briefly first, since a tick already queued may still arrive.
        /// </summary>
        private static void runDispatcher(int ms)
        {
            DispatcherFrame frame = new DispatcherFrame();
            DispatcherTimer stop = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(ms) };
            stop.Tick += (s, e) => { stop.Stop(); frame.Continue = false; };
            stop.Start();
            Dispatcher.PushFrame(frame);
        }

        [Fact]
        public void StoppingOneInvitationLeavesTheOtherRunningUntilTheTypeStops()
        {
            int ticksA = 0, ticksB = 0;
            TimerManager.startTimerWithKey(TimerType.JoinInvitation, "cid-a", 20, (s, e) => ticksA++);
            TimerManager.startTimerWithKey(TimerType.JoinInvitation, "cid-b", 20, (s, e) => ticksB++);
            runDispatcher(300);
            Assert.True(ticksA > 0 && ticksB > 0);

            TimerManager.stopTimerWithKey(TimerType.JoinInvitation, "cid-a");
            runDispatcher(50);
            int stoppedA = ticksA, runningB = ticksB;
            runDispatcher(300);
            Assert.Equal(stoppedA, ticksA);
            Assert.True(ticksB > runningB);

            TimerManager.stopTimer(TimerType.JoinInvitation);
            runDispatcher(50);
            int stoppedB = ticksB;
            runDispatcher(300);
            Assert.Equal(stoppedB, ticksB);
        }

        [Fact]
        public void StopTimerStopsThePlainTimerOfTheType()
        {
            int ticks = 0;
            TimerManager.startTimer(TimerType.JoinInvitation, 20, (s, e) => ticks++);
            runDispatcher(300);
            Assert.True(ticks > 0);

            TimerManager.stopTimer(TimerType.JoinInvitation);
            runDispatcher(50);
            int stopped = ticks;
            runDispatcher(300);
            Assert.Equal(stopped, ticks);

            // Stopping a key that was never started does nothing.
            TimerManager.stopTimerWithKey(TimerType.JoinInvitation, "never-started");
        }
    }
}
