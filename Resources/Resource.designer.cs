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

        public partial class Raw
        {
            public const int init_settings = 0x7f040000;
        }

        public partial class String
        {
            public const int APPSFLYER_KEY = 0x7f050000;
            public const int GOOGLE_ANALYTICS_KEY = 0x7f050001;
            public const int first_written_state = 0x7f050002;
        }
    }
}
