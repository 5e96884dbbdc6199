/*
 * Bundles the recording settings that Recorder.start copies into the native encoding attribute.
 * Only the file type is required; every other field starts with a default.
 */
namespace vc_cli
{
    /// <summary>
    /// <para>English:Information to be set during recording.</para>
    /// <para>Japanese: 記録中に設定される情報。</para>
    /// </summary>
    public class EncodingAttribute
    {
        public RecorderFileType fileType;
        public int audioBitRate;
        public Size videoFrameSize;
        public int videoBitRate;
        public int videoQualityVsSpeed;
        public RecordingLayout recordingLayout;
        public VideoSourceType videoSourceType;
        public bool useHardwareEncoder;
        public string otherParticipantCid;

        public EncodingAttribute(RecorderFileType fileType)
        {
            this.fileType = fileType;
            // Bit rates, quality-vs-speed and both frame dimensions default to -1, and
            // Recorder.start passes them to the native side unchanged.
            this.audioBitRate = -1;
            this.videoFrameSize = new Size();
            this.videoBitRate = -1;
            this.videoQualityVsSpeed = -1;
            this.recordingLayout = RecordingLayout.PinP;
            this.videoSourceType = VideoSourceType.Normal;
            this.useHardwareEncoder = false;
            this.otherParticipantCid = "";
        }
        public class Size
        {
            public Size(int width, int height)
            {
                this.width = width;
                this.height = height;
            }

            /// <summary>
            /// The parameterless Size keeps width and height at their -1 initialisers.
            /// </summary>
            public Size()
            {
            }

            public int width = -1;
            public int height = -1;
        }
    }
}
