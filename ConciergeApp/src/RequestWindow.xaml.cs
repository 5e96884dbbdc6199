using System.Windows;
using log4net;
using ConciergeApp.States;
using ConciergeApp.UI;

namespace ConciergeApp
{
    /// <summary>
    /// 着信ウィンドウ。依頼者と依頼種別を表示し、応答（UIAcceptCall）と拒否（UIRejectCall）を発行する。
    /// </summary>
    public partial class RequestWindow : BaseWindow
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(RequestWindow));

        /// <summary>依頼種別（"skill", "appoint", "join_invitation"）</summary>
        public string RequestType { get; protected set; }

        /// <summary>依頼者の表示名</summary>
        public string CallerName { get; protected set; }

        /// <summary>依頼のスキル名（スキルを指定しない依頼は空）</summary>
        public string SkillName { get; protected set; }

        public RequestWindow(IAppContext appContext, string requestType)
            : base(appContext, null)
        {
            RequestType = requestType;
            // The request is read once here; the window doesn't follow later changes to
            // CurrentRequest.
            ServiceRequest request = appContext.CurrentRequest;
            CallerName = request.UserName;
            // A request without a skill and one with the "dummy" skill both show an empty skill
            // name.
            SkillName = (request.Skill == null || request.Skill.Name == ServiceRequest.DUMMY_SKILL) ? "" : request.Skill.Name;
            // The properties are already filled, so the bindings created by InitializeComponent
            // find their values.
            DataContext = this;
            InitializeComponent();
        }

        private void onAcceptButtonClicked(object sender, RoutedEventArgs e)
        {
            if (log.IsInfoEnabled) log.Info("RequestWindow Accept Button On Clicked");
            // The window only raises the event; the current state decides what happens next.
            AppContext.triggerEvent(Event.EventType.UIAcceptCall);
        }

        private void onRejectButtonClicked(object sender, RoutedEventArgs e)
        {
            if (log.IsInfoEnabled) log.Info("RequestWindow Reject Button On Clicked");
            AppContext.triggerEvent(Event.EventType.UIRejectCall);
        }
    }
}
