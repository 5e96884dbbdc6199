using System;
using System.ComponentModel;
using System.Windows;
using ConciergeApp.UI.Helper;

namespace ConciergeApp.UI
{
	// 連絡フォームコンタクト
	class Contact
	{
		/// <summary>
		/// 連絡フォームコンタクト
		/// </summary>
		public Contact()
		{
		}

		/// <summary>
		/// DisplayName(What's your full name)
		/// </summary>
		public string DisplayName { get; set; }
		/// <summary>
		/// DisplayPresenceType(How can we contact you?)
		/// </summary>
		public string DisplayPresenceType { get; set; }

		/// <summary>
		/// ContactID
		/// </summary>
		public Guid ContactID { get; set; }
		/// <summary>
		/// gets the team of presence
		/// </summary>
		public string GetPresence { get; set; }
	}
}
