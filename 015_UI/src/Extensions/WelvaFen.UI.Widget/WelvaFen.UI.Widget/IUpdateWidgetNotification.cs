/*
 * Declares a callback through which an implementer applies its own changes to a widget's
 * RemoteViews.
 */
using Android.Widget;
using Activity = Android.App.Activity;
using Intent = Android.Content.Intent;
using PendingIntent = Android.App.PendingIntent;

namespace WelvaFen.UI.Widget
{
    public interface IUpdateWidgetNotification
    {
        void UpdateWidgetNotification(RemoteViews remoteView);
    }
}
