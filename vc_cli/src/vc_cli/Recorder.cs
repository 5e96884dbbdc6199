/*
 * Wraps a native recorder. The constructor allocates a native listener bound back to this object
 * and registers it. start and stop forward to the native recorder, and the native listener calls
 * the internal on methods, which turn native arguments into managed values and pass them to each
 * registered RecordListener. Listeners are kept in a list without duplicates. Dispose detaches and
 * frees the native listener and clears both pointers, while RecorderException carries the native
 * error text and code.
 */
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
        /// Returns the Exception.HResult value that the internal constructor set from the native
        /// error code.
        /// </summary>
        public int getHResult()
        {
            return HResult;
        }

        internal RecorderException(string message, int hResult) : base(message)
        {
            HResult = hResult;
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
        protected IList<RecordListener> m_listeners;

        /// <summary>
        /// Registers a native listener whose root points back at this recorder.
        /// </summary>
        internal unsafe Recorder(vc.Recorder* recorder)
        {
            m_vcRecorder = recorder;
            m_listeners = new List<RecordListener>();
            // Allocates raw native memory for the listener, then initialises the root inside it
            // with this Recorder so that native callbacks can reach the managed on methods.
            // setListener comes only after that initialisation.
            m_recorderListener = (RecordListenerImpl*)Module1.@new(8);
            Module1.InitRecorderRoot((RecorderRoot*)((byte*)m_recorderListener + 4), this);
            vc.Recorder.setListener(m_vcRecorder, m_recorderListener);
        }

        /// <summary>
        /// <para>English:Start recording.</para>
        /// <para>Japanese: 録画開始。</para>
        /// </summary>
        public unsafe void start(RecorderSourceType sourceType, EncodingAttribute encodingAttr, string fileName, bool autoRecord)
        {
            vc.Recorder.EncodingAttribute attr;
            // InitEncodingAttribute sets the file type and audio bit rate. The remaining fields
            // are then copied one by one, so values left at -1 by EncodingAttribute reach the
            // native side as they are.
            Module1.InitEncodingAttribute(&attr, (vc.Recorder.FileType)encodingAttr.fileType, encodingAttr.audioBitRate);
            attr.videoFrameSize.width = encodingAttr.videoFrameSize.width;
            attr.videoFrameSize.height = encodingAttr.videoFrameSize.height;
            attr.videoBitRate = encodingAttr.videoBitRate;
            attr.videoQualityVsSpeed = encodingAttr.videoQualityVsSpeed;
            attr.recordingLayout = (int)encodingAttr.recordingLayout;
            attr.videoSourceType = (vc.Recorder.VideoSourceType)encodingAttr.videoSourceType;
            attr.useHardwareEncoder = encodingAttr.useHardwareEncoder;
            // A null file name becomes an empty string. fixed pins the characters, so the pointer
            // stays valid for the whole native start call.
            fixed (char* name = fileName ?? "")
            {
                vc.Recorder.start(m_vcRecorder, (int)sourceType, &attr, name, autoRecord);
            }
        }

        /// <summary>
        /// <para>English:Stop recording.</para>
        /// <para>Japanese: 録画停止。</para>
        /// </summary>
        public unsafe void stop()
        {
            vc.Recorder.stop(m_vcRecorder);
        }

        /// <summary>
        /// The native callbacks convert their arguments and tell every listener, on a copy of the
        /// list so that a listener may remove itself.
        /// </summary>
        internal void onRecordingStarted()
        {
            foreach (RecordListener listener in new List<RecordListener>(m_listeners)) listener.onRecordingStarted();
        }

        internal unsafe void onRecordingCompleted(char* fileName)
        {
            // Copies the native null-terminated file name into a managed string once, before any
            // listener runs.
            string name = new string(fileName);
            foreach (RecordListener listener in new List<RecordListener>(m_listeners)) listener.onRecordingCompleted(name);
        }

        internal unsafe void onRecordingError(vc.RecorderException* ex)
        {
            // The message is read as a null-terminated string starting at the native exception
            // pointer, and the code comes from GetRecorderErrorCode.
            RecorderException error = new RecorderException(new string((char*)ex), Module1.GetRecorderErrorCode(ex));
            foreach (RecordListener listener in new List<RecordListener>(m_listeners)) listener.onRecordingError(error);
        }

        internal unsafe void onRecordingVideoFrameChanged(vc.Recorder.EncodingAttribute.Size* frameSize, vc.Recorder.VideoSourceType videoSourceType, bool frameMismatch)
        {
            // Reads two consecutive ints from the native size and passes the first as width and
            // the next as height.
            EncodingAttribute.Size size = new EncodingAttribute.Size(*(int*)frameSize, *(int*)((byte*)frameSize + 4));
            foreach (RecordListener listener in new List<RecordListener>(m_listeners)) listener.onRecordingVideoFrameChanged(size, (VideoSourceType)videoSourceType, frameMismatch);
        }

        /// <summary>
        /// Detaches and frees the native listener once; the native recorder belongs to the conference.
        /// </summary>
        unsafe private void ReleaseUnmanagedResources()
        {
            RecordListenerImpl* temp = m_recorderListener;
            if (null != temp)
            {
                // Detaching comes before DeleteRecordListener, so the native recorder no longer
                // holds the listener when its memory is freed. Nulling both pointers makes later
                // calls skip this block.
                vc.Recorder.setListener(m_vcRecorder, null);
                Module1.DeleteRecordListener(temp, 1);
                m_recorderListener = null;
                m_vcRecorder = null;
            }
        }

        /// <summary>
        /// <para>English:Add a recording Recorder's listener.</para>
        /// <para>Japanese: 録音レコーダーのリスナーを追加。</para>
        /// </summary>
        /// <param name="listener"><para>The recording Recorder's listener object.</para><para>録音レコーダーのリスナーオブジェクト。</para></param>
        public void addListener(RecordListener listener)
        {
            // Adding a listener that is already present does nothing, so each listener is notified
            // once per event.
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
            // Removing an absent listener does nothing. Because notifications iterate over a copy,
            // a removal made during a callback takes effect from the next event.
            if (m_listeners.Contains(listener))
            {
                m_listeners.Remove(listener);
            }
        }

        #region IDisposable_pattern
        private void ReleaseManagedResources()
        {
            ReleaseUnmanagedResources();
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            // Either path releases only the native listener and leaves the managed listener list
            // as it is.
            if (disposing)
            {
                ReleaseUnmanagedResources();
            }
            else
            {
                ReleaseUnmanagedResources();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

    }
}
