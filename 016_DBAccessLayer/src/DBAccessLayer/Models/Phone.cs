/*
 * Maps the Phones table; Id is the key but is not auto-incremented, so the Id set on the object is
 * the one stored.
 */
using SQLite;

namespace WelvaFen.DAL.Models
{
    [Table("Phones")]
    public class Phone
    {
        public Phone() { }
        
        [PrimaryKey, Column("_id")]
        public int Id { get; set; }

        public string ContactLookupKey { get; set; }

        public string Number { get; set; }

        public int ContactId { get; set; }

        public bool IsMobile { get; set; }
    }
}
