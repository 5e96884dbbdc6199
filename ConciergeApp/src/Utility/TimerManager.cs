using System;
using System.Collections.Generic;
using System.Windows.Threading;
using log4net;
using System.Windows;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("ConciergeApp.Tests")]

namespace ConciergeApp.Utility
{
    /// <summary>
    /// タイマー共通処理クラス
    /// </summary>
    class TimerManager
    {
        /// <summary>
        /// All state is static, so timers are shared across the whole application and run on the
        /// thread that created them.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(TimerManager));

        /// <summary>
        /// タイマー格納変数(複数タイマー)
        /// </summary>
        private static Dictionary<TimerType, DispatcherTimer> timers = new Dictionary<TimerType, DispatcherTimer>();

        /// <summary>
        /// タイマー格納変数(キー付き複数タイマー)
        /// </summary>
        private static Dictionary<TimerType, Dictionary<string, DispatcherTimer>> timersWithKey = new Dictionary<TimerType, Dictionary<string, DispatcherTimer>>();

        /// <summary>
        /// タイマー開始
        /// </summary>
        /// <param name="type">タイマー種別</param>
        /// <param name="key">キー。複数個起動タイマー用</param>
        /// <param name="intervalMs">タイマー起動間隔（ミリ秒）</param>
        /// <param name="handler">タイマー起動処理メソッド</param>
        public static void startTimerWithKey(TimerType type, String key, Int32 intervalMs, EventHandler handler)
        {
            if (log.IsInfoEnabled)
            {
                log.InfoFormat("Start timer of {0}, {1}", type.ToString(), key);
            }

            // The new timer is running before any older timer under the same type and key is
            // stopped and dropped.
            DispatcherTimer timer = start(type, intervalMs, handler);
            Dictionary<String, DispatcherTimer> createdTimers = null;

            if (timersWithKey.ContainsKey(type))
            {
                // タイマー種別の要素を削除する
                createdTimers = timersWithKey[type];
                timersWithKey.Remove(type);
            }

            if (createdTimers == null)
            {
                createdTimers = new Dictionary<String, DispatcherTimer>();
            }

            if (createdTimers.ContainsKey(key))
            {
                // The replaced timer is stopped before it is removed.
                createdTimers[key].Stop();
                createdTimers.Remove(key);
            }

            // タイマー種別の要素を再追加する
            createdTimers.Add(key, timer);
            // Removed and re-added so the type maps to the same updated inner dictionary.
            timersWithKey.Add(type, createdTimers);
        }

        /// <summary>
        /// タイマー開始
        /// </summary>
        /// <param name="type">タイマー種別</param>
        /// <param name="intervalMs">タイマー起動間隔（ミリ秒）</param>
        /// <param name="handler">タイマー起動処理メソッド</param>
        public static void startTimer(TimerType type, Int32 intervalMs, EventHandler handler)
        {
            if (log.IsInfoEnabled)
            {
                log.InfoFormat("Start timer of {0}", type.ToString());
            }

            DispatcherTimer timer = start(type, intervalMs, handler);

            // As with keyed timers, an older timer of this type is stopped and replaced.
            if (timers.ContainsKey(type))
            {
                // タイマー種別の要素を削除する
                timers[type].Stop();
                timers.Remove(type);
            }

            timers.Add(type, timer);
        }

        /// <summary>
        /// タイマー停止（キー付き複数タイマー）
        /// </summary>
        /// <param name="type">タイマー種別</param> 
        /// <param name="key">キー</param> 
        public static void stopTimerWithKey(TimerType type, String key)
        {
            if (log.IsInfoEnabled)
            {
                log.InfoFormat("Stop timer of {0}, {1}", type.ToString(), key);
            }

            if (timersWithKey.ContainsKey(type))
            {
                Dictionary<String, DispatcherTimer> keyedTimers = timersWithKey[type];
                if (keyedTimers != null)
                {
                    // Iterates over a copy because entries are removed from keyedTimers inside the loop.
                    Dictionary<String, DispatcherTimer> keyedTimersCopy = new Dictionary<String, DispatcherTimer>(keyedTimers);
                    foreach (KeyValuePair<String, DispatcherTimer> timer in keyedTimersCopy)
                    {
                        if (key == timer.Key)
                        {
                            timer.Value.Stop();
                            keyedTimers.Remove(timer.Key);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// タイマー停止
        /// </summary> 
        /// <param name="type">タイマー種別</param> 
        public static void stopTimer(TimerType type)
        {
            if (log.IsInfoEnabled)
            {
                log.InfoFormat("Stop timer of {0}", type.ToString());
            }

            // Stops both the plain timer and every keyed timer of this type.
            if (timers.ContainsKey(type))
            {
                timers[type].Stop();
                timers.Remove(type);
            }

            if (timersWithKey.ContainsKey(type))
            {
                Dictionary<String, DispatcherTimer> keyedTimers = timersWithKey[type];
                if (keyedTimers != null)
                {
                    foreach (KeyValuePair<String, DispatcherTimer> timer in keyedTimers)
                    {
                        timer.Value.Stop();
                    }
                    timersWithKey.Remove(type);
                }
            }
        }

        /// <summary> 
        /// タイマー起動
        /// </summary> 
        /// <param name="type">タイマー種類</param> 
        /// <param name="intervalMs">タイマー起動間隔（ミリ秒）</param> 
        /// <param name="handler">タイマー起動処理メソッド</param> 
        private static DispatcherTimer start(TimerType type, Int32 intervalMs, EventHandler handler)
        {
            DispatcherTimer timer = new DispatcherTimer();
            timer.Tick += handler;
            // Example: 1500 ms gives 15,000,000 ticks of 100 ns; a zero or negative interval makes
            // the timer tick immediately or throws.
            timer.Interval = new TimeSpan(intervalMs * TimeSpan.TicksPerMillisecond);
            timer.Start();
            return timer;
        }
    }
}
