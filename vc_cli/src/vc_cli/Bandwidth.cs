using System;

namespace vc_cli
{
    /// <summary>
    /// <para>English:a content class for bandwidth.</para>
    /// <para>Japanese:帯域幅の内容クラス。</para>
    /// </summary>
    public class Bandwidth : IDisposable
    {
	    /// <summary>
	    /// Available figures are signed int while actual figures are uint. Mixed int and uint
	    /// arithmetic in C# widens to long, so an available figure of 500 minus an actual figure of
	    /// 800 gives -300 as a long.
	    /// </summary>
	    private int availSendBw;
	    private uint actualSendBwVideo;
	    private uint actualSendBwAudio;
	    private uint actualSendBwApplication;
	    private uint actualSendBwMax;
	    private int availRecvBw;
	    private uint actualRecvBwVideo;
	    private uint actualRecvBwAudio;
	    private uint actualRecvBwApplication;
	    private uint actualRecvBwMax;
	    /// <summary>
	    /// Round-trip times are long and are stored exactly as passed; nothing here converts their
	    /// unit.
	    /// </summary>
	    private long mediaRttVideo;
	    private long mediaRttAudio;
	    private long mediaRttApplication;

        /// <summary>
        /// <para>English:constructor.</para>
        /// <para>Japanese:コンストラクタ 。</para>
        /// </summary>
        /// <param name="availSendBw">
        /// <para>English:Available Send Bandwidth.</para>
        /// <para>Japanese: 送信可能帯域幅 。</para>
        /// </param>
        /// <param name="actualSendBwVideo">
        /// <para>English:Actual Send Bandwidth (video).</para>
        /// <para>Japanese: 実際の送信帯域幅(ビデオ)。</para>
        /// </param>
        /// <param name="actualSendBwAudio">
        /// <para>English:Actual Send Bandwidth (audio).</para>
        /// <para>Japanese: 実際の送信帯域幅(オーディオ)。</para>
        /// </param>
        /// <param name="actualSendBwApplication">
        /// <para>English:Actual Send Bandwidth (Application).</para>
        /// <para>Japanese: 実際の送信帯域幅(アプリケーション)。</para>
        /// </param>
        /// <param name="actualSendBwMax">
        /// <para>English:Actual Send Bandwidth (Maximum).</para>
        /// <para>Japanese: 実際の送信帯域幅(最大)。</para>
        /// </param>
        /// <param name="availRecvBw">
        /// <para>English:Available Recv Bandwidth.</para>
        /// <para>Japanese: 受信可能帯域幅 。</para>
        /// </param>
        /// <param name="actualRecvBwVideo">
        /// <para>English:Actual Receive Bandwidth (video).</para>
        /// <para>Japanese: 実受信帯域幅(ビデオ)。</para>
        /// </param>
        /// <param name="actualRecvBwAudio">
        /// <para>English:Actual Receive Bandwidth (audio).</para>
        /// <para>Japanese:  実受信帯域幅(オーディオ)。</para>
        /// </param>
        /// <param name="actualRecvBwApplication">
        /// <para>English:Actual Receive Bandwidth (Application).</para>
        /// <para>Japanese: 実受信帯域幅(アプリケーション)。</para>
        /// </param>
        /// <param name="actualRecvBwMax">
        /// <para>English:Actual Receive Bandwidth (Maximum).</para><para>
        /// Japanese:  実受信帯域幅(最大)。</para>
        /// </param>
        /// <param name="mediaRttVideo">
        /// <para>English:Media RTT (video).</para>
        /// <para>Japanese: RTT複合メディア(ビデオ) 。</para>
        /// </param>
        /// <param name="mediaRttAudio">
        /// <para>English:Media RTT (audio).</para>
        /// <para>Japanese: RTT複合メディア(オーディオ) 。</para>
        /// </param>
        /// <param name="mediaRttApplication">
        /// <para>English:Media RTT (Application).</para>
        /// <para>Japanese: RTT複合メディア(アプリケーション) 。</para>
        /// </param>
        public Bandwidth(int availSendBw, uint actualSendBwVideo, uint actualSendBwAudio,
            uint actualSendBwApplication, uint actualSendBwMax, int availRecvBw, uint actualRecvBwVideo,
            uint actualRecvBwAudio, uint actualRecvBwApplication, uint actualRecvBwMax,
            long mediaRttVideo, long mediaRttAudio, long mediaRttApplication)
	    {
	        // An immutable snapshot: every field is set only here and no setter exists. Most
	        // parameters are adjacent uints, so two swapped arguments still compile and go
	        // unnoticed; keep to the send, receive, RTT order of the signature.
	        this.availSendBw = availSendBw;
	        this.actualSendBwVideo = actualSendBwVideo;
	        this.actualSendBwAudio = actualSendBwAudio;
	        this.actualSendBwApplication = actualSendBwApplication;
	        this.actualSendBwMax = actualSendBwMax;
	        this.availRecvBw = availRecvBw;
	        this.actualRecvBwVideo = actualRecvBwVideo;
	        this.actualRecvBwAudio = actualRecvBwAudio;
	        this.actualRecvBwApplication = actualRecvBwApplication;
	        this.actualRecvBwMax = actualRecvBwMax;
	        this.mediaRttVideo = mediaRttVideo;
	        this.mediaRttAudio = mediaRttAudio;
	        this.mediaRttApplication = mediaRttApplication;
	    }

