/*
 * Owns one native conference listener through a raw pointer and frees it on disposal. The pointer
 * is public and starts null, so the native listener must be assigned to it from outside before
 * Dispose has anything to free. Release runs at most once, because the pointer is cleared
 * afterwards and a null pointer skips the work.
 */
using System;

namespace vc_cli
{
    /// <summary>
    /// <para>English:Class for management of the conference listener links.</para>
    /// <para>Japanese:会議リスナーリンク管理のためのクラス。</para>
    /// </summary>
    internal class ConferenceListenerLink : IDisposable
    {
        unsafe public VCConferenceListener* m_VCConferenceListener;

        public unsafe ConferenceListenerLink()
        {
            m_VCConferenceListener = null;
        }

        #region IDisposable pattern
        /// <summary>
        /// <para>English:Method of object release.</para>
        /// <para>Japanese:オブジェクト解放のメソッド。</para>
        /// </summary>
        private void ReleaseManagedResources()
        {
		    ReleaseUnmanagedResources();
        }
        /// <summary>
        /// <para>English:Method of unmanaged object release.</para>
        /// 
        /// <para>Japanese:管理外オブジェクトの解放のメソッド。</para>
        /// </summary>
        unsafe private void ReleaseUnmanagedResources()
        {
            // The local copy makes the null test and both native calls use the same pointer value.
            // Clearing the field afterwards turns a second Dispose into a no-op.
            VCConferenceListener* temp = m_VCConferenceListener;
            if (null != temp)
            {
                Module1.vcc_deleteConferenceListener(temp);
                Module1.delete(temp);
                m_VCConferenceListener = null;
            }
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            // Both branches do the same unmanaged release, since the pointer is the only state
            // this class holds.
            if (disposing)
            {
                ReleaseUnmanagedResources();
            }
            else
            {
                ReleaseUnmanagedResources();
            }
        }
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
