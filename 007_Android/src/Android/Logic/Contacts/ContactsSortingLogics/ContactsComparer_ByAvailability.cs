using WelvaFen.Logics.Contacts;
using SharedCommuncationObjects;
using System.Collections.Generic;

namespace WelvaFen
{
    /// <summary>
    /// Comparer that sort contacts by their availablity
    /// Sorting Order:
    /// 1. Normal
    /// 2. I am busy
    /// 3. I need space
    /// 4. Regular
    /// </summary>
    public class ContactsComparer_ByAvailability : IComparer<Contact>
    {
        #region IComparer<Contact> Members

        int IComparer<Contact>.Compare(Contact c1, Contact c2)
        {
            if (c1.IsInWelvaFen && c2.IsInWelvaFen)
            {
                if (c1.Availability == ManualAvailabilityStateEnum.White)
                {
                    if (c2.Availability == ManualAvailabilityStateEnum.Orange)
                        return -1;
                    else if (c2.Availability == ManualAvailabilityStateEnum.Red)
                        return -1;
                }
                if (c1.Availability == ManualAvailabilityStateEnum.Orange)
                {
                    if (c2.Availability == ManualAvailabilityStateEnum.White)
                        return 1;
                    else if (c2.Availability == ManualAvailabilityStateEnum.Red)
                        return -1;
                }
                if (c1.Availability == ManualAvailabilityStateEnum.Red)
                {
                    if (c2.Availability == ManualAvailabilityStateEnum.White)
                        return 1;
                    else if (c2.Availability == ManualAvailabilityStateEnum.Orange)
                        return 1;
                }
            }
            else
            {
                if (!c1.IsInWelvaFen && c2.IsInWelvaFen)
                    return 1;
                if (!c2.IsInWelvaFen && c1.IsInWelvaFen)
                    return -1;
            }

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
