using vc_cli;

namespace ConciergeApp.Utility
{
    /// <summary>
    /// Delegates every call to the wrapped conference recorder, in the shape of ConferenceWrapper.
    /// </summary>
    public class RecorderWrapper : IRecorder
    {
        /// <summary>
        /// The wrapper adds no state or checks of its own, so a null recorder fails only at the
        /// first call.
        /// </summary>
        private Recorder innerRecorder;

        public RecorderWrapper(Recorder recorder)
        {
            innerRecorder = recorder;
        }

        public void start(RecorderSourceType sourceType, EncodingAttribute encodingAttr, string fileName, bool autoRecord)
        {
            innerRecorder.start(sourceType, encodingAttr, fileName, autoRecord);
        }

        public void stop()
        {
            innerRecorder.stop();
        }

        public void addListener(RecordListener listener)
        {
            innerRecorder.addListener(listener);
        }

        public void removeListener(RecordListener listener)
        {
            innerRecorder.removeListener(listener);
        }
    }
}
