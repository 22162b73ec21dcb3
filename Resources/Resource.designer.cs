// The app's resource ids (what the Xamarin build generates from Resources/ as Resource.designer.cs):
// each id names the XML element or file beside it in Resources/.
namespace WelvaFen
{
    public partial class Resource
    {
        public partial class Layout
        {
            public const int notification_48_tutorial_collapsed = 0x7f030000;
            public const int notification_48_tutorial_expanded = 0x7f030001;
            public const int notification_crunch_single = 0x7f030002;
            public const int notification_crunch_single_expanded = 0x7f030003;
            public const int notification_simple_message = 0x7f030004;
        }

        public partial class Drawable
        {
            public const int notification_contact_default_photo_round = 0x7f020000;
            public const int icon_welvafen = 0x7f020001;
            public const int notification_tutorial_dismiss = 0x7f020002;
            public const int notification_tutorial_dont_show_again = 0x7f020003;
            public const int notification_tutorial_go_to_app = 0x7f020004;
            public const int notification_tutorial_title_icon = 0x7f020005;
            public const int tutorial_notification_icon = 0x7f020006;
        }

        public partial class Id
        {
            public const int tutorial_first_crunch_popup_linear_layout = 0x7f060000;
            public const int all_collapsed = 0x7f060001;
            public const int contactImage = 0x7f060002;
            public const int leftButton = 0x7f060003;
            public const int leftButton_image = 0x7f060004;
            public const int leftButton_text = 0x7f060005;
            public const int middleButton = 0x7f060006;
            public const int middleButton_image = 0x7f060007;
            public const int middleButton_text = 0x7f060008;
            public const int rightButton = 0x7f060009;
            public const int rightButton_crunch = 0x7f06000a;
            public const int rightButton_image = 0x7f06000b;
            public const int rightButton_text = 0x7f06000c;
            public const int rlCallContact = 0x7f06000d;
            public const int rlMessage = 0x7f06000e;
            public const int rlNotRelevant = 0x7f06000f;
            public const int timeStamp = 0x7f060010;
            public const int title = 0x7f060011;
            public const int top_area_image = 0x7f060012;
            public const int top_area_title = 0x7f060013;
            public const int tutorial_text = 0x7f060014;
            public const int tvCrunchMessage = 0x7f060015;
            public const int tvMessage = 0x7f060016;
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
            public const int CrunchSummary = 0x7f050019;
            public const int CrunchedYou = 0x7f05001a;
            public const int HasJoinedWelvaFen = 0x7f05001b;
            public const int IsAvailable = 0x7f05001c;
            public const int NewCrunches = 0x7f05001d;
            public const int dismiss = 0x7f05001e;
            public const int dont_show_again = 0x7f05001f;
            public const int firstTimeInConversation = 0x7f050020;
            public const int firstTimeLowBattery = 0x7f050021;
            public const int firstTimeSilentMode = 0x7f050022;
            public const int firstTimeVibrateMode = 0x7f050023;
            public const int notification_tutorial_title = 0x7f050024;
            public const int notification_tutorial_title_no_count = 0x7f050025;
            public const int to_app = 0x7f050026;
            public const int tutorial_text_called_contact_not_crunched = 0x7f050027;
            public const int tutorial_text_crunched_contact_is_available = 0x7f050028;
            public const int tutorial_text_first_time_you_were_crunched = 0x7f050029;
        }
    }
}
