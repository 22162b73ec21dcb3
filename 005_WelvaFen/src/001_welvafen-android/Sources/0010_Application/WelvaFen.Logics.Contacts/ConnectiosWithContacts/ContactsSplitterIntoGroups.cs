using System;
using System.Collections.Generic;
using Android.Content;
using SharedCommuncationObjects;
using WelvaFen.Logics.Contacts;

namespace WelvaFen.Logics.ConnectionsWithContacts
{
    /// <summary>
    /// Splits a sorted list of contacts into titled groups, keeping the order of the list and of the groups.
    /// </summary>
    public abstract class ContactsSplitterIntoGroups_Base
    {
        protected abstract string GetGroupName(Context context, Contact contact);

        public Dictionary<string, List<Contact>> SplitContactsIntoGroups(Context context, List<Contact> contactsList)
        {
            var groups = new Dictionary<string, List<Contact>>();
            foreach (Contact contact in contactsList)
            {
                AddToGroup(groups, GetGroupName(context, contact), contact);
            }
            return groups;
        }

        protected static void AddToGroup<T>(Dictionary<string, List<T>> groups, string groupName, T item)
        {
            List<T> group;
            if (!groups.TryGetValue(groupName, out group))
            {
                groups.Add(groupName, group = new List<T>());
            }
            group.Add(item);
        }

        /// <summary>Today, Yesterday, or the day and month.</summary>
        protected static string GetDateGroupName(Context context, DateTime date)
        {
            if (date.Date == DateTime.Now.Date)
            {
                return context.GetString(Resource.String.Today);
            }
            if (date.Date == DateTime.Now.Date.AddDays(-1))
            {
                return context.GetString(Resource.String.Yesterday);
            }
            return date.ToString("dd/MM");
        }
    }

    public class ContactsSplitterIntoGroups_ByAlphabet : ContactsSplitterIntoGroups_Base
    {
        protected override string GetGroupName(Context context, Contact contact)
        {
            return !string.IsNullOrEmpty(contact.DisplayName) && char.IsLetter(contact.DisplayName[0])
                ? char.ToUpperInvariant(contact.DisplayName[0]).ToString() : "#";
        }
    }

    public class ContactsSplitterIntoGroups_ByStar : ContactsSplitterIntoGroups_Base
    {
        protected override string GetGroupName(Context context, Contact contact)
        {
            return context.GetString(contact.Starred ? Resource.String.group_favorites : Resource.String.group_all_contacts);
        }
    }

    public class ContactsSplitterIntoGroups_ByTimesContacted : ContactsSplitterIntoGroups_Base
    {
        protected override string GetGroupName(Context context, Contact contact)
        {
            return context.GetString(contact.TimesContacted > 0 ? Resource.String.group_most_contacted : Resource.String.group_all_contacts);
        }
    }

    public class ContactsSplitterIntoGroups_ByStarAndTimesContacted : ContactsSplitterIntoGroups_Base
    {
        protected override string GetGroupName(Context context, Contact contact)
        {
            return context.GetString(contact.Starred || contact.TimesContacted > 0
                ? Resource.String.group_favorites_and_most_contacted : Resource.String.group_all_contacts);
        }
    }

    public class ContactsSplitterIntoGroups_ByWelvaFen : ContactsSplitterIntoGroups_Base
    {
        protected override string GetGroupName(Context context, Contact contact)
        {
            return context.GetString(contact.IsInWelvaFen ? Resource.String.group_welvafen : Resource.String.group_not_welvafen);
        }
    }

    public class ContactsSplitterIntoGroups_ByAvailability : ContactsSplitterIntoGroups_Base
    {
        protected override string GetGroupName(Context context, Contact contact)
        {
            if (!contact.IsInWelvaFen)
            {
                return context.GetString(Resource.String.group_not_welvafen);
            }
            switch (contact.Availability)
            {
                case ManualAvailabilityStateEnum.Green: return context.GetString(Resource.String.state_available);
                case ManualAvailabilityStateEnum.Orange: return context.GetString(Resource.String.state_busy);
                case ManualAvailabilityStateEnum.Red: return context.GetString(Resource.String.state_do_not_disturb);
                default: return context.GetString(Resource.String.state_none);
            }
        }
    }

    public class ContactsSplitterIntoGroups_ByRecentlyUpdatedStateOrAutomatic : ContactsSplitterIntoGroups_Base
    {
        protected override string GetGroupName(Context context, Contact contact)
        {
            return GetDateGroupName(context, contact.LastUpdate);
        }
    }

    public class ContactsSplitterIntoGroups_ByRecentlyUpdatedTextOrColor : ContactsSplitterIntoGroups_Base
    {
        protected override string GetGroupName(Context context, Contact contact)
        {
            return GetDateGroupName(context, contact.LastTextOrColorUpdate);
        }
    }

    /// <summary>
    /// Splits by the day of the last call with the contact, and calls and crunches by the day they happened.
    /// </summary>
    public class ContactsSplitterIntoGroups_ByDate : ContactsSplitterIntoGroups_Base
    {
        protected override string GetGroupName(Context context, Contact contact)
        {
            return GetDateGroupName(context, contact.CallDateTime);
        }

        public Dictionary<string, List<CommunicationWithContact>> SplitContactsAndCrunchesIntoGroups(Context context, List<CommunicationWithContact> callsAndCrunches)
        {
            var groups = new Dictionary<string, List<CommunicationWithContact>>();
            foreach (CommunicationWithContact communication in callsAndCrunches)
            {
                AddToGroup(groups, GetDateGroupName(context, communication.timeOfConnection), communication);
            }
            return groups;
        }

        public Dictionary<string, List<CommunicationWithContact>> SplitContactsAndCrunchesAdapterIntoGroups(Context context, List<CommunicationWithContact> callsAndCrunches)
        {
            return SplitContactsAndCrunchesIntoGroups(context, callsAndCrunches);
        }
    }
}
