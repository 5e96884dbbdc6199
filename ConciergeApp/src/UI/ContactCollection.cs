/*
 * A list of Contact items with only a default constructor, adding no behavior.
 */
using System.Collections.Generic;
using System.Windows;
using ConciergeApp.UI.Helper;

namespace ConciergeApp.UI
{
	/// <summary>
	/// To Contact
	/// </summary>
	internal class ContactCollection : List<Contact>
	{
		public ContactCollection() : base()
		{

		}
	}
}
