/*
 * Shortens a URL by calling the TinyURL create endpoint over HTTP, and falls back to the URL it
 * was given when the request fails.
 */
using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Content.PM;
using Android.Telephony;
using Android.Net.Wifi;
using Android.Provider;
using Android.Util;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Appwidget;
using Android.Content.Res;
using Newtonsoft.Json;
using WelvaFen;
using System.Net;
using Android.Locations;

namespace WelvaFen
{
    public static class ShorteningUrlProvider
    {
        private const string ShorteningProviderUrlFormat = "http://tinyurl.com/api-create.php?url={0}";

        public static string ShortedMyUrl(string url)
        {
            using (var client = new WebClient())
            {
                try
                {
                    // The URL is percent-escaped so that characters like & or ? stay inside the
                    // url parameter, and a null input is sent as an empty string.
                    var shortedUrl = client.DownloadString(string.Format(ShorteningProviderUrlFormat, Uri.EscapeDataString(url ?? "")));

                    return shortedUrl;
                }
                catch (Exception)
                {
                    //si la transaction avec Tinyurl ne s'effectue pas, on retourne l'url de base
                    return url;
                }
            }
        }
    }
}
