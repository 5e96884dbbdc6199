/*
 * Owns one native message handler through a public raw pointer that starts null and must be
 * assigned from outside. On disposal, vcc_deleteMessageHandler runs first and delete then frees
 * the handler.
 */
using System;

namespace vc_cli
{
    /// <summary>
    /// <para>English:Class for management of the Link message handler.</para>
    /// <para>Japanese: リンクメッセージハンドラの管理のためのクラス。</para>
    /// </summary>
    internal class MessageHandlerLink : IDisposable
    {
        unsafe public LocalMessageHandler* m_VCMessageHandler;
        public unsafe MessageHandlerLink()
        {
                m_VCMessageHandler = null;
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
	        // The local copy keeps the test and both native calls on one pointer value. Nulling
	        // the field makes repeated Dispose calls skip the block.
	        LocalMessageHandler* temp = m_VCMessageHandler;
	        if (null != temp ) {
		        vc_cli.Module1.vcc_deleteMessageHandler(temp);
		        vc_cli.Module1.delete(temp);
                m_VCMessageHandler = null;
	        }
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            // Both branches release the same native handler, because the pointer is the only state
            // held.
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
