/*
 * Defines the event objects used by the app's state handling: a base Event carrying an EventType
 * and an optional untyped payload, and subclasses that add read-only fields for particular event
 * types. Most subclasses fix their EventType in the call to the base constructor, while
 * DirectMessageEvent and SDKReceivedCallResponseEvent take it from their caller. Each subclass
 * overrides ToString to print its runtime class name and some of its fields.
 */
using System;

namespace ConciergeApp.States
{
    public class Event
    {
        /// <summary>
        /// Values are grouped by source: 1 to 27 are user actions, 28 to 62 are SDK notifications,
        /// and 63 to 67 are app-side conditions such as timeouts and updates. The explicit numbers
        /// keep each value fixed if members are moved.
        /// </summary>
        public enum EventType
        {
			Initialized = 0,
            UIDoLogin           =   1,
            UIDoLogout          =   2,
            UIDoCheck           =   3,
            UIExitApplication   =   4,
			UIToggleStandby = 5,
			UISendCallBySkill = 6,
			UISendCallByAppoint = 7,
			UIJoinConference = 8,
			UIJoinInvitation = 9,
			UIJoinInvitationCancel = 10,
			UICancelCall = 11,
			UIAcceptCall = 12,
			UIRejectCall = 13,
			UIStartScreenSharing = 14,
			UIEndScreenSharing = 15,
			UIStartHolding = 16,
			UIEndHolding = 17,
			UIStartWriting = 18,
			UIEndWriting = 19,
			UIClearWriting = 20,
			UISelfVideoOn = 21,
			UISelfVideoOff = 22,
			UISwitchGuestCamera = 23,
			UILeaveConference = 24,
			UIStartShareDigitalCanvas = 25,
			UIStartRecordingConference=26,
			UIStopRecordingConference=27,

            SDKAuthSuccess             =   28,
            SDKAuthError               =   29,
            SDKSessionLoginSuccess     =   30,
            SDKSessionLogout           =   31,
            SDKSessionError            =   32,
            SDKContactPresenceChanged  =   33,
            SDKConferenceActive        =   34,   // 最初のユーザーを会議に招待成功
            SDKConferenceLeaving       =   35,
            SDKConferenceEnded         =   36,
            SDKConferenceError         =   37,
            SDKConferenceRinging       =   38,   // 相手のところで着信した
            SDKInviteAccepted          =   39,	 // 2人以上で会議に参加
            SDKInviteRejected          =   40,
            SDKJoinAccepted            =   41,
			SDKStartScreenSharing = 42,
			SDKEndScreenSharing = 43,
			SDKRecordingStarted = 44,
			SDKRecordingCompleted = 45,
			SDKRecorderException = 46,
			SDKSendReportEnded = 47,

			SDKReceivedCall = 48,
			SDKReceivedCancelCall = 49,	// 着信メッセージキャンセル
			SDKReceivedAcceptCall = 50,
			SDKReceivedRejectCall = 51,
			SDKReceivedDeviceInfo = 52,
			SDKReceivedStartHolding = 53,
			SDKReceivedEndHolding = 54,
			SDKReceivedStartWriting = 55,
			SDKReceivedClearWriting = 56,
			SDKReceivedEndWriting = 57,
			SDKReceivedErrorWriting = 58,
			SDKReceivedSwitchCameraSuccess = 59,
			SDKReceivedSwitchCameraError = 60,
			SDKReceivedJoin = 61,
			SDKReceivedJoinResponse = 62,

			AppConnectingTimeout = 63,
			AppRingingTimeout = 64,
			AppUpdateNeeded = 65,
			AppUpdateSkipped = 66,
			AppTimeoutDeviceInfo = 67,
        }

        /// <summary>
        /// The setter is protected, so only Event and its subclasses can change the type after
        /// construction.
        /// </summary>
        public Event.EventType Type { get; protected set; }
        /// <summary>
        /// Set only through the constructor; none of the subclasses below pass it, so for them
        /// AdditionalInfo stays null.
        /// </summary>
        private object mAdditionalInfo = null;
        public Event(EventType type, object additionalInfo = null)
        {
            this.Type = type;
            mAdditionalInfo = additionalInfo;
        }

        /// <summary>
        /// Prints only the enum member name, such as "UIDoLogin"; subclasses replace this with
        /// their class name plus fields.
        /// </summary>
        public override string ToString()
        {
            return Type.ToString();
        }

        public object AdditionalInfo
        {
            get { return mAdditionalInfo; }
        }
    }

    /// <summary>
    /// ユーザー操作に関するイベント
    /// </summary>
    public class UIDoLoginEvent : Event
    {
        /// <summary>
        /// All three values are stored as given, with no checks for null or empty strings.
        /// </summary>
        public readonly string cid;
        public readonly string email;
        public readonly string password;
        public UIDoLoginEvent(string cid, string email, string password)
            : base(Event.EventType.UIDoLogin)
        {
            this.cid = cid;
            this.email = email;
            this.password = password;
        }

