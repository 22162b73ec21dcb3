/*
 * Declares the kinds of notification used in the notifications namespace.
 */
using Android.Content;
using Android.OS;
using Android.App;
using Android.Media;
using SharedCommuncationObjects;

namespace WelvaFen.Notifications
{
	enum NotificationType
	{
		YouWereCrunched, CrunchedFreeFinishedConversation, CrunchedFreeTurnPhoneOn, BestRegards
	}
}
