using ConciergeApp.UI;

namespace ConciergeApp
{
    /// <summary>
    /// 会議開始待ちウィンドウ。相手の応答か会議の開始を待つ間、開始状態が開いておく。
    /// </summary>
    public partial class WaitingResponseWindow : BaseWindow
    {
        /// <summary>表示する文言</summary>
        public string Message { get; protected set; }

        /// <summary>相手の表示名（相手が決まっていなければ空）</summary>
        public string ContactName { get; protected set; }

        public WaitingResponseWindow(IAppContext appContext)
            : base(appContext, null)
        {
            Message = Properties.Resources.LabelConferenceStart;
            // With no current request the name is empty text, not null.
            ContactName = appContext.CurrentRequest != null ? appContext.CurrentRequest.UserName : "";
            DataContext = this;
            // The properties are set before InitializeComponent, so bindings made while the XAML
            // loads find them already filled.
            InitializeComponent();
        }
    }
}
