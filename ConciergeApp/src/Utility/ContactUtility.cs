using System;
using vc_cli;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ConciergeApp.Utility
{
    /// <summary>
    /// アプリ種別
    /// </summary>
    public enum AppType
    {
        /// <summary>
        /// Values follow declaration order, so Concierge is 0 and the default of an unset AppType;
        /// code that stores or compares the numeric value depends on this order.
        /// </summary>
        Concierge, //!< Concierge
        Guest, //!< Guest
        /// <summary>
        /// Unknown is last, so adding a new kind before it changes its numeric value.
        /// </summary>
        Unknown //!< 種別不明
    }

    /// <summary>
    /// 連絡先となる可能性のあるUserの情報を扱うインターフェース。
    /// 取得できる情報はユーザの状態、名称等の論理的な連絡先に関する固有情報。
    /// </summary>
    public interface IContact : IDisposable
    {
        /// <summary>
        /// CIDの取得
        /// </summary>
        /// <returns></returns>
        string getCid();

        /// <summary>
        /// 拡張ステータスの取得
        /// </summary>
        /// <returns></returns>
        Dictionary<string, string> getExtendedStatus();

        /// <summary>
        /// JIDの取得
        /// </summary>
        /// <returns></returns>
        string getJid();

        /// <summary>
        /// プレゼンス種別の取得
        /// </summary>
        /// <returns></returns>
        Session.PresenceStateType getPresenceType();

        /// <summary>
        /// 連絡先の状態の取得
        /// </summary>
        /// <returns></returns>
        vc_cli.Contact.State getState();

        /// <summary>
        /// アプリケーション種別の取得
        /// </summary>
        /// <returns></returns>
        AppType getAppType();

        /// <summary>
        /// プレゼンスに関する表示用プロパティを設定する
        /// </summary>
        /// <param name="presence"></param>
        void setViewPropertiesAboutPresence(Session.PresenceStateType presence);

        /// <summary>
        /// プレゼンス
        /// </summary>
        Session.PresenceStateType GetPresence { get; }

        /// <summary>
        /// 表示用の連絡先ID
        /// </summary>
        string DisplayContactId { get; }

        /// <summary>
        /// 表示用のプレゼンス種別
        /// </summary>
        string DisplayPresenceType { get; }

        /// <summary>
        /// 表示名
        /// </summary>
        string DisplayName { get; set; }

        /// <summary>
        /// カンマ区切りのスキル表示
        /// </summary>
        string DisplaySkillWithComma { get; }

        /// <summary>
        /// カンマ・改行区切りのスキル表示
        /// </summary>
        string DisplaySkillWithCommaAndLineBreak { get; }

        /// <summary>
        /// 役割
        /// </summary>
        string Role { get; set; }

        /// <summary>
        /// スキル一覧
        /// </summary>
        List<ISkill> Skills { get; set; }

        /// <summary>
        /// 指定したスキルを保有しているか
        /// </summary>
        /// <param name="skillCode"></param>
        /// <returns></returns>
        bool hasSkill(string skillCode);
    }

    /// <summary>
    /// ConciergeAppで扱う連絡先を処理するインターフェース。
    /// 連絡先情報の取得、それに紐づくイベント処理等を行う。
    /// </summary>
    public interface IContactManager : ContactChangedListener
    {
        /// <summary>
        /// 連絡先変更リスナーの登録
        /// </summary>
        /// <param name="listener"></param>
        void addContactChangeListener(ContactManagerListener listener);

        /// <summary>
        /// 連絡先変更リスナーの削除
        /// </summary>
        /// <param name="listener"></param>
        void removeContactChangeListener(ContactManagerListener listener);

        /// <summary>
        /// connector部品が保有するcontact情報の取得ファサード。
        /// </summary>
        /// <returns></returns>
        List<IContact> ContactList { get; }

        /// <summary>
        /// RESから在籍情報を全件取得し。CID→CIDで紐づくContactが連想配列としてフィールドに保持される。
        /// </summary>
        Dictionary<string, RES.Models.Contact> ContactSetFromCloud { get; }

        /// <summary>
        /// 引数のcidが同じグループの物かどうか
        /// </summary>
        /// <param name="contactId"></param>
        /// <returns></returns>
        bool IsSameGroup(string contactId);
        /// <summary>
        /// WPF上に描写されるContact列を扱うインスタンスの取得・更新を行う。
        /// 内部でevent発行を伴いUI側メソッドは主にこのListを操作することになる。
        /// </summary>
        /// <returns></returns>
        ObservableCollection<IContact> ViewContactList { get; }

        /// <summary>
        /// スキルごとのプレゼンス
        /// </summary>
        Dictionary<string, Session.PresenceStateType> PresenceBySkill { get; }

        /// <summary>
        /// ユーザ情報（具体的にはスキル情報）を更新する。
        /// </summary>
        void changeViewContactList();

        /// <summary>
        /// ユーザ情報（スキル情報）を絞り込む。
        /// </summary>
        /// <param name="viewContactListType"></param>
        void updateViewContactListType(ContactManager.ViewContactListType viewContactListType);

        /// <summary>
        /// ユーザ情報（対応可能フラグ）を絞り込む。
        /// </summary>
        /// <param name="isShowOnlyAvailable"></param>
        void updateIsShowOnlyAvailable(bool isShowOnlyAvailable);

        /// <summary>
        /// 自分自身の連絡先情報
        /// </summary>
        IContact SelfContact { get; }
    }

    /// <summary>
    /// 連絡先情報が更新された時に通知を受けるコールバック。
    /// </summary>
    public interface ContactManagerListener
    {
        /// <summary>
        /// Contactのpresence更新時に呼び出される
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="contact"></param>
        void onContactPresenceChange(object sender, IContact contact);
    }
}
