using System;
using System.Collections.Generic;

namespace vc_cli
{
    /// <summary>
    /// <para>English:HResult.</para>
    /// <para>Japanese:HResult。</para>
    /// </summary>
    public class RecorderException : VCException
    {
        /// <summary>
        /// Exposes the HResult inherited from Exception.
        /// </summary>
        public int getHResult()
        {
            return HResult;
        }
    }

    /// <summary>
    /// <para>English:Information management during recording.</para>
    /// <para>Japanese: 記録中の情報管理。</para>
    /// </summary>
    public partial class Recorder : IDisposable
    {
        protected unsafe vc.Recorder* m_vcRecorder;
        protected unsafe RecordListenerImpl* m_recorderListener;
        /// <summary>
        /// Holds each listener at most once; membership is decided by the listener's Equals.
        /// </summary>
        protected IList<RecordListener> m_listeners;

        /// <summary>
        /// <para>English:Add a recording Recorder's listener.</para>
        /// <para>Japanese: 録音レコーダーのリスナーを追加。</para>
        /// </summary>
        /// <param name="listener"><para>The recording Recorder's listener object.</para><para>録音レコーダーのリスナーオブジェクト。</para></param>
        public void addListener(RecordListener listener)
        {
            // Adding a listener that is already present is ignored, so it is never notified twice.
            if (!m_listeners.Contains(listener))
            {
                m_listeners.Add(listener);
            }
        }

        /// <summary>
        /// <para>English:Remove a recording Recorder's listener.</para>
        /// <para>Japanese: 録音レコーダーのリスナーを削除。</para>
        /// </summary>
        /// <param name="listener"><para>The recording Recorder's listener object.</para><para>録音レコーダーのリスナーオブジェクト。</para></param>
        public void removeListener(RecordListener listener)
        {
            // Removing a listener that is not present is ignored.
            if (m_listeners.Contains(listener))
            {
                m_listeners.Remove(listener);
            }
        }

        #region IDisposable_pattern
        private void ReleaseManagedResources()
        {
            ReleaseUnManageResources();
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            // Both paths release the same native resources, so disposal and finalization behave
            // alike.
            if (disposing)
            {
                ReleaseUnManageResources();
            }
            else
            {
                ReleaseUnManageResources();
            }
        }
        public void Dispose()
        {
            // Suppressing finalization after release keeps the native recorder from being released
            // twice.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

    }
}
