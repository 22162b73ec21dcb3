/*
 * Works out which phone numbers to add to or remove from the server request as the contact list
 * scrolls. It uses a window of 20 positions centred on the visible range and compares it with the
 * previous window, held in a ListPostion that the caller owns and that is updated in place. Only
 * contacts flagged IsInWelvaFen with a normalized number contribute numbers.
 */
using System;
using System.Collections.Generic;

namespace WelvaFen.Helpers
{
    public class ContactsListHelper
    {
        public const int ContactNumberSentToServer = 20;
        public const int HalfContactNumberSentToServer = ContactNumberSentToServer/2;

        /// <summary>
        /// Half-open window [Start, End). A Start of -1 means nothing is currently subscribed, so
        /// the whole new window is added.
        /// </summary>
        public class ListPostion
        {
            public int Start { get; set; }
            public int End { get; set; }

            public ListPostion(int start, int end)
            {
                Start = start;
                End = end;
            }
        }

        /// <summary>
        /// Example: previous {0,20} and visible 25 to 35 give centre 30 and a new window of 20 to
        /// 40. Removals are [0, min(20,20)), so 0 to 19, plus [max(40,0), 20), which is empty.
        /// Additions are [20, min(0,40)), which is empty, plus [max(20,20), 40), so 20 to 39. The
        /// method returns null without touching previousPosition when the visible range lies inside
        /// the old window.
        /// </summary>
        public static SharedCommuncationObjects.RequestContactsStates GetContactsAroundMyScrollingLocation(
            ref ListPostion previousPosition, List<Contact> contactsList, int localStartPosition = 0,
            int localEndPosition = ContactNumberSentToServer)
        {
            int centralPosition = (localStartPosition + localEndPosition)/2;

            // Find the global position in the non-filtered state :
            int startPosition = Math.Max(centralPosition - HalfContactNumberSentToServer, 0);
            // The end can exceed the list length; GetPhonesByPosition clamps it.
            int endPosition = startPosition + ContactNumberSentToServer;

            // If the new position is near the old position, there is no need for updates :
            if (previousPosition.Start <= localStartPosition && previousPosition.End > localEndPosition)
            {
                // No need for Updates ;
                return null;
            }

            var phonesToRemove = new List<string>();
            var phonesToAdd = new List<string>();

            if (previousPosition.Start == -1)
            {
                // Then we come from filtered view where all phone numbers are removed :
                phonesToAdd.AddRange(GetPhonesByPosition(contactsList, startPosition, endPosition));
            }
            else
            {
                int oldStartPosition = previousPosition.Start;
                int oldLastPosition = previousPosition.End;

                // Removes phones :
                phonesToRemove.AddRange(GetPhonesByPosition(contactsList, oldStartPosition, Math.Min(startPosition, oldLastPosition)));
                phonesToRemove.AddRange(GetPhonesByPosition(contactsList, Math.Max(endPosition, oldStartPosition), oldLastPosition));

                //AddPhones :
                phonesToAdd.AddRange(GetPhonesByPosition(contactsList, startPosition, Math.Min(oldStartPosition, endPosition)));
                phonesToAdd.AddRange(GetPhonesByPosition(contactsList, Math.Max(oldLastPosition, startPosition), endPosition));
            }

            // Update previous position :
            previousPosition.Start = startPosition;
            previousPosition.End = endPosition;

            // Create an info object :
            return new SharedCommuncationObjects.RequestContactsStates
            {
                PhoneNumbers = phonesToAdd,
                PhoneNumbersToRemove = phonesToRemove,
                UpdateInterestredNumbers = true,
                UseSelectiveUpdate = true
            };
        }

        /// <summary>
        /// An empty or inverted range leaves the loop unrun and returns an empty list. Null entries
        /// are skipped.
        /// </summary>
        private static List<string> GetPhonesByPosition(List<Contact> contactsList, int startPosition, int endPosition)
        {
            var result = new List<string>();
            endPosition = Math.Min(contactsList.Count, endPosition);
            for (int i = startPosition; i < endPosition; i++)
            {
                var contact = contactsList[i];
                if (contact == null)
                {
                    continue;
                }
                if (contact.IsInWelvaFen && !string.IsNullOrEmpty(contact.NormalizedPhoneNum))
                {
                    result.Add(contact.NormalizedPhoneNum);
                }
            }

            return result;
        }
    }
}