        /// <summary>
        /// <para>English:Acquisition of actual receive bandwidth (Application).</para>
        /// <para>Japanese:実受信帯域幅(アプリケーション)取得。</para>
        /// </summary>
        public uint getActualRecvBwApplication()
        {
            return actualRecvBwApplication;
        }

        /// <summary>
        /// <para>English:Acquisition of actual receive bandwidth (audio).</para>
        /// <para>Japanese:実受信帯域幅(オーディオ)取得。</para>
        /// </summary>
        public uint getActualRecvBwAudio()
        {
            return actualRecvBwAudio;
        }

        /// <summary>
        /// <para>English:Acquisition of actual receive bandwidth (Maximum).</para>
        /// <para>Japanese:実受信帯域幅(最大)取得。</para>
        /// </summary>
        public uint getActualRecvBwMax()
        {
            // Stored exactly as passed, not derived from the video, audio and application figures,
            // so it need not equal their sum or their largest value.
            return actualRecvBwMax;
        }

        /// <summary>
        /// <para>English:Acquisition of actual receive bandwidth (video).</para>
        /// <para>Japanese:実受信帯域幅(ビデオ)取得。</para>
        /// </summary>
        public uint getActualRecvBwVideo()
        {
            return actualRecvBwVideo;
        }

        /// <summary>
        /// <para>English:Acquisition of actual send bandwidth (Application).</para>
        /// <para>Japanese:実際の送信帯域幅(アプリケーション)取得。</para>
        /// </summary>
        public uint getActualSendBwApplication()
        {
            return actualSendBwApplication;
        }

        /// <summary>
        /// <para>English:Acquisition of actual send bandwidth (audio).</para>
        /// <para>Japanese:実際の送信帯域幅(オーディオ)取得。</para>
        /// </summary>
        public uint getActualSendBwAudio()
        {
            return actualSendBwAudio;
        }

        /// <summary>
        /// <para>English:Acquisition of actual send bandwidth (Maximum).</para>
        /// <para>Japanese:実際の送信帯域幅(最大)取得。</para>
        /// </summary>
        public uint getActualSendBwMax()
        {
            // Stored exactly as passed, not derived from the video, audio and application figures,
            // so it need not equal their sum or their largest value.
            return actualSendBwMax;
        }

        /// <summary>
        /// <para>English:Acquisition of actual send bandwidth (video).</para>
        /// <para>Japanese:実際の送信帯域幅(ビデオ)取得。</para>
        /// </summary>
        public uint getActualSendBwVideo()
        {
            return actualSendBwVideo;
        }

        /// <summary>
        /// <para>English:Acquisition of available receive bandwidth.</para>
        /// <para>Japanese:受信可能帯域幅取得。</para>
        /// </summary>
        public int getAvailRecvBw()
        {
            // Returned as signed int, unlike the uint actual figures.
            return availRecvBw;
        }

        /// <summary>
        /// <para>English:Acquisition of available send bandwidth.</para>
        /// <para>Japanese:送信可能帯域幅取得。</para>
        /// </summary>
        public int getAvailSendBw()
        {
            return availSendBw;
        }

        /// <summary>
        /// <para>English:Acquisition of media RTT (video).</para>
        /// <para>Japanese:RTT複合メディア(ビデオ)取得。</para>
        /// </summary>
        public long getMediaRttVideo()
        {
            return mediaRttVideo;
        }

        /// <summary>
        /// <para>English:Acquisition of media RTT (audio).</para>
        /// <para>Japanese:RTT複合メディア(オーディオ)取得。</para>
        /// </summary>
        public long getMediaRttAudio()
        {
            return mediaRttAudio;
        }

        /// <summary>
        /// <para>English:Acquisition of media RTT (Application).</para>
        /// <para>Japanese:RTT複合メディア(アプリケーション)取得。</para>
        /// </summary>
        public long getMediaRttApplication()
        {
            return mediaRttApplication;
        }

        #region IDisposable_pattern
        /// <summary>
        /// <para>English:[Since VCSDK version 1.0.6505.40393]Method of object release.</para>
        /// <para>Japanese:オブジェクト解放のメソッド。</para>
        /// </summary>
        /// <param name="disposing"><para>English:Flag of explicit disposal or implicit disposal.</para><para>Japanese:明示的な開放か暗黙的な開放かのフラグ。</para></param>
        protected virtual void Dispose(bool disposing)
        {

        }
        /// <summary>
        /// <para>English:[Since VCSDK version 1.0.6505.40393]Method to release object explicitly.</para>
        /// <para>Japanese:オブジェクトの明示的な開放メソッド。</para>
        /// </summary>
        public void Dispose()
        {
            // Bandwidth holds no native resource and declares no finalizer. This only runs the
            // empty Dispose(bool) hook.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

	

    }
}
