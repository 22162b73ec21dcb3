using WelvaFen.Logics.Contacts;
using System.Collections.Generic;

namespace WelvaFen
{
    public class ContactsComparer_ByName : IComparer<Contact>
    {
        #region IComparer<Contact> Members

        int IComparer<Contact>.Compare(Contact c1, Contact c2)
        {
            if (Android.Text.TextUtils.IsEmpty(c1.DisplayName) && Android.Text.TextUtils.IsEmpty(c2.DisplayName))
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
