/*
 * Callback contract for contact state lookups: two overloads deliver full states as model or State
 * lists, and one reports numbers that failed.
 */
using System.Collections.Generic;

using DataObjects.DataBaseObjects;
using WelvaFen.DAL.Models;
using SharedCommuncationObjects;
using DataObjects;

namespace WelvaFen.Logics.Contacts
{
    public interface IInterestedContactsOperations
    {
        void ReceivedContactsFullStatesList(List<ContactFullStateModel> fullStatesList);
        void ReceivedContactsFullStatesList(List<State> fullStatesList);

        void FailedToReceiveFullStates(List<string> phoneNumbers);
    }
}
