// The app's resource ids (what the Xamarin build generates from Resources/ as Resource.designer.cs):
// each id names the XML element or file beside it in Resources/.
namespace WelvaFen
{
    public partial class Resource
    {
        public partial class Drawable
        {
            public const int notification_contact_default_photo_round = 0x7f020000;
        }

        public partial class Id
        {
            public const int tutorial_first_crunch_popup_linear_layout = 0x7f060000;
        }

        public partial class Raw
        {
            public const int init_settings = 0x7f040000;
            public const int crunch = 0x7f040001;
            public const int bar_open_or_close = 0x7f040002;
            public const int list_update = 0x7f040003;
            public const int color_click = 0x7f040004;
            public const int welvafen_sound_reshit = 0x7f040005;
            public const int update_ok = 0x7f040006;
        }

        public partial class String
        {
            public const int APPSFLYER_KEY = 0x7f050000;
            public const int GOOGLE_ANALYTICS_KEY = 0x7f050001;
            public const int first_written_state = 0x7f050002;
            public const int UnKnown = 0x7f050003;
            public const int Today = 0x7f050004;
            public const int Yesterday = 0x7f050005;
            public const int invite_via = 0x7f050006;
            public const int InviteDefaultText = 0x7f050007;
            public const int CrunchStarted = 0x7f050008;
            public const int CrunchWillBeSentSoon = 0x7f050009;
            public const int CrunchWillBeRemoved = 0x7f05000a;
            public const int group_favorites = 0x7f05000b;
            public const int group_most_contacted = 0x7f05000c;
            public const int group_favorites_and_most_contacted = 0x7f05000d;
            public const int group_all_contacts = 0x7f05000e;
            public const int group_welvafen = 0x7f05000f;
            public const int group_not_welvafen = 0x7f050010;
            public const int state_available = 0x7f050011;
            public const int state_busy = 0x7f050012;
            public const int state_do_not_disturb = 0x7f050013;
            public const int state_none = 0x7f050014;
            public const int calendar_event = 0x7f050015;
            public const int business_changed_open_close = 0x7f050016;
            public const int GCM_SENDER_ID = 0x7f050017;
            public const int RAYGUN_KEY = 0x7f050018;
        }
    }
}