        /// <summary>
        /// Only the class name and email are printed; cid and password are left out of the string.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}: Email={1}", GetType().Name, email);
        }
    }

    public class UIStartScreenSharingEvent : Event
    {
        public readonly string screenId;
        public readonly IntPtr screenHandle;
		public readonly bool isScreenShare;

		/// <summary>
		/// The parameterless form leaves screenId null and sets isScreenShare to true. The string
		/// form below stores the id and sets the flag to false, so the flag shows which constructor
		/// built the event.
		/// </summary>
		public UIStartScreenSharingEvent()
			: base(Event.EventType.UIStartScreenSharing)
		{
			this.isScreenShare = true;
		}

		public UIStartScreenSharingEvent(string screenId)
			: base(Event.EventType.UIStartScreenSharing)
        {
            this.screenId = screenId;
			this.isScreenShare = false;
        }

        public override string ToString()
        {
			return string.Format("{0}: isScreenShare={1}, ScreenId={2}", GetType().Name, isScreenShare, screenId);
        }
    }

    /// <summary>
    /// プリゼンスの変化通知
    /// </summary>
    public class SDKContactPresenceChangedEvent : Event
    {
        public readonly ConciergeApp.Utility.AppType appType;
        public readonly string cid;
        public readonly vc_cli.Session.PresenceStateType presence;

		/// <summary>
		/// Holds the dictionary instance that the contact's getExtendedStatus returned.
		/// </summary>
		public readonly System.Collections.Generic.Dictionary<string, string> extendedStatus;

		/// <summary>
		/// Each field is read once from the contact's getters, so a null contact throws before any
		/// field is set.
		/// </summary>
		public SDKContactPresenceChangedEvent(ConciergeApp.Utility.IContact contact)
            : base(Event.EventType.SDKContactPresenceChanged)
        {
            this.appType = contact.getAppType();
            this.cid = contact.getCid();
            this.presence = contact.getPresenceType();
			this.extendedStatus = contact.getExtendedStatus();
        }
        /// <summary>
        /// extendedStatus and appType are not included in the printed string.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}: CID={1}, Presence={2}", GetType().Name, cid, presence);
        }
    }

    /// <summary>
    /// Direct Messageを受けた
    /// </summary>
    public class DirectMessageEvent : Event
    {
        public readonly string from;
        /// <summary>
        /// Protected, so this is only built through subclasses, which supply both the event type
        /// and the sender.
        /// </summary>
        protected DirectMessageEvent(Event.EventType type, string from)
            : base(type)
        {
            this.from = from;
        }

        public override string ToString()
        {
            return string.Format("{0}: from={1}", GetType().Name, from);
        }
    }

    public class SDKReceivedCallEvent : DirectMessageEvent
    {
        public readonly string skill;
		public readonly string requestType;
		/// <summary>
		/// Set to DateTime.Now (local time) when the event object is created, not taken from the
		/// incoming message.
		/// </summary>
		public readonly DateTime RequestDateTime;

		/// <summary>
		/// The parameter order is from, requestType, skill, while the fields are assigned in the
		/// order skill, then requestType.
		/// </summary>
		public SDKReceivedCallEvent(string from, string requestType, string skill)
            : base(Event.EventType.SDKReceivedCall, from)
        {
            this.skill = skill;
			this.requestType = requestType;
			this.RequestDateTime = DateTime.Now;
        }
		public override string ToString()
		{
			return string.Format("{0}: from={1}, requestType={2} skill={3}", GetType().Name, from, requestType, skill);
		}
    }

	public class SDKReceivedCancelCallEvent : DirectMessageEvent
	{
		/// <summary>
		/// Carries only the sender; it adds no fields beyond DirectMessageEvent.
		/// </summary>
		public SDKReceivedCancelCallEvent(string from)
			: base(Event.EventType.SDKReceivedCancelCall, from)
		{
		}
	}

	public class SDKReceivedCallResponseEvent : DirectMessageEvent
	{
		public readonly string requestType;
		public readonly string responseType;
		public readonly string skill;
		public readonly DateTime RequestDateTime;

		/// <summary>
		/// Unlike the other SDK events, the type comes from the caller, so one class can carry any
		/// EventType passed in.
		/// </summary>
		public SDKReceivedCallResponseEvent(Event.EventType eventType, string from, string requestType, string skill, string responseType)
			: base(eventType, from)
		{
			this.skill = skill;
			this.requestType = requestType;
			this.responseType = responseType;
			// Stamped with the local time at construction, in the same way as
			// SDKReceivedCallEvent.
			this.RequestDateTime = DateTime.Now;
		}
		/// <summary>
		/// responseType is not part of the printed string.
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0}: from={1}, requestType={2}, skill={3}", GetType().Name, from, requestType, skill);
		}
	}

	public class SDKConferenceRingingEvent : Event
	{
		public readonly string cid;
		/// <summary>
		/// The cid is stored as given and only printed by ToString.
		/// </summary>
		public SDKConferenceRingingEvent(string cid)
			: base(Event.EventType.SDKConferenceRinging)
		{
			this.cid = cid;
		}

		public override string ToString()
		{
			return string.Format("{0}: cid={1}", GetType().Name, cid);
		}
	}

	public class SDKConferenceActiveEvent : Event
	{
		public readonly string confId;
		/// <summary>
		/// Keeps the conference id passed in by the caller.
		/// </summary>
		public SDKConferenceActiveEvent(string confId)
			: base(Event.EventType.SDKConferenceActive)
		{
			this.confId = confId;
		}

		public override string ToString()
		{
			return string.Format("{0}: confId={1}", GetType().Name, confId);
		}
	}

	public class UIJoinConferenceEvent : Event
	{
		public readonly string contactId;
		/// <summary>
		/// contactId is stored as passed; this class does no lookup or validation.
		/// </summary>
		public UIJoinConferenceEvent(string contactId)
			: base(Event.EventType.UIJoinConference)
		{
			this.contactId = contactId;
		}

		public override string ToString()
		{
			return string.Format("{0}: contactId={1}", GetType().Name, contactId);
		}
	}

	public class UISendCallByAppointEvent : Event
	{
		public readonly string contactId;
		/// <summary>
		/// Holds only the target contact id for the appointment call.
		/// </summary>
		public UISendCallByAppointEvent(string contactId)
			: base(Event.EventType.UISendCallByAppoint)
		{
			this.contactId = contactId;
		}

		public override string ToString()
		{
			return string.Format("{0}: contactId={1}", GetType().Name, contactId);
		}
	}

	public class SDKInviteRejectedEvent : Event
	{
		public readonly string contactId;
		/// <summary>
		/// Records which contact's invitation was rejected.
		/// </summary>
		public SDKInviteRejectedEvent(string contactId)
			: base(Event.EventType.SDKInviteRejected)
		{
			this.contactId = contactId;
		}

		public override string ToString()
		{
			return string.Format("{0}: contactId={1}", GetType().Name, contactId);
		}
	}

	public class SDKReceivedDeviceInfoEvent : Event
	{
		public string ContactId { get; private set; }
		public int DisplayNum { get; private set; }
		public string GuestMainCameraName { get; private set; }
		public string GuestSubCameraName { get; private set; }

		/// <summary>
		/// displayNum arrives as text and is converted with int.Parse. Null, non-numeric or
		/// out-of-range text throws from the constructor, so no event is created. For example, "2"
		/// gives DisplayNum 2.
		/// </summary>
		public SDKReceivedDeviceInfoEvent(string contactId, string displayNum, string mainCameraName, string subCameraName)
			: base(Event.EventType.SDKReceivedDeviceInfo)
		{
			this.ContactId = contactId;
			this.DisplayNum = int.Parse(displayNum);
			this.GuestMainCameraName = mainCameraName;
			this.GuestSubCameraName = subCameraName;
		}

		public override string ToString()
		{
			// The label printed before DisplayNum reads "displayName", while the value comes from
			// DisplayNum.
			return string.Format("{0}: contactId={1}, displayName={2}, mainCameraName={3}, subCameraName={4}", GetType().Name, ContactId, DisplayNum, GuestMainCameraName, GuestSubCameraName);
		}
	}

	public class SDKRecordingCompletedEvent : Event
	{
		/// <summary>
		/// Setter is private, so the message can only be set when the event is constructed.
		/// </summary>
		public string errorMessage { private set; get; }

		/// <summary>
		/// Stores the message as given, which may be null or empty.
		/// </summary>
		public SDKRecordingCompletedEvent(string errorMessage)
			: base(Event.EventType.SDKRecordingCompleted)
		{
			this.errorMessage = errorMessage;
		}

		public override string ToString()
		{
			return string.Format("{0}: errorMessage={1}", GetType().Name, errorMessage);
		}
	}

	public class SDKRecorderExceptionEvent : Event
	{
		/// <summary>
		/// Same pattern as SDKRecordingCompletedEvent: a private setter and a single assignment in
		/// the constructor.
		/// </summary>
		public string errorMessage { private set; get; }

		public SDKRecorderExceptionEvent(string errorMessage)
			: base(Event.EventType.SDKRecorderException)
		{
			this.errorMessage = errorMessage;
		}

		public override string ToString()
		{
			return string.Format("{0}: errorMessage={1}", GetType().Name, errorMessage);
		}
	}
}
