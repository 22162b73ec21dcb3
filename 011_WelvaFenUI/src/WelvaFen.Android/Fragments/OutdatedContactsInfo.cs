/*
 * Tracks contacts whose state may be stale and later marks them unknown. Add sorts contacts by
 * reconnect push date: past the wait window they become unknown, inside it they are queued, and
 * with no date an unknown contact becomes forbidden and is saved. WaitAndUpdate waits that window,
 * marks the queue unknown and saves it in one call.
 */
using WelvaFen.Logics;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DataObjects.DataBaseObjects;
using WelvaFen.Logics.Database;
using SharedCommuncationObjects;

namespace WelvaFen.Fragments
{
    public class OutdatedContactsInfo
    {
        private List<Contact> m_OutdatedContactsList;

        public OutdatedContactsInfo()
        {
            m_OutdatedContactsList = new List<Contact>();
        }

        public void Add(Contact contact, State state)
        {
            if (contact == null || state == null || m_OutdatedContactsList == null)
            {
                return;
            }

            var currentAccurateMillisecondsTimeSpan = DateTime.UtcNow.Ticks;

            // Ticks are 100 ns units, so with a 3000 ms wait the window is 3000 × 10,000 =
            // 30,000,000 ticks. A push date more than 3 s old counts as expired.
            if (state.ReconnectPushDate != null)
            {
                // If the waiting time has passed
                if (currentAccurateMillisecondsTimeSpan > state.ReconnectPushDate.GetValueOrDefault().Ticks + TimeSpan.TicksPerMillisecond * Global.Resources.WaitForStateUpdateInMilliSeconds)
                {
                    // Expired contacts are set unknown in memory only; they are neither queued nor
                    // saved through DAL here.
                    contact.InternetMode = InternetMode.UnKnown;
                    return;
                }

                m_OutdatedContactsList.Add(contact);
                return;
            }

            if (contact.InternetMode == InternetMode.UnKnown)
            {
                contact.InternetMode = InternetMode.Forbidden;
                DAL.UpdateWelvafenContactByContact(contact);
            }
        }

        public void Remove(Contact contact)
        {
            m_OutdatedContactsList.Remove(contact);
        }

        public async Task WaitAndUpdate()
        {
            await Task.Delay(Global.Resources.WaitForStateUpdateInMilliSeconds);

            // The queue is not emptied afterwards, so a later call marks the same contacts again
            // unless Remove or Clear runs first.
            m_OutdatedContactsList.ForEach(x => x.InternetMode = InternetMode.UnKnown);

            DAL.UpdateWelvaFenContactsByContacts(m_OutdatedContactsList);
        }

        public void Clear()
        {
            m_OutdatedContactsList.Clear();
        }
    }

}
