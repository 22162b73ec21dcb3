/*
 * Works out which contacts' phone numbers to send to the server as the user scrolls. It keeps a
 * window of 20 list positions centred on the visible range and reports only the numbers that enter
 * or leave that window. The caller's ListPostion holds the last window between calls and is
 * updated in place. A second method copies a server State into any IState object, turning its
 * flags into mode enums.
 */
using System;
using System.Collections.Generic;
using SharedCommuncationObjects;
using WelvaFen.Helpers;
using WelvaFen.Logics.Contacts;
using SharedCommuncationObjects.ExternalClassInterfaces;
using WelvaFen.Logics;
using WelvaFen.Logics.ConnectionsWithContacts;
using WelvaFen.Logics.Notifications;
using DataObjects.DataBaseObjects;

namespace WelvaFen.Helpers
{
    public class ContactsListHelper
    {
        public const int ContactNumberSentToServer = 20;
        /// <summary>
        /// The window starts this many positions before the centre of the visible range.
        /// </summary>
        public const int HalfContactNumberSentToServer = ContactNumberSentToServer / 2;
        /// <summary>
        /// Half-open range [Start, End) of the list positions last sent to the server.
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

        public static RequestContactsStates GetContactsAroundMyScrollingLocation(
            ref ListPostion previousPosition, List<Contact> contactsList,
            int localStartPosition = 0, int localEndPosition = 20)
        {
            // Example: visible 30..50 has centre 40, so the window is 30..50. Near the top the
            // start is clamped to 0, so the default 0..20 also gives 0..20.
            int serverStartPosition = Math.Max(
                (localStartPosition + localEndPosition) / 2 - HalfContactNumberSentToServer, 0);
            int serverEndPosition = serverStartPosition + ContactNumberSentToServer;

            // If the last window starts at or before the visible start and ends beyond the visible
            // end, nothing is sent and previousPosition is left unchanged.
            if ((previousPosition.Start <= localStartPosition) && 
                (previousPosition.End > localEndPosition))
            {
                return null;
            }
            List<string> phoneNumbersToRemove = new List<string>();
            List<string> phoneNumbers = new List<string>();
            // A Start of -1 is treated as no previous window, so the whole new window is requested
            // and nothing is removed.
            if (previousPosition.Start == -1)
            {
                phoneNumbers.AddRange(GetPhonesByPosition(
                     contactsList, serverStartPosition, serverEndPosition));
            }
            else
            {
                int previousBlockStart = previousPosition.Start;
                int previousBlockEnd = previousPosition.End;

                // Removals are the parts of the old window outside the new one, and additions are
                // the parts of the new window outside the old one. Example: old 30..50 and new
                // 40..60 remove 30..40 and add 50..60; the other two ranges come out empty because
                // their start is not below their end.
                phoneNumbersToRemove.AddRange(GetPhonesByPosition(
                    contactsList, previousBlockStart, Math.Min(serverStartPosition, previousBlockEnd)));

                phoneNumbersToRemove.AddRange(GetPhonesByPosition(
                     contactsList, Math.Max(serverEndPosition, previousBlockStart), previousBlockEnd));

                phoneNumbers.AddRange(GetPhonesByPosition(
                    contactsList, serverStartPosition, Math.Min(previousBlockStart, serverEndPosition)));

                phoneNumbers.AddRange(GetPhonesByPosition(
                    contactsList, Math.Max(previousBlockEnd, serverStartPosition), serverEndPosition));
            }

            // Stored even when both lists are empty, so the next call compares against this
            // window.
            previousPosition.Start = serverStartPosition;
            previousPosition.End = serverEndPosition;
            

            return new RequestContactsStates
            {
                PhoneNumbers = phoneNumbers,
                PhoneNumbersToRemove = phoneNumbersToRemove,
                UpdateInterestredNumbers = true,
                UseSelectiveUpdate = true
            };
        }


        /// <summary>
        /// assumes that the contact list is updated
        /// </summary>
        private static List<string> GetPhonesByPosition(List<Contact> contactsList, int startPosition, int endPosition)
        {
            List<string> result = new List<string>();
            // The end is clamped to the list length; a start at or past the end yields an empty
            // list.
            endPosition = Math.Min(contactsList.Count, endPosition);
            for (int i = startPosition; i < endPosition; i++)
            {
                Contact contact = contactsList[i];
                // Null contacts, contacts not marked IsInWelvaFen and contacts without a
                // normalized number are skipped, so the result can be shorter than the range.
                if (contact == null || !contact.IsInWelvaFen || String.IsNullOrEmpty(contact.NormalizedPhoneNum))
                {
                    continue;
                }
                result.Add(contact.NormalizedPhoneNum);
            }
            return result;
        }


        public static void UpdateStateLikeObjectFromState(
            State state, IState stateLike)
        {
            stateLike.TextState = state.StateText;
            // Missing dates become default DateTime values.
            stateLike.TextStateUpdateDate = state.StateTextDate.GetValueOrDefault();

            stateLike.ViewCount = state.ViewCount;
            stateLike.ViewCountUpdateDate = state.ViewCountDate.GetValueOrDefault();

            stateLike.Availability = state.ManualAvailabilityState;
            stateLike.AvailabilityUpdateDate = state.StateAvailabilityDate.GetValueOrDefault();

            stateLike.BatteryMode = state.IsBatteryLow ? BatteryMode.Low : BatteryMode.Normal;
            stateLike.BlueToothMode = state.IsBlueToothOn ? BlueToothMode.On : BlueToothMode.Off;
            stateLike.ChargingMode = state.IsCharging ? ChargingMode.ConnectedToPower : ChargingMode.NotConnectedToPower;
            stateLike.ConversationMode = state.IsInConversation ? ConversationMode.InCall : ConversationMode.NotInCall;
            stateLike.PhoneRingerMode = state.RingerMode;
            stateLike.ShutPhone = state.IsPhoneOff ? ShutDownMode.PhoneOff : ShutDownMode.PhoneOn;
            // A null ReconnectPushDate is read as Wi-Fi and any value as cellular.
            stateLike.InternetMode = state.ReconnectPushDate == null ? InternetMode.WifiConnected : InternetMode.CellularConnected;

            stateLike.LastUpdate = state.LastUpdated.GetValueOrDefault();
            stateLike.TimeZone = state.TimeZone;
        }
    }
}
