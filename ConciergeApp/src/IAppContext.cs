using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using ConciergeApp.States;
using ConciergeApp.UI.Popups;
using ConciergeApp.Utility;
using vc_cli;

namespace ConciergeApp
{
    /// <summary>
    /// アプリ全体で共有するコンテクスト。状態・ウィンドウはこれを通してセッション・会議・連絡先・設定を扱う。
    /// </summary>
    public interface IAppContext : IDisposable
    {
        /// <summary>セッション（InitSessionで作られる）</summary>
        ISession Session { get; }

        /// <summary>会議（InitSessionで作られる）</summary>
        IConference Conference { get; }

        /// <summary>連絡先（ログイン後に作られる）</summary>
        IContactManager ContactManager { get; set; }

        /// <summary>Webサービスのクライアント</summary>
        RES.RESClient RESClient { get; set; }

        /// <summary>Webサービスのサインイン結果から作るセッションのトークン</summary>
        AuthToken AuthToken { get; }

        /// <summary>処理中のサービス依頼</summary>
        ServiceRequest CurrentRequest { get; set; }

        /// <summary>自分のプレゼンス。設定するとセッションへ送られる</summary>
        Session.PresenceStateType CurrentPresenceType { get; set; }

        /// <summary>プレゼンスと一緒に送る拡張ステータス</summary>
        Dictionary<string, string> ExtendedPresence { get; }

        string ContactID { get; set; }
        string LoginEmail { get; set; }
        /// <summary>暗号化したログインパスワード</summary>
        string LoginPassword { get; set; }

        /// <summary>
        /// The same object the login window edits and saves.
        /// </summary>
        IProxySetting ProxySetting { get; }
        AssemblyName AssemblyName { get; }

        /// <summary>最後に閉じたウィンドウの中心（まだなければnull）</summary>
        Point? WindowCenterPosition { get; set; }

        /// <summary>
        /// Events are dropped while this is null.
        /// </summary>
        StateMachine StateMachine { get; set; }

        /// <summary>会議後にかけ直すゲストのcontactid</summary>
        string CallBackContactId { get; set; }

        ConferenceRecorder ConferenceRecorder { get; set; }

        /// <summary>セッションと会議を作り直し、リスナーを登録する</summary>
        void InitSession();

        void triggerEvent(Event e);
        void triggerEvent(Event.EventType type, object additionalInfo = null);

        /// <summary>現在のプレゼンスと拡張ステータスを送り直す</summary>
        void sendCurrentPresence();

        /// <summary>
        /// An owner that is not visible is dropped. Only an explicit OK returns OK; any other close
        /// returns Cancel.
        /// </summary>
        MessageBoxResult showPopupOK(Window owner, string message, string caption, string okLabel, IconType iconType);
        MessageBoxResult showPopupOKCancel(Window owner, string message, string caption, string okLabel, string cancelLabel, IconType iconType);
        /// <summary>終了確認。OKならアプリを終了する</summary>
        MessageBoxResult showPopupExit(Window owner);
        bool? showDialog(Window dialog);

        /// <summary>
        /// ログを送る回になっていれば送信を始めてtrueを返す。countがtrueならこの呼び出しも回数に数える。
        /// </summary>
        bool sendReportAuto(bool count);
        /// <summary>送信済みのこの実行中でも、もう一度ログを送れるようにする</summary>
        void enableSendReport();
        /// <summary>
        /// True from the start of an upload until one of its callbacks has finished it.
        /// </summary>
        bool IsReportSending { get; }
        /// <summary>ログ送信の完了（成功・失敗とも）で呼ばれるコールバック</summary>
        void setOnFinishedSendReportCallback(Action callback);

        /// <summary>
        /// Playback failures are logged, not thrown.
        /// </summary>
        void playRingingSound();
        void stopSound();

        /// <summary>設定のデバイス・音量・ミュートを会議へ反映する</summary>
        void setConferenceSettings();

        /// <summary>
        /// Asks the contact manager first, then the session; returns null if neither has the cid.
        /// </summary>
        IContact getContact(string cid);
    }
}
