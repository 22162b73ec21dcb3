/*
 * Translates between theme keys stored in preferences, theme style resource ids and localized
 * theme display names. GetCurrentThemeID reads the stored key, and ApplyTheme uses the resulting
 * id. SetThemeByStringName stores the key that matches a display name, and
 * GetCurrentThemeStringName maps the stored key back to that name. Unknown or empty values fall
 * back to the default style id or to an empty string.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using CandyCoded.WelvaFen;
using System;
using System.Text;

namespace WelvaFen
{
    public class ThemesManager
    {

         
        //COLOR THEME VARAIBLES

        public static string THEME_LIGHT_WELVAFEN = "light_welvafen"; 
        /// <summary>
        /// These keys are what gets persisted. SetThemeByStringName and both getters compare
        /// against them, so changing one leaves themes already saved under the old value unmatched.
        /// </summary>
        public static string THEME_LIGHT_BLUE = "light_blue"; 
        public static string THEME_LIGHT_GREEN = "light_green";
        public static string THEME_LIGHT_RED = "light_red";

        
        //COLOR THEME METHODS

        public static int GetCurrentThemeID(Context context)
        {

            // This default is used when the context is null, nothing is stored, or the stored key
            // matches none of the four. For example, a stored "light_green" yields
            // Theme_WelvaFen_Light_Green, while an unrecognized key keeps this value.
            int currentTheme = Resource.Style.Theme_WelvaFen_Light_WelvaFen;

            if (context != null)
            {
                string themeStr = WelvaFenSharedPreferences.GetCurrentTheme(context);
                if (!TextUtils.IsEmpty(themeStr))
                {
                    if (themeStr.Equals(THEME_LIGHT_WELVAFEN))
                        currentTheme = Resource.Style.Theme_WelvaFen_Light_WelvaFen;
                    if (themeStr.Equals(THEME_LIGHT_BLUE))
                        currentTheme = Resource.Style.Theme_WelvaFen_Light_Blue;
                    if (themeStr.Equals(THEME_LIGHT_GREEN))
                        currentTheme = Resource.Style.Theme_WelvaFen_Light_Green;
                    if (themeStr.Equals(THEME_LIGHT_RED))
                        currentTheme = Resource.Style.Theme_WelvaFen_Light_Red;
                }
            }


            return currentTheme;
        }

        public static void ApplyTheme(Context context)
        {
            int theme = GetCurrentThemeID(context);

            // context must not be null: GetCurrentThemeID tolerates null, but this line
            // dereferences it. The theme is set on the application context first, then on the
            // given context.
            Context ctx = context.ApplicationContext;

            if (ctx != null && context != ctx)
                ApplyTheme(ctx, theme);

            ApplyTheme(context, theme);

        }

        private static void ApplyTheme(Context context, int themeID)
        {
            Context ctx = context.ApplicationContext;

            // The recursion ends at the application context, whose ApplicationContext is itself.
            if (ctx != null && context != ctx)
                ApplyTheme(ctx, themeID);

            context.SetTheme(themeID);
        }


        public static void SetThemeByStringName(Context context, string themeStringName)
        {

            // Null or empty names are ignored, and a name matching none of the four resources
            // leaves the stored theme unchanged.
            if (TextUtils.IsEmpty(themeStringName))
                return;

            // Names are compared against strings from the application's resources in the current
            // locale. The caller must therefore pass the same localized display text that
            // GetCurrentThemeStringName returns.
            if (themeStringName.Equals(Android.App.Application.Context.Resources.GetString(Resource.String.theme_light_welvafen)))
                WelvaFenSharedPreferences.SetCurrentTheme(THEME_LIGHT_WELVAFEN);
            if (themeStringName.Equals(Android.App.Application.Context.Resources.GetString(Resource.String.theme_light_blue)))
                WelvaFenSharedPreferences.SetCurrentTheme(THEME_LIGHT_BLUE);
            if (themeStringName.Equals(Android.App.Application.Context.Resources.GetString(Resource.String.theme_light_green)))
                WelvaFenSharedPreferences.SetCurrentTheme(THEME_LIGHT_GREEN);
            if (themeStringName.Equals(Android.App.Application.Context.Resources.GetString(Resource.String.theme_light_red)))
                WelvaFenSharedPreferences.SetCurrentTheme(THEME_LIGHT_RED);
        }

        public static string GetCurrentThemeStringName(Context context)
        {

            string themeStr = WelvaFenSharedPreferences.GetCurrentTheme(context);
            // Returns an empty string both when nothing is stored and, further down, when the
            // stored key is unknown.
            if (TextUtils.IsEmpty(themeStr))
                return "";

            if (themeStr.Equals(THEME_LIGHT_WELVAFEN))
                return Android.App.Application.Context.Resources.GetString(Resource.String.theme_light_welvafen);
            if (themeStr.Equals(THEME_LIGHT_BLUE))
                return Android.App.Application.Context.Resources.GetString(Resource.String.theme_light_blue);
            if (themeStr.Equals(THEME_LIGHT_GREEN))
                return Android.App.Application.Context.Resources.GetString(Resource.String.theme_light_green);
            if (themeStr.Equals(THEME_LIGHT_RED))
                return Android.App.Application.Context.Resources.GetString(Resource.String.theme_light_red);


            return "";
        }

    }
}
