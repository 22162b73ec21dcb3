/*
 * Holds the views of one invite-contact row. They are found once when the row is inflated and kept
 * in the row's Tag, so a recycled row skips repeated view lookups.
 */
using System;
using Android.Widget;
using WelvaFen.Helpers;

namespace WelvaFen.Fragments.Share
{
    public class InviteContactViewHolder : Java.Lang.Object
    {
        public ImageView share_check_mark { get; set; }

        public TextView m_ContactFirstLetterTextView { get; set; }

        public ImageView m_contactImage { get; set; }

        public TextView m_contact_name { get; set; }

        public TextView m_contact_times_contacted { get; set; }

        public TextView was_invited_text { get; set; }

        public LinearLayout share_contact_row { get; set; }
    }
}
