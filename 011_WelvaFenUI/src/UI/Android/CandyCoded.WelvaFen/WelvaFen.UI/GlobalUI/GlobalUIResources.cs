/*
 * Holds app-wide static state: a shared Context and, in the nested Resources class, one list-row
 * instance per row type, created when that class is first used, plus a flag for showing contact
 * pictures.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using WelvaFen.ContactRow;

namespace WelvaFen
{
    class GlobalUI 
    {
        public static Context s_GlobalContext;
         
        public class Resources
        {
            public Resources() {}

            /*
             * General
             */
            public static ContactsListRow   s_ContactsListRow = new ContactsListRow();
            public static WelvaFenListRow    s_WelvaFenListRow = new WelvaFenListRow();
            public static RecentsListRow    s_RecentsListRow = new RecentsListRow();
            public static MyProfileCrunchesRow    s_MyProfileCrunchesRow = new MyProfileCrunchesRow();

            public static bool ShowContactsPictures = true;


        }//class Resources
    }
}//namespace WelvaFen
