using System;
using System.Collections.Generic;
using System.Linq;

namespace ConciergeApp {
	/// <summary>
	/// サービス依頼（着信・発信・参加）のコンテクストを表現する基底クラスです。
	/// </summary>
	public abstract class ServiceRequest {

		/// <summary>スキルを指定しない依頼のスキル名</summary>
		public const string DUMMY_SKILL = "dummy";

		protected IAppContext appContext;
		protected Utility.IContact contact;

		/// <summary>
		/// インスタンスを生成します。
		/// </summary>
		/// <param name="userCid">相手のcontactid</param>
		/// <param name="skill">スキル名。自分のスキルにも "dummy" にも当たらなければ Skill は null</param>
		protected ServiceRequest(string userCid, string skill, IAppContext appContext, DateTime requestDateTime) {
			this.appContext = appContext;
			UserCid = userCid;
			RequestDateTime = requestDateTime;
			// "dummy" is accepted without a check. Any other skill must match the Code of one of
			// the self contact's skills, otherwise Skill stays null.
			if(skill == DUMMY_SKILL || (!string.IsNullOrEmpty(skill) &&
				appContext.ContactManager.SelfContact.Skills.Any(s => s.Code == skill))) {
				Skill = new SkillInfo(skill);
			}
		}

		/// <summary>相手のcontactid</summary>
		public virtual string UserCid { get; protected set; }

		/// <summary>相手のContact（初めて読まれたときに探す）</summary>
		public virtual Utility.IContact Contact {
			get {
				if(contact == null) {
					// A null result is not cached, so the lookup is repeated on every read until a
					// contact is found.
					contact = appContext.getContact(UserCid);
				}
				return contact;
			}
		}

		/// <summary>依頼種別（"skill", "appoint", "join_invitation"。発信・参加は null）</summary>
		public string RequestType { get; protected set; }

		/// <summary>スキル情報（不明なスキルは null）</summary>
		public SkillInfo Skill { get; protected set; }

		/// <summary>依頼日時</summary>
		public DateTime RequestDateTime { get; protected set; }

		/// <summary>相手の表示名（Contactがなければcontactid）</summary>
		public string UserName {
			get {
				var c = Contact;
				// An empty display name also falls back to the contactid.
				return (c != null && !string.IsNullOrEmpty(c.DisplayName)) ? c.DisplayName : UserCid;
			}
		}

		/// <summary>
		/// 相手のプレゼンスがこの依頼を受けられる状態かどうか。
		/// </summary>
		public bool IsRequestPossible(vc_cli.Session.PresenceStateType presence) {
			return RequestPossiblePresenceTypes.Contains(presence);
		}

		/// <summary>
		/// 依頼日時から着信タイムアウト（AppRingingTimeoutInterval）を過ぎたかどうか。
		/// </summary>
		public bool IsTimeout() {
			// Inclusive bound: with an interval of 30000 ms, a request exactly 30 s old has
			// already timed out.
			return (DateTime.Now - RequestDateTime).TotalMilliseconds >= Properties.Settings.Default.AppRingingTimeoutInterval;
		}

		/// <summary>
		/// 会議に参加するゲストのContact。
		/// </summary>
		public virtual Utility.IContact GetAttendeeGuestContact() {
			// Subclasses override this when the attending guest is not the requesting contact.
			return Contact;
		}

		/// <summary>
		/// この依頼を受けられる相手のプレゼンス。
		/// </summary>
		public abstract List<vc_cli.Session.PresenceStateType> RequestPossiblePresenceTypes { get; }
	}
}
