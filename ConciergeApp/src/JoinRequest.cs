/*
 * Represents a join request. The constructor receives the concierge's cid, and a guest contact may
 * be attached later. Contact and UserCid follow the guest once GuestContact is set and otherwise
 * fall back to the concierge. The ConciergeContact setter updates the base contact and cid only
 * while no guest is set, so a guest set first is not overwritten.
 */
namespace ConciergeApp {

	/// <summary>
	/// Joinコンテクスト(ユーザーからのJoin)を表現するクラスです。
	/// </summary>
	public class JoinRequest : ServiceRequest {

		/// <summary>
		/// インスタンスを生成します。
		/// </summary>
		/// <param name="conciergeCid">コンシェルジュのcontactid</param>
		public JoinRequest(string conciergeCid,
                            string skill,
                            IAppContext appContext,
                            System.DateTime requestDateTime)
			: base(conciergeCid, skill, appContext, requestDateTime) {
			ConciergeContact = this.appContext.getContact(conciergeCid);
			Skill = new SkillInfo(skill);
			RequestType = null;
		}

		/// <summary>joinしてきたゲストのContact</summary>
		private Utility.IContact guestContact;
		/// <summary>joinされたコンシェルジュのContact</summary>
		private Utility.IContact conciergeContact;

		public override string UserCid {
			get {
				if(Contact != null) {
					return Contact.getCid();
				}
				return base.UserCid;
			}
		}

		public override Utility.IContact Contact {
			get {
				if(GuestContact != null) {
					return GuestContact;
				}
				return this.ConciergeContact;
			}
		}

		public Utility.IContact GuestContact {
			get {
				return this.guestContact;
			}
			set {
				this.guestContact = value;
				this.contact = value;
				// Writing base.UserCid keeps the base class's cid in step with the guest, so code
				// reading it sees the guest rather than the concierge.
				base.UserCid = value.getCid();
			}
		}
		public Utility.IContact ConciergeContact {
			get {
				return this.conciergeContact;
			}
			set {
				this.conciergeContact = value;
				if(this.guestContact == null) {
					this.contact = value;
					base.UserCid = value.getCid();
				}
			}
		}

		/// <summary>
		/// Returns the guest when one is set; otherwise returns Contact, which is then the
		/// concierge.
		/// </summary>
		public override Utility.IContact GetAttendeeGuestContact() {
			if(GuestContact == null) {
				return this.Contact;
			}
			return GuestContact;
		}

		public override System.Collections.Generic.List<vc_cli.Session.PresenceStateType> RequestPossiblePresenceTypes {
			get {
				return new System.Collections.Generic.List<vc_cli.Session.PresenceStateType>(){vc_cli.Session.PresenceStateType.ON_LINE};
			}
		}
	}
}
