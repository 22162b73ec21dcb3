using DataObjects;
using Mindscape.Raygun4Net;
using WelvaFen.Helpers;
using WelvaFen.Logics.Helpers;
using Shared;
using Shared.CommuncationObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace WelvaFen.Logics.ConnectionsWithContacts
{
    public  class CommuncationsWithContactsLogics_Crunches
    {
        public static List<CommunicationWithContact_Crunch> GetCrunchWithContact(List<Contact> contacts, CrunchType type)
        {
            var allCrunches = DAL.GetCrunchesAsync(type);
            List<Crunch> AllCrunches = allCrunches.Result;

            var queryCrunches = contacts.Join(AllCrunches,
                (contact) => contact.NormalizedPhoneNum,
                (crunch) => crunch.Contact,
                (contact, crunch) => new { contact, crunch })
                .OrderByDescending(a => a.crunch.DateStarted)
                .Select(a => new CommunicationWithContact_Crunch { Crunch = a.crunch, Contact = a.contact });

            return queryCrunches.ToList();

        }

        public static List<CommunicationWithContact_Crunch> GetCrunchWithContact(List<Contact> contacts)
        {
            var allCrunches = DAL.GetCrunchesAsync();
            List<Crunch> AllCrunches = allCrunches.Result;

            var queryCrunches = contacts.Join(AllCrunches,
                (contact) => contact.NormalizedPhoneNum,
                (crunch) => crunch.Contact,
                (contact, crunch) => new { contact, crunch })
                .OrderByDescending(a => a.crunch.DateStarted)
                .Select(a => new CommunicationWithContact_Crunch { Crunch = a.crunch, Contact = a.contact });

            return queryCrunches.ToList();

        }


        public static async Task<List<Crunch>> GetAllCrunches()
        {
            List<Crunch> listCrunchesByType = await DAL.GetCrunchesAsync();
            return listCrunchesByType;
        }

        public static void SetAllCrunches(List<Crunch> crunchesList)
        {
            DAL.SetCrunches(crunchesList);
        }

    }
}
