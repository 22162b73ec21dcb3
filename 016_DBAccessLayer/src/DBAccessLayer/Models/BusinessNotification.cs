/*
 * Maps the BusinessCrunchNitificationDetails table, keyed by phone number, with a name and a
 * numeric next toggle time.
 */
using SQLite;

namespace WelvaFen.DAL.Models
{
    [Table("BusinessCrunchNitificationDetails")]
    public class BusinessCrunchNotification
    {
        [PrimaryKey, Column("_PhoneNumber")]
        public string PhoneNumber { get; set; }
        public string Name { get; set; }
        public long NextToggleTime { get; set; }
    }
}
