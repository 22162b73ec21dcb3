/*
 * Names the orders a contacts list can be sorted by, from name order to recency of updates.
 */
using Android.Graphics;

using WelvaFen.Helpers;

namespace WelvaFen
{
	public enum ContactsSortType
	{
        Name,
        Star_And_Most_Contacted,
        WelvaFen,
        Star,
        Date_Talked,
        Availability,
        TimesContacted,
        RecentlyUpdatedTextOrColor,
        RecentlyUpdatedStateOrAutomatic
	}
}
