using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Media;
using Android.App;
using WelvaFen.DAL.Models;
using Android.Support.V4.App;
using Android.Widget;
using WelvaFen.Logics.Contacts;
using Mindscape.Raygun4Net;

namespace WelvaFen.Notifications
{
}
