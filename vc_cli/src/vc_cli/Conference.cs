using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace vc_cli
{
    /// <summary>
    /// <para>English:Information to manage the conference.</para>
    /// <para>Japanese: 会議を管理する情報。</para>
    /// </summary>
    public partial class Conference : IDisposable
    {
        /// <summary>
        /// Release only clears this pointer; this class never frees it.
        /// </summary>
        unsafe internal vc.Conference* m_vcConference;
        /// <summary>
        /// Owned by the conference. It is disposed on explicit disposal and in
        /// unInitializeInstance, never from the finalizer.
        /// </summary>
        internal Recorder m_recorder;

        /// <summary>
        /// Single shared instance. getInstance creates it and unInitializeInstance clears it.
        /// </summary>
        private static Conference instance=null;

        /// <summary>
        /// Each callback pointer is unset from the native side before it is deleted during release.
        /// </summary>
        unsafe private ConferenceGetAttendeeListCallback*           m_getAttendeeListCallback;
        unsafe private ConferenceShareStatusCallback*               m_shareStatusAddCallback;
        unsafe private ConferenceShareStatusCallback*               m_shareStatusRemoveCallback;
        /// <summary>
        /// Keyed by the managed listener. Each link owns one native listener and frees it when the
        /// link is disposed.
        /// </summary>
        Dictionary<ConferenceListener, ConferenceListenerLink>      m_conferenceListenerLinkMap;

        /// <summary>
        /// <para>English:devices share status.</para>
        /// <para>Japanese:デバイスShare状態。</para>
        /// </summary>
        public enum ShareStatusType
        {
            /// <summary>
            /// Values are consecutive: 0, 1, 2.
            /// </summary>
            NO_SHARING = 0,														///< <para>English:Not being shared.</para><para>Japanese:Share中でない。</para>
            OWN_SHARING = NO_SHARING + 1,										///< <para>English:Own today Share.</para><para>Japanese:自分Share中。</para>
            OTHER_SHARING = OWN_SHARING + 1										///< <para>English:Other Share.</para><para>Japanese:他人Share中。</para>
        }

        /// <summary>
        /// <para>English:Attendee list acquisition interface.</para>
        /// <para>Japanese:参加者リスト取得のインターフェース。</para>
        /// </summary>
        public interface GetAttendeeListCallback
        {
            /// <summary>
            /// <para>English:Notification of conference get attendee list sucess.</para>
            /// <para>Japanese:getAttendeeList(会議リスト取得)成功の通知。</para>
            /// </summary>
            /// <param name="attendeeList">
	        /// <para>English:attendee list</para>
	        /// <para>Japanese:attendee list</para>
	        /// </param>
            void onGetAttendeeListSuccess(List<Contact> attendeeList);

            /// <summary>
            /// <para>English:Notification of conference get attendee list unsucess.</para>
            /// <para>Japanese:getAttendeeList(会議リスト取得)失敗の通知。</para>
            /// </summary>
            /// <param name="exception"><para>error.</para><para>エラー。</para></param>
            void onGetAttendeeListFail(VCException exception);

        }

        /// <summary>
        /// <para>English:Conference preference.</para>
        /// <para>Japanese: 会議用の設定。</para>
        /// </summary>
        public enum Preference
        {
            /// <summary>
            /// Values do not follow declaration order, so convert by name. Each camera value has a
            /// SHARE_INTRA partner one higher, for example BEST_QUALITY 2 and
            /// BEST_QUALITY_SHARE_INTRA 3, BEST_FRAMERATE 0 and BEST_FRAMERATE_SHARE_INTRA 1.
            /// </summary>
            BEST_QUALITY = 2,							///< <para>English:Prioritize quality of Video.(Camera)</para><para>Japanese: ビデオ品質(カメラ)を優先。</para>
            BEST_QUALITY_SHARE_INTRA = 3,				///< <para>English:Prioritize quality of Video. (Screen sharing)</para><para>Japanese: ビデオ品質(画面共有)を優先。</para>
            BEST_FRAMERATE = 0,							///< <para>English:Prioritize video frame rate.(Camera)</para><para>Japanese: ビデオフレームレート(カメラ)を優先。</para>
            BEST_FRAMERATE_SHARE_INTRA = 1,				///< <para>English:Prioritize video frame rate.(Screen sharing)</para><para>Japanese:ビデオフレームレート(画面共有)を優先。</para>
            LIMITED_BANDWIDTH = 4,						///< <para>English:Prioritize video for low-speed lines.(Camera)</para><para>Japanese: 低速回線向けのビデオ(カメラ)を優先。</para>
            LIMITED_BANDWIDTH_SHARE_INTRA = 5,			///< <para>English:Prioritize video for low-speed lines.(Screen sharing)</para><para>Japanese: 	低速回線向けのビデオ(画面共有)を優先。</para>
            VRD_BEST_FRAMERATE = 6,						///< <para>English:Prioritize video frame rate.(VRD)</para><para>Japanese: ビデオフレームレート（VRD）を優先。</para>
            VRD_BEST_FRAMERATE_SHARE_INTRA = 7,			///< <para>English:Prioritize video frame rate.(Screen sharing)</para><para>Japanese: ビデオフレームレート（画面共有）を優先。</para>
            VRD_LIMITED_BANDWIDTH = 8,					///< <para>English:Prioritize video for low-speed lines.(VRD)</para><para>Japanese: 低速回線向けのビデオ（VRD）を優先。</para>
            VRD_LIMITED_BANDWIDTH_SHARE_INTRA = 9,		///< <para>English:Prioritize video for low-speed lines.(Screen sharing)</para><para>Japanese: 低速回線向けのビデオ（画面共有）を優先。</para>
            /// <summary>
            /// Values 10 to 15 follow the pairs above and have no SHARE_INTRA partner.
            /// </summary>
            IWB_HIGH_1 =10,								///< <para>English:High speed WB.</para><para>Japanese: 	高速時WB。</para>
            IWB_HIGH_2 =11,								///< <para>English:High speed WB(fast frame rate).</para><para>Japanese: 高速時WB（フレームレート速め）。</para>
            IWB_MIDDLE = 12,							///< <para>English:Middle speed WB.</para><para>Japanese: 中速回線時WB。</para>
            IWB_LOW =13,								///< <para>English:Low speed WB.</para><para>Japanese: 低速回線時WB 。</para>
            THETA =14,									///< <para>English:Theta conference.</para><para>Japanese: Theta会議。</para>
            TELE_PRESENCE =15							///< <para>English:Tele-presence conference.(Figuration)</para><para>Japanese: 等身大通信会議。（set_video_figuration with clientH)</para>
        }

        /// <summary> 
        /// <para>English:Information of screen handling.</para>
        /// <para>Japanese: 画面操作情報。</para>
        /// </summary> 
        public class ConferenceScreenOperationMode
        {
            /// <summary>
            /// Public fields with no constructor, so every flag starts false.
            /// </summary>
            public bool isShareScreenPopupDisabled;															///< <para>English:Share window sharing popup display control flag.</para><para>Japanese: 共有ウィンドウ共有ポップアップ表示制御フラグ。</para>
            public bool isEnableThetaDefaultMode;															///< <para>English:Flag of THETA conference default display.</para><para>Japanese: THETA会議デフォルト表示モードのフラグ。</para>
            public bool isEnableThetaAutoScroll;															///< <para>English:Theta conference automatic scroll function execution flag.</para><para>Japanese: THETA会議自動スクロール機能実行フラグ。</para>
            public bool isEnable180VRMode;																	///< <para>English:180VR conference default display.</para><para>Japanese: Lite Theta会議180VR会議モード。</para>
        }

        /// <summary>
        /// <para>English:Information of the participant's priority.</para>
        /// <para>Japanese:参加者の優先順位情報。</para>
        /// </summary>
        public class ParticipantPriorityEntity
        {
            /// <summary>
            /// Plain data. Nothing here checks the range of priority or whether cid is null.
            /// </summary>
            public string cid;      ///< <para>English:CID of the participant.</para><para>Japanese:参加者のCID。</para>
            public int priority;    ///< <para>English:Priority of the participant.</para><para>Japanese:参加者の優先順位。</para>
        }

        
        /// <summary>
        /// <para>English:Information of the participant's index number.</para>
        /// <para>Japanese:参加者の番号情報。</para>
        /// </summary>
        public class ParticipantNumberEntity
        {
            public string cid;      ///< <para>English:CID of the participant.</para><para>Japanese:参加者のCID。</para>
            public int number;      ///< <para>English:Index number of the participant.</para><para>Japanese:参加者の番号。</para>
        }

        /// <summary>
        /// <para>English:Information of the participant's mask.</para>
        /// <para>Japanese:参加者のマスク情報。</para>
        /// </summary>
        public class AudioMaskEntity
        {
            public string cid;          ///< <para>English:CID of the participant.</para><para>Japanese:参加者のCID。</para>
            /// <summary>
            /// Defaults to false when the entity is created without setting it.
            /// </summary>
            public bool isMasked;       ///< <para>English:Flag of the participant's mask settings.</para><para>Japanese:参加者のマスク設定であることを示したフラグ。</para>
        }
      /// <summary>
      /// <para>English:Sharing state acquisition completion notification interface.</para>
      /// <para>Japanese:Share状態取得完了通知のインターフェース。</para>
      /// </summary>
      public interface ShareStatusCallback
      {
            /// <summary>
            /// <para>English:Call Back to conference add share complete.</para>
            /// <para>Japanese:会議のadd share完了のコールバック。</para>
            /// </summary>
            /// <param name="succeeded">
            /// <para>English:While successful Flag, Callback to define the processing that is meant to be called during successful completion processing.</para>
            /// <para>Japanese:Share状態成功のフラグ。 Callback を定義して、成功完了処理中に呼ばれた意図の処理。</para>
            /// </param>
            /// <param name="devicePath"><para>The device path currently in use.</para><para>使用中のデバイスパス。</para></param>
            void onAddShare( [MarshalAs(UnmanagedType.U1)] bool succeeded, String devicePath);
        
            /// <summary>
            /// Overload taking a handle instead of a device path; an implementer must supply both.
            /// U1 marshals each bool as a single byte instead of the default four-byte Windows
            /// BOOL.
            /// </summary>
            void onAddShare( [MarshalAs(UnmanagedType.U1)] bool succeeded, IntPtr handle);
        
            /// <summary>
            /// <para>English:Call Back to conference remove share complete.</para>
            /// <para>Japanese:会議のremove share完了のコールバック。</para>
            /// </summary>
            /// <param name="succeeded">
            /// <para>English:While successful Flag, Callback to define the processing that is meant to be called during successful completion processing.</para>
            /// <para>Japanese:Share状態成功のフラグ。 Callback を定義して、成功完了処理中に呼ばれた意図の処理。</para>
            /// </param>
            /// <param name="devicePath"><para>The device path currently in use.</para><para>使用中のデバイスパス。</para></param>
            void onRemoveShare([MarshalAs(UnmanagedType.U1)] bool succeeded, String devicePath);
        
            /// <summary>
            /// Handle overload of onRemoveShare; it must be implemented alongside the device path
            /// version.
            /// </summary>
            void onRemoveShare([MarshalAs(UnmanagedType.U1)] bool succeeded, IntPtr handle);

        }

        /// <summary>
        /// <para>English:Log output level.</para>
        /// <para>Japanese:ログ出力レベル（会議系）。</para>
        /// </summary>
        public enum VideoConferenceLogLevel
        {
            /// <summary>
            /// Values are implicit and consecutive: DEBUG 0, INFO 1, WARNING 2.
            /// </summary>
            DEBUG,					///< <para>English:Debug.</para><para>Japanese:デバッグ。</para>
            INFO,					///< <para>English:Normal.</para><para>Japanese:通常。</para>
            WARNING					///< <para>English:Warning.</para><para>Japanese:警告。</para>
        }

        public class CustomizeLayoutItem
        {
            public Coordinate coordinate_value;
            public Image image;
            public bool is_show_default_label;
            /// <summary>
            /// Allocates every nested object, so callers can set fields such as
            /// coordinate_value.top_right.x without null checks. Numeric fields start at 0, which
            /// makes image_resize_type CROP, selection_type SELF and z_order 0.
            /// </summary>
            public CustomizeLayoutItem() {
                coordinate_value = new Coordinate();
                coordinate_value.bottom_left = new Point();
                coordinate_value.top_right = new Point();
                image = new Image();
                image.range = new Image.Range();
            }

            /// <summary>
            /// <para>English:Structure for information to be set on one of the videos.</para>
            /// <para>Japanese:各ビデオの表示設定時に指定した情報の構造体。</para>
            /// </summary>
            public class Point
            {
                /// <summary>
                /// Coordinates are double, unlike the int range fields.
                /// </summary>
                public double x;		//!< <para>English:x-axis.</para><para>Japanese:x軸。</para>
                public double y;		//!< <para>English:y-axis.</para><para>Japanese:y軸。</para>
            }
            /// <summary>
            /// <para>English:Structure of the video region information.</para>
            /// <para>Japanese:ビデオ領域情報の構造体。</para>
            /// </summary>
            public class Coordinate
            {
                public Point bottom_left;		//!< <para>English:Lower left corner of the coordinates in the region.</para><para>Japanese:領域の座標の左下隅。</para>
                public Point top_right;		//!< <para>English:Upper right corner of the coordinates in the region.</para><para>Japanese:領域の座標の右上隅。</para>
                /// <summary>
                /// Has no explicit initializer, so it starts at 0.
                /// </summary>
                public int z_order;
            }
            /// <summary>
            /// <para>English:Structure of the display information.</para>
            /// <para>Japanese:映像の表示情報の構造体。</para>
            /// </summary>
            public class Image
            {
                public ImageResizeType image_resize_type;			//!< <para>English:Video display mode.</para><para>Japanese:ビデオ表示方法。</para>
                public ImageSelectionType selection_type;			//!< <para>English:Video display object.</para><para>Japanese:ビデオ表示対象。</para>
                public Range range;			//!< <para>English:Video display range.</para><para>Japanese:ビデオ表示範囲。</para>
                /// <summary>
                /// <para>English:Structure of the coordinate of the upper left.</para>
                /// <para>Japanese:指定座標左上を指定する構造体。</para>
                /// </summary>
                public class Range
                {
                    /// <summary>
                    /// Only top and bottom are held. Both start at 0 when the range is created in
                    /// the CustomizeLayoutItem constructor.
                    /// </summary>
                    public int top;    //!< <para>English:Position of the vertical in the upper-left coordinates.</para><para>Japanese:指定左上座標の、縦位置。</para>
                    public int bottom;    //!< <para>English:Position of the horizontal direction in the lower-left coordinates.</para><para>Japanese:指定左上座標の、横位置。</para>

                }
            }
            /// <summary>
            /// Values are explicit, so reordering the members does not change them.
            /// </summary>
            public enum ImageResizeType
            {
                CUSTOMIZE_LAYOUT_IMAGE_RESIZE_CROP = 0,			//!< <para>English:Video was displayed in a square. Clip the parts that exceed.</para><para>Japanese:　ビデオは正方形に表示された。はみ出すようになった部分をクリップする。</para> 
                CUSTOMIZE_LAYOUT_IMAGE_RESIZE_LETTERBOX = 1			//!< <para>English:Video was displayed in a square. Display image occurs outside to black..</para><para>Japanese:　ビデオは正方形に表示された。表示外に発生する画像を黒くする。</para>  
            }
            public enum ImageSelectionType
            {
                /// <summary>
                /// Values are explicit from 0 to 5, and 0 is what an Image starts with.
                /// </summary>
                CUSTOMIZE_LAYOUT_IMAGE_SELECTION_SELF = 0,			//!< <para>English:Self video.</para><para>Japanese:自分のビデオ。</para>
                CUSTOMIZE_LAYOUT_IMAGE_SELECTION_LOOPBACK = 1,			//!< <para>English:The recorder's loopback video.</para><para>Japanese:レコーダーのループバックのビデオ。</para> 
                CUSTOMIZE_LAYOUT_IMAGE_SELECTION_SHARE = 2,			//!< <para>English:Video being shared.</para><para>Japanese:共有されているビデオ。</para> 
                CUSTOMIZE_LAYOUT_IMAGE_SELECTION_PARTICIPANT_NUMBER = 3,			//!< <para>English:The same participants to the conference platform for priority setting.</para><para>Japanese:優先順位の設定の会議のプラットフォームへの参加者と同じ。</para>  
                CUSTOMIZE_LAYOUT_IMAGE_SELECTION_AUTO = 4,			//!< <para>English:The same THETA automatic movement.</para><para>Japanese:THETA自動移動と同じ。</para>  
                CUSTOMIZE_LAYOUT_IMAGE_SELECTION_IN_WINDOW_AUTO = 5			//!< <para>English:THETA automatic movement and participants order of display are the same data (automatic camera operation in the window).</para><para>Japanese:THETA自動移動と参加者の表示の順序は、同じデータ（ウィンドウでの自動カメラ動作）。</para> 

            }
           
        }

        /// <summary>
        /// <para>English:Video display mode.</para>
        /// <para>Japanese:ビデオ表示方法。</para>
        /// </summary>
        public enum ViewMode
        {
            /// <summary>
            /// Only the first value is explicit; every later one is its position. For example
            /// VIEW_NONE is 7 and VIEW_NUMBER_ADAPTIVE_SHARE_PANDP is 52. Inserting a member shifts
            /// every value after it.
            /// </summary>
            VIEW_MULTI = 0 ,					///< <para>English:Multi display mode.</para><para>Japanese:マルチ表示 。</para>
            VIEW_PINP ,						///< <para>English:PinP display mode.</para><para>Japanese:ピクチャインピクチャ表示。</para>
            VIEW_ANOTHER,						///< <para>English:Only the other party's video display mode.</para><para>Japanese:映し出されなかった自分のビデオを。</para>
            VIEW_SELF,							///< <para>English:Own video display mode only.</para><para>Japanese:相手のビデオのみ表示モード。</para>
            VIEW_PANDP,						///< <para>English:Display mode only view of the participants.</para><para>Japanese:参加者全員の表示モード。</para>
            VIEW_SHARE_MULTI,					///< <para>English:Display mode of the participants during the share .</para><para>Japanese:シェア中の参加者全員の表示モード。</para>
            VIEW_SHARE_ONLY,					///< <para>English:Share to display only the display mode.</para><para>Japanese:シェアのみ表示の表示モード。</para>
            VIEW_NONE,							///< <para>English:Invisible mode.</para><para>Japanese:表示無しモード。</para>
            VIEW_ADAPTIVE_ANOTHER,				///< <para>English:Self mode-independent video display mode.</para><para>Japanese:自己モード非依存のビデオ表示モードのみ相手。</para>
            VIEW_ADAPTIVE_SELF,					///< <para>English:Other video display mode-independent self mode.</para><para>Japanese:他のビデオ表示モード非依存の自己モードのみ。</para>
            VIEW_ADAPTIVE_SHARE_ONLY,			///< <para>English:Mode shared video display only mode independent.</para><para>Japanese:モードに依存しないモードのみ共有ビデオ表示。</para>
            VIEW_ADAPTIVE_MULTI,				///< <para>English:Multi display mode mode independent.</para><para>Japanese:モードに依存しないモードのマルチ表示。</para>
            VIEW_ADAPTIVE_PINP,				///< <para>English:PinP display mode mode independent.</para><para>Japanese:ピクチャインピクチャの表示モードモードに依存しない。</para>
            VIEW_ADAPTIVE_PANDP,								///< <para>English:Participant display mode mode independent.</para><para>Japanese:モードに依存しない参加者の表示モード。</para>
            VIEW_ADAPTIVE_SHARE_MULTI,							///< <para>English:Multi-display mode under Share share. </para><para>Japanese:共有中の共有モードのマルチ表示。</para>
            VIEW_ADAPTIVE_SHARE_PINP,							///< <para>English:Shared share mode PinP display mode.</para><para>Japanese:共有共有モードのピクチャインピクチャ表示モード。</para>
            VIEW_ADAPTIVE_SHARE_PANDP,							///< <para>English:Share share mode Participant display mode.</para><para>Japanese:共有共有モードのみ参加者表示モード。</para>
            VIEW_ADAPTIVE_SHARE_ANOTHER,						///< <para>English:Shared share mode other video display mode.</para><para>Japanese:共有共有モードの他のビデオ表示モード。</para>
            VIEW_ADAPTIVE_SHARE_SELF,							///< <para>English:Shared share mode self video display mode.</para><para>Japanese:共有共有モードの自己ビデオ表示モード。</para>
            VIEW_NOSELF_ORDERED_MULTI,			///< <para>English:Multi display mode other prioritized modeless different self</para><para>Japanese:非依存の他の優先順位付けのマルチ表示モードの自己モード</para>
            VIEW_NOSELF_ORDERED_PANDP,			///< <para>English:Participant display mode to other prioritized modeless different self</para><para>Japanese:参加者非依存の他の優先順位付けのモードの自己モードの表示モード</para>
            VIEW_NOSELF_ORDERED_SHARE_MULTI,	///< <para>English:The display mode of the multi-display mode share share of other prioritized modeless different self</para><para>Japanese:非依存の他の優先順位付けのモードの自己モードの共有モードの共有のマルチ表示モードの表示モード</para>
            VIEW_NOSELF_ORDERED_ADAPTIVE_MULTI,	///< <para>English:The display mode of the multi-display mode other prioritized modeless different self mode-independent mode</para><para>Japanese:モードに依存した非依存の他の優先順位付けのモードの自己モードのマルチ表示モードの表示モード</para>
            VIEW_NOSELF_ORDERED_ADAPTIVE_PANDP,	///< <para>English:Participant display mode to other prioritized modeless different self mode-independent mode</para><para>Japanese:モードに依存した非依存の他の優先順位付けのモードの自己モードの参加者表示モード</para>
            VIEW_NOSELF_ORDERED_ADAPTIVE_SHARE_MULTI,///< <para>English:Multi-display mode Share Mode mode independent display mode of other prioritized modeless different self mode-independent mode</para><para>Japanese:モードに依存した非依存の他の優先順位付けのモードの自己モードのモードに依存した共有モードの共有のマルチ表示モード表示モード</para>
            VIEW_NOSELF_ORDERED_ADAPTIVE_SHARE_PANDP,///< <para>English:Share Mode mode independent participants display mode other prioritized modeless different self mode-independent mode</para><para>Japanese:モードに依存した非依存の他の優先順位付けのモードの自己モードのモードに依存した共有モードの共有参加者表示モード</para>
            VIEW_ORDERED_MULTI,			///< <para>English:mode of display The display mode of the multi-display mode of other prioritized</para><para>Japanese:表示の他の優先順位付けのマルチ表示モードの表示モードのモード</para>
            VIEW_ORDERED_PINP,			///< <para>English:Other mode of display display mode of the priority Picture in Picture display mode</para><para>Japanese:表示優先順位付きピクチャインピクチャ表示モードの表示モードのモード</para>
            VIEW_ORDERED_PANDP,			///< <para>English:Other mode of display display mode of a priori display mode participants</para><para>Japanese:表示優先順位付き表示モードの参加者の表示モードのモード</para>
            VIEW_ORDERED_SHARE_MULTI,	///< <para>English:Other mode of display display mode of the priority Mode shared share Multi display mode</para><para>Japanese:シェアマルチ表示モードの表示モードの表示モードの共有および他の優先順位付けのモードの共有モード</para>
            VIEW_ORDERED_ADAPTIVE_MULTI,	///< <para>English:Multi display mode of other displays mode mode independent priority mode</para><para>Japanese:モードに依存した優先順位付けのモードの表示モードの他の表示のマルチ表示モード</para>
            VIEW_ORDERED_ADAPTIVE_PINP,	///< <para>English:Other Display mode of display priority mode mode independent picture in picture display mode</para><para>Japanese:モードに依存しないモードの優先順位付けの表示モードの表示の他のモードのピクチャインピクチャ表示モード</para>
            VIEW_ORDERED_ADAPTIVE_PANDP,	///< <para>English:Other mode of display display mode of a participant in the priority display mode mode independent</para><para>Japanese:モードに依存した優先順位付けの表示モードで表示モードの他のモードの参加者の</para>
            VIEW_ORDERED_ADAPTIVE_SHARE_MULTI,///< <para>English:Shared Mode, Sharing mode independent priority of other modes Mode shared independent display mode Multi display mode</para><para>Japanese:シェアモード、他のモードの優先順位付モードに依存しない共有共有モード非依存の表示モードのマルチ表示モード</para>
            VIEW_ORDERED_ADAPTIVE_SHARE_PINP,///< <para>English:Mode of display, an independent display mode priority for participation priority of mode independent display mode is Picture in Picture Display Mode</para><para>Japanese:モードに依存した優先順位の参加の優先順位付けの表示モードに依存しない表示モードのモードに依存しない表示モードのピクチャインピクチャ表示モードのモード</para>
            VIEW_ORDERED_ADAPTIVE_SHARE_PANDP,	///< <para>English:Shared Mode, a priori participation Mode priority display mode is independent of the shared mode modeless independent shared participation display mode</para><para>Japanese:モード非依存表示モードの優先順位に依存しない共有モード共有モードに依存しない共有参加表示モードの優先順位付けされた参加モードをシェア</para>
            /// <summary>
            /// The NUMBER groups mirror the ORDERED groups, each entry 17 higher:
            /// VIEW_NOSELF_ORDERED_MULTI 19 maps to VIEW_NOSELF_NUMBER_MULTI 36, and
            /// VIEW_ORDERED_MULTI 26 maps to VIEW_NUMBER_MULTI 43.
            /// </summary>
            VIEW_NOSELF_NUMBER_MULTI,			///< <para>English:Multi display mode of other prioritized modeless different self</para><para>Japanese:非依存の他の優先順位付けのマルチ表示モードの自己モード</para>
            VIEW_NOSELF_NUMBER_PANDP,			///< <para>English:Participant display mode to other prioritized modeless different self</para><para>Japanese:参加者非依存の他の優先順位付けのモードの自己モードの表示モード</para>
            VIEW_NOSELF_NUMBER_SHARE_MULTI,	///< <para>English:The display mode of the multi-display mode share share of other prioritized modeless different self</para><para>Japanese:非依存の他の優先順位付けのモードの自己モードの共有モードの共有のマルチ表示モードの表示モード</para>
            VIEW_NOSELF_NUMBER_ADAPTIVE_MULTI,	///< <para>English:The display mode of the multi-display mode other prioritized modeless different self mode-independent mode</para><para>Japanese:モードに依存した非依存の他の優先順位付けのモードの自己モードのマルチ表示モードの表示モード</para>
            VIEW_NOSELF_NUMBER_ADAPTIVE_PANDP,	///< <para>English:Participant display mode to other prioritized modeless different self mode-independent mode</para><para>Japanese:モードに依存した非依存の他の優先順位付けのモードの自己モードの参加者表示モード</para>
            VIEW_NOSELF_NUMBER_ADAPTIVE_SHARE_MULTI,///< <para>English:Multi-display mode Share Mode mode independent display mode of other prioritized modeless different self mode-independent mode</para><para>Japanese:モードに依存した非依存の他の優先順位付けのモードの自己モードのモードに依存した共有モードの共有のマルチ表示モード表示モード</para>
            VIEW_NOSELF_NUMBER_ADAPTIVE_SHARE_PANDP,///< <para>English:Share Mode mode independent participants display mode other prioritized modeless different self mode-independent mode</para><para>Japanese:モードに依存した非依存の他の優先順位付けのモードの自己モードのモードに依存した共有モードの共有参加者表示モード</para>
            VIEW_NUMBER_MULTI,			///< <para>English:mode of display The display mode of the multi-display mode of other prioritized</para><para>Japanese:表示の他の優先順位付けのマルチ表示モードの表示モードのモード</para>
            VIEW_NUMBER_PINP,			///< <para>English:Other mode of display display mode of the priority Picture in Picture display mode</para><para>Japanese:表示優先順位付きピクチャインピクチャ表示モードの表示モードのモード</para>
            VIEW_NUMBER_PANDP,			///< <para>English:Other mode of display display mode of a priori display mode participants</para><para>Japanese:表示優先順位付き表示モードの参加者の表示モードのモード</para>
            VIEW_NUMBER_SHARE_MULTI,	///< <para>English:Other mode of display display mode of the priority Mode shared share Multi display mode</para><para>Japanese:シェアマルチ表示モードの表示モードの表示モードの共有および他の優先順位付けのモードの共有モード</para>
            VIEW_NUMBER_ADAPTIVE_MULTI,	///< <para>English:Multi display mode of other displays mode mode independent priority mode</para><para>Japanese:モードに依存した優先順位付けのモードの表示モードの他の表示のマルチ表示モード</para>
            VIEW_NUMBER_ADAPTIVE_PINP,	///< <para>English:Other Display mode of display priority mode mode independent picture in picture display mode</para><para>Japanese:モードに依存しないモードの優先順位付けの表示モードの表示の他のモードのピクチャインピクチャ表示モード</para>
            VIEW_NUMBER_ADAPTIVE_PANDP,	///< <para>English:Other mode of display display mode of a participant in the priority display mode mode independent</para><para>Japanese:モードに依存した優先順位付けの表示モードで表示モードの他のモードの参加者の</para>
            VIEW_NUMBER_ADAPTIVE_SHARE_MULTI,///< <para>English:Shared Mode, Sharing mode independent priority of other modes Mode shared independent display mode Multi display mode</para><para>Japanese:シェアモード、他のモードの優先順位付モードに依存しない共有共有モード非依存の表示モードのマルチ表示モード</para>
            VIEW_NUMBER_ADAPTIVE_SHARE_PINP,///< <para>English:Mode of display, an independent display mode priority for participation priority of mode independent display mode is Picture in Picture Display Mode</para><para>Japanese:モードに依存した優先順位の参加の優先順位付けの表示モードに依存しない表示モードのモードに依存しない表示モードのピクチャインピクチャ表示モードのモード</para>
            VIEW_NUMBER_ADAPTIVE_SHARE_PANDP	///< <para>English:Shared Mode, a priori participation Mode priority display mode is independent of the shared mode modeless independent shared participation display mode</para><para>Japanese:モード非依存表示モードの優先順位に依存しない共有モード共有モードに依存しない共有参加表示モードの優先順位付けされた参加モードをシェア</para>
        }
        #region IDisposable_pattern
        /// <summary>
        /// Disposes the recorder first, then the listener links, then the native callbacks.
        /// </summary>
        private void ReleaseManagedResources()
        {
            // Read into a local and null the field after disposal, so a second call skips the
            // recorder.
            Recorder recorder = m_recorder;
            if (null != recorder)
            {
                recorder.Dispose();
                m_recorder = null;
            }
            foreach (ConferenceListenerLink link in m_conferenceListenerLinkMap.Values)
            {
                link.Dispose();
            }
            m_conferenceListenerLinkMap.Clear();
            ReleaseUnmanagedResources();
        }
        /// <summary>
        /// Also used alone on the finalizer path, so it touches only native pointers and no other
        /// managed object.
        /// </summary>
        unsafe private void ReleaseUnmanagedResources()
        {
            if (null != m_vcConference)
            {
                m_vcConference = null;
            }

            if (null != m_getAttendeeListCallback)
            {
			    // Unset before delete, so the native side stops holding a callback that is about
			    // to be freed.
			    vc_cli.Module1.vcc_Conference_unset_GetAttendeeListCallback(m_getAttendeeListCallback);
			    vc_cli.Module1.delete(m_getAttendeeListCallback);
			    m_getAttendeeListCallback = null;
            }

            if (null != m_shareStatusAddCallback)
            {
			    vc_cli.Module1.vcc_Conference_unset_AddShareCallback(m_shareStatusAddCallback);
			    vc_cli.Module1.delete(m_shareStatusAddCallback);
			    m_shareStatusAddCallback = null;
            }

            if (null != m_shareStatusRemoveCallback)
            {
			    vc_cli.Module1.vcc_Conference_unset_RemoveShareCallback(m_shareStatusRemoveCallback);
			    vc_cli.Module1.delete(m_shareStatusRemoveCallback);
			    m_shareStatusRemoveCallback = null;
            }
        }

        /// <summary>
        /// The session is used only when the first instance is created. Later calls return the
        /// existing instance and ignore the argument.
        /// </summary>
        public static Conference getInstance(Session session)
        {
            if (null == instance)
            {
                instance = new Conference(session);
            }
            return instance;
        }

        /// <summary>
        /// Order: recorder, then the native call, then Dispose of the instance, then clear the
        /// static. With no instance, only the native call runs.
        /// </summary>
        public static void unInitializeInstance()
        {
            if (null != instance)
            {
                // The recorder is disposed and its field nulled here, so the later Dispose finds
                // no recorder and does not dispose it twice.
                Recorder recorder = instance.m_recorder;
                if (null != recorder) {
                    recorder.Dispose();
                    instance.m_recorder = null;
                }
            }
            // Runs even when no instance exists.
            vc_cli.Module1.vcc_deleteConferenceAllInstance();
            IDisposable disposableInstance = instance;
            if (null != disposableInstance) {
                disposableInstance.Dispose();
            }
            // Cleared so the next getInstance builds a new instance rather than returning a
            // disposed one.
            instance = null;
        }

        /// <summary>
        /// <para>English:Return recorder object.</para>
        /// <para>Japanese:レコーダーオブジェクト取得。</para>
        /// </summary>
        /// <returns>
        /// <para>English:recorder object.</para>
        /// <para>Japanese:recorderオブジェクト 。</para>
        /// </returns>
        public Recorder getRecorder()
        {
            // Returns null once the conference has been disposed or uninitialized.
            return m_recorder;
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            // The finalizer path leaves the recorder alone, because other managed objects may
            // already be finalized; only the native callbacks are released there.
            if (disposing){
                ReleaseManagedResources();
            }
            else {
                ReleaseUnmanagedResources();
            }
        }
        #endregion
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #region IDisposable_pattern
        /// <summary>
        /// Runs only when Dispose was never called, and releases only native callbacks.
        /// </summary>
        ~Conference()
        {
            Dispose(false);
        }
        #endregion
        /// <summary>
        /// <para>English:The maximum number of video drawn.</para>
        /// <para>Japanese:ビデオ描画の最大数。</para>
        /// </summary> 
        public static int CONST_MAX_CONF_WINDOW_NUM = 10;
        /// <summary>
        /// <para>English:Customize Layout function the number of settings available.</para>
        /// <para>Japanese:CustomizeLayout機能で使用できる設定数。</para>
        /// </summary> 
        public static int CONST_MAX_CUSTOMIZE_LAYOUT_RECEIVE_SETTING_NUM = 9;
    }
}//namespace vc_cli
