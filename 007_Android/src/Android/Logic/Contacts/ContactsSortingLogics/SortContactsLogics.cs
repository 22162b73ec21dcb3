using System.Collections.Generic;
using System.Linq;
using Android.Text.Format;
using WelvaFen.Helpers;
using Android.Content;
using WelvaFen.Logics.Contacts;

namespace WelvaFen
{
	public static class SortContactsLogics
	{
		#region Params

		const string TAG = "SortContactsLogics";
		const int MAX_NUMBER_OF_MOST_CONTACTED = 20;

		#endregion

		#region Consts
		#endregion

        #region Basic Comparison Methods

        public static List<Contact> SortContactsByType(Context context, ContactsSortType contactsSortType, List<Contact> contactsList, int amountOfMostContactedToAdd = MAX_NUMBER_OF_MOST_CONTACTED)
        {
            Logger.i(TAG, "SortContactsByType Started");

            if (contactsList == null)
            {
                Logger.i(TAG, "SortContactsByType Finished - no contacts");
                return contactsList;
            }

            if (contactsSortType == ContactsSortType.Star_And_Most_Contacted)
            {
                Logger.i(TAG, "SortContactsByType 1");

                contactsList = contactsList.ToList();

                List<Contact> star_And_mostContacted_list = new List<Contact>();

                Logger.i(TAG, "SortContactsByType 2");

                int maxTimesContacted = 0;
                for (int i = 0; i < contactsList.Count; i++)
                {
                    Contact contact = contactsList[i];
                    if (contact.Starred)
                    {
                        star_And_mostContacted_list.Add(contact);
                        contactsList.RemoveAt(i);
                        i--;
                    }
                    else
                    {
                        int contact_times_contacted = contact.TimesContacted;
                        if (contact_times_contacted > maxTimesContacted)
                            maxTimesContacted = contact_times_contacted;
                    }
                }

                star_And_mostContacted_list.Sort(new ContactsComparer_ByTimesContacted());

                Time timeNow = new Time();
                timeNow.SetToNow();
                long timeNow_ms = timeNow.ToMillis(true);

                int maxAmountOfDays = InitSettings.getInstance(context).getIntValue(InitSettingsConsts.MAXIMAL_NUMBER_OF_DAYS_FOR_MOST_CONTACTED_SORT);

                Logger.i(TAG, "SortContactsByType 3");

                bool isFinishedAdding = false;
                int numberOfAdded = 0;

                while (!isFinishedAdding)
                {
                    int tmp_maxTimesContacted = 0;
                    for (int i = 0; i < contactsList.Count; i++)
                    {
                        Contact contact = contactsList[i];
                        int times_contacted = contact.TimesContacted;

                        long lastTimeContacted_ms = contact.LastTimeContacted * 1000L; ; //convert to ms
                        int days_since_last_contact = (int)((timeNow_ms - lastTimeContacted_ms) / (24 * 60 * 60 * 1000)); //convert back to days
                        if (days_since_last_contact <= maxAmountOfDays)
                        {
                            //add it to StarAndMostContacted list
                            if (times_contacted == maxTimesContacted)
                            {
                                star_And_mostContacted_list.Add(contact);
                                contactsList.RemoveAt(i);
                                i--;

                                numberOfAdded++;
                                if (numberOfAdded == amountOfMostContactedToAdd)
                                {
                                    isFinishedAdding = true;
                                    break;
                                }
                            }
                            else
                            {
                                if (times_contacted > tmp_maxTimesContacted)
                                    tmp_maxTimesContacted = times_contacted;
                            }
                        }
                    }

                    if (tmp_maxTimesContacted == 0)
                        isFinishedAdding = true;
                    else
                        maxTimesContacted = tmp_maxTimesContacted;
                }

                Logger.i(TAG, "SortContactsByType 4");

                star_And_mostContacted_list.AddRange(contactsList);

                Logger.i(TAG, "SortContactsByType 5");

                contactsList.Clear();
                contactsList.AddRange(star_And_mostContacted_list);

                Logger.i(TAG, "SortContactsByType 6");
            }
            else if (contactsSortType == ContactsSortType.WelvaFen)
            {
                Logger.i(TAG, "SortContactsByType 7");

                contactsList = contactsList.ToList();

                List<Contact> welvaFen_list = new List<Contact>();

                Logger.i(TAG, "SortContactsByType 8");

                for (int i = 0; i < contactsList.Count; i++)
                {
                    Contact contact = contactsList[i];

                    if (contact.IsInWelvaFen)
                    {
                        welvaFen_list.Add(contact);
                        contactsList.RemoveAt(i);
                        i--;
                    }
                }

                Logger.i(TAG, "SortContactsByType 9");

                welvaFen_list.AddRange(contactsList);

                Logger.i(TAG, "SortContactsByType 10");

                contactsList.Clear();
                contactsList.AddRange(welvaFen_list);

                Logger.i(TAG, "SortContactsByType 11");
            }

            Logger.i(TAG, "SortContactsByType Finished");
            return contactsList;
        }
        
        #endregion
    }
}
