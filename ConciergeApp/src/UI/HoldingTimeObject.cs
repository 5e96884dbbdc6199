/*
 * Shows how long something has been held as an "mm:ss" string in the HoldTime dependency property,
 * which a WPF binding can observe. Initialize resets it to "00:00" and creates a half-second
 * dispatcher timer, Start records the start moment and runs the timer, and each tick rewrites the
 * string from the elapsed time.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Controls;
using System.Windows.Threading;

namespace ConciergeApp.UI
{
	public class HoldingTimeObject : DependencyObject
	{
		public static DependencyProperty HoldTimeProperty =
			DependencyProperty.Register("HoldTime",
                                        typeof(string),
                                        typeof(HoldingTimeObject),
										new UIPropertyMetadata(
                                            null,
                                            (d, e) =>
                                            {
                                                // Copies each new HoldTime value into
                                                // mHoldTimeString so the CLR getter returns what
                                                // SetValue last stored.
                                                string newValue = e.NewValue as string;
                                                HoldingTimeObject holdingTimeObject = d as HoldingTimeObject;
                                                holdingTimeObject.mHoldTimeString = newValue;
                                            }));

        public string HoldTime
        {
            get { return mHoldTimeString; }
            set { mHoldTimeString = value; }
        }

        public void Initialize()
        {
            mHoldTimeString = "00:00";
            SetValue(HoldTimeProperty, mHoldTimeString);

            // Initialize must run before Start, which uses this timer; after End sets it to null,
            // Start needs another Initialize.
            mDispatcherTimer = new DispatcherTimer(DispatcherPriority.Normal);
            mDispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            mDispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
        }

        public void Start()
        {
            mStartTime = DateTime.Now;
            mDispatcherTimer.Start();
        }

        public void End()
        {
            if (mDispatcherTimer != null)
            {
                mDispatcherTimer.Stop();
                mDispatcherTimer = null;
            }
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            DateTime currentTime = DateTime.Now;

            TimeSpan elapsedTime = currentTime - mStartTime;
            // TotalMinutes is truncated and not wrapped at 60, so 75 minutes 3 seconds shows as
            // "75:03".
            int minutes = (int)elapsedTime.TotalMinutes;
            int seconds =  elapsedTime.Seconds;

            string strTime = String.Format("{0:00}:{1:00}", minutes, seconds);
            SetValue(HoldTimeProperty, strTime);
        }

        private DispatcherTimer mDispatcherTimer;
        private DateTime mStartTime;
        private String mHoldTimeString = "00:00";
	}
}
