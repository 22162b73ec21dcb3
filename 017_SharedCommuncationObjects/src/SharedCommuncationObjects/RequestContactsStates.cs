/*
 * Request for the states of a set of phone numbers on behalf of UserPhoneNumber. It carries
 * numbers to remove and two update-mode flags.
 */
using System.Collections.Generic;

namespace SharedCommuncationObjects
{
    public class RequestContactsStates
    {
        public List<string> PhoneNumbers { get; set; }
        public List<string> PhoneNumbersToRemove { get; set; }
        public string UserPhoneNumber { get; set; }
        public bool UpdateInterestredNumbers { get; set; }
        public bool UseSelectiveUpdate { get; set; }

        public bool IsContainsDataForUpdate
        {
            get
            {
                // && binds tighter than ||, so this is true when either list is non-null and has
                // at least one entry; two null or two empty lists give false.
                return (PhoneNumbers != null && PhoneNumbers.Count > 0 || PhoneNumbersToRemove != null && PhoneNumbersToRemove.Count > 0);
            }
        }
    }
}
