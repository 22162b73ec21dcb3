/*
 * Holds process-wide static row objects for the contacts, WelvaFen, recents and profile lists,
 * plus a flag for showing contact pictures. These are created when the nested Resources class is
 * first used, and every caller shares the same instances and flag value.
 */
using WelvaFen.ContactRow;
using WelvaFen.Fragments;

namespace WelvaFen
{
    public class GlobalUI
    {
        #region Members and Properties

        public class Resources
        {
            public static ContactsListRow s_ContactsListRow = new ContactsListRow();
            public static WelvaFenListRow s_WelvaFenListRow = new WelvaFenListRow();
            public static RecentsListRow s_RecentsListRow = new RecentsListRow();
            public static MyProfileCrunchesRow s_MyProfileCrunchesRow = new MyProfileCrunchesRow();

            /// <summary>
            /// "Global" preferences for DisplayPicturesInList and DisplayPicturesInSearch.
            /// </summary>
            public static bool ShowContactsPictures = true;
        }

        #endregion
    }
}
