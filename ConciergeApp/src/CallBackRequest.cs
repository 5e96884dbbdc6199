/*
 * Represents a callback service request. It passes all its arguments to ServiceRequest unchanged,
 * leaves RequestType null, and accepts only the AVAILABLE presence state.
 */
using System;

namespace ConciergeApp {
	/// <summary>
	/// CallBackコンテクストを表現するクラスです。
	/// </summary>
	public class CallBackRequest : ServiceRequest {
		/// <summary>
		/// インスタンスを生成します。
		/// </summary>
		public CallBackRequest(string guestContactId,
                               string skill,
                               IAppContext appContext,
                               System.DateTime requestDateTime)
			: base(guestContactId, skill, appContext, requestDateTime) {
			RequestType = null;
		}

		/// <summary>
		/// A new single-item list is built on each read, so a caller that changes it affects no
		/// other caller.
		/// </summary>
		public override System.Collections.Generic.List<vc_cli.Session.PresenceStateType> RequestPossiblePresenceTypes {
			get {
				return new System.Collections.Generic.List<vc_cli.Session.PresenceStateType>(){vc_cli.Session.PresenceStateType.AVAILABLE};
			}
		}
	}
}
