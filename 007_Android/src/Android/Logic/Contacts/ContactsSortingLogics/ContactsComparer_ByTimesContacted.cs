using System.Collections.Generic;
using WelvaFen.Logics.Contacts;

namespace WelvaFen
{
	public class ContactsComparer_ByTimesContacted : IComparer<Contact>
	{
		#region IComparer<Contact> Members

		int IComparer<Contact>.Compare(Contact c1, Contact c2)
		{
			if (c1.TimesContacted > c2.TimesContacted)
				return -1;
			if (c1.TimesContacted < c2.TimesContacted) 
					return 1;

			if (Android.Text.TextUtils.IsEmpty(c1.DisplayName) && Android.Text.TextUtils.IsEmpty (c2.DisplayName))
				return 0;
			else if (Android.Text.TextUtils.IsEmpty(c1.DisplayName))
				return 1;
			else if (Android.Text.TextUtils.IsEmpty(c2.DisplayName))
				return -1;

		    return c1.DisplayName.CompareTo(c2.DisplayName);
		}

		#endregion
	}
}
