/*
 * Describes a business by its name, image URLs, category, phone, address, and coordinates, which
 * are held as strings. It also carries lists of CommunicationActionDB actions, PropertiesDB
 * entries and Availability opening times. Availability gives start and end hours as strings for an
 * integer Day, and PhoneWithRegion pairs a phone string with a region string.
 */
using System.Collections.Generic;

namespace DataObjects.DataBaseObjects

{
    public class BusinessDetails
    {
        #region Properties
        public string Name { get; set; }
        public string LogoUrl { get; set; }
        public string LargeImageUrl { get; set; }
        public string CategoryName { get; set; }
        public int CategoryID { get; set; }
        public List<CommunicationActionDB> Actions { get; set; }
        public string Phone { get; set; }
        public string Address { get; set; }
        public string Longitude { get; set; }
        public string Latitude { get; set; }
        public List<PropertiesDB> Properties { get; set; }
        public List<Availability> OpeningTimes { get; set; }
        #endregion Properties
    }

    public class Availability
    {
        #region Properties
        public string StartHours { get; set; }
        public string EndHours { get; set; }
        public int Day { get; set; }
        #endregion Properties
    }
    public class PhoneWithRegion
    {
        #region Properties
        public string Phone { get; set; }
        public string Region { get; set; }
        #endregion Properties
    }
}
