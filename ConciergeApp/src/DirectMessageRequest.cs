/*
 * Represents a direct-message request whose RequestType, "appoint" by default, decides which
 * checks the constructor runs and which presence states the request accepts.
 */
using System.Linq;

namespace ConciergeApp {
	/// <summary>
	/// ダイレクトメッセージコンテクストを表現するクラスです。
	/// </summary>
	public class DirectMessageRequest : ServiceRequest {

		private static readonly log4net.ILog log =
    log4net.LogManager.GetLogger(typeof(DirectMessageRequest));

		/// <summary>
		/// インスタンスを生成します。
		/// </summary>
		/// <param name="guestContactId">ゲストのcontactid</param>
		public DirectMessageRequest(string guestContactId,
                                    string skill,
                                    IAppContext appContext,
                                    System.DateTime requestDateTime,
									string requestType = "appoint")
			: base(guestContactId, skill, appContext, requestDateTime) {

			RequestType = requestType;

			// For "appoint", the requesting cid must appear in the app's contact list or the
			// constructor throws. An empty skill becomes a SkillInfo with an empty name.
			if(requestType == "appoint") {
				var listedContact = appContext.ContactManager.ContactList.FirstOrDefault(x => (x.getCid() == UserCid));
				if(listedContact == null) {
					if(log.IsWarnEnabled) {
						log.WarnFormat("not contact-relation app requested to this app, contactId={0}", UserCid);
					}
					throw new System.Exception("no-relation contact requested to app. contact");
				}

				if(string.IsNullOrEmpty(skill)) {
					Skill = new SkillInfo("");
				}
				
			} else if(requestType == "skill") {
				if(Skill == null) {
					if(log.IsWarnEnabled) {
						log.WarnFormat("contact requested skill as null, contactId={0}", UserCid);
					}
					throw new System.Exception("contact requested skill as null");
				}
			}
		}

		public override System.Collections.Generic.List<vc_cli.Session.PresenceStateType> RequestPossiblePresenceTypes {
			get {
				// "skill" and "appoint" need AVAILABLE, "join_invitation" needs ON_LINE, and any
				// other value, including null, yields an empty list.
				switch (RequestType) {
					case "skill":
					case "appoint":
						return new System.Collections.Generic.List<vc_cli.Session.PresenceStateType>() { vc_cli.Session.PresenceStateType.AVAILABLE };
					case "join_invitation":
						return new System.Collections.Generic.List<vc_cli.Session.PresenceStateType>() { vc_cli.Session.PresenceStateType.ON_LINE };
					default:
						return new System.Collections.Generic.List<vc_cli.Session.PresenceStateType>();
				}
			}
		}

	}
}
