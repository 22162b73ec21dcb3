/*
 * Pairs contacts with stored crunch records by phone number, newest crunch first, and passes whole
 * crunch lists to and from the database layer. The two GetCrunchWithContact overloads differ only
 * in whether the crunches are filtered by type before the join.
 */
using DataObjects;
using Mindscape.Raygun4Net;
using WelvaFen.Helpers;
using System;
using WelvaFen.DAL.Models;
using WelvaFen.Logics.Contacts;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace WelvaFen.Logics.ConnectionsWithContacts
{
    public  class CommuncationsWithContactsLogics_Crunches
    {
        /// <summary>
        /// This is an inner join of NormalizedPhoneNum to crunch.Contact. Contacts without a crunch
        /// are left out, and a contact with several crunches appears once per crunch. The method
        /// blocks on the async database call through Result.
        /// </summary>
        public static List<CommunicationWithContact_Crunch> GetCrunchWithContact(List<Contact> contacts, CrunchType type)
        {
            var allCrunches = WelvaFen.DAL.WelvaFenDB_Crunches.GetCrunchesAsync(type);
            List<Crunch> AllCrunches = allCrunches.Result;

            var queryCrunches = contacts.Join(AllCrunches,
                (contact) => contact.NormalizedPhoneNum,
                (crunch) => crunch.Contact,
                (contact, crunch) => new { contact, crunch })
                .OrderByDescending(a => a.crunch.DateStarted)
                .Select(a => new CommunicationWithContact_Crunch { Crunch = a.crunch, Contact = a.contact });

            return queryCrunches.ToList();

        }

        /// <summary>
        /// Same join and ordering as the typed overload, over crunches of every type.
        /// </summary>
        public static List<CommunicationWithContact_Crunch> GetCrunchWithContact(List<Contact> contacts)
        {
            var allCrunches = WelvaFen.DAL.WelvaFenDB_Crunches.GetCrunchesAsync();
            List<Crunch> AllCrunches = allCrunches.Result;

            var queryCrunches = contacts.Join(AllCrunches,
                (contact) => contact.NormalizedPhoneNum,
                (crunch) => crunch.Contact,
                (contact, crunch) => new { contact, crunch })
                .OrderByDescending(a => a.crunch.DateStarted)
                .Select(a => new CommunicationWithContact_Crunch { Crunch = a.crunch, Contact = a.contact });

            return queryCrunches.ToList();

        }


        /// <summary>
        /// Returns all stored crunches, with no type filter.
        /// </summary>
        public static async Task<List<Crunch>> GetAllCrunches()
        {
            List<Crunch> listCrunchesByType = await WelvaFen.DAL.WelvaFenDB_Crunches.GetCrunchesAsync();
            return listCrunchesByType;
        }

        public static void SetAllCrunches(List<Crunch> crunchesList)
        {
            WelvaFen.DAL.WelvaFenDB_Crunches.SetCrunches(crunchesList);
        }

    }
}
