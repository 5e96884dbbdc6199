/*
 * Waits until an empty ApplicationIdle-priority action runs, letting higher-priority work like
 * rendering finish first.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace ConciergeApp.UI.Helper
{
	class UIThreadHelper
	{
		public static void WaitRenderFinish()
		{
			System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new System.Action(() => { })).Wait();
		}
	}
}
