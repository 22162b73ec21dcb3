/*
 * Maps the BusinessNumbers table: an auto-incremented Id plus a normalized number and its region.
 */
using SQLite;

namespace WelvaFen.DAL.Models
{
    [Table("BusinessNumbers")]
    public class BusinessNumber
    {
        //Primary Key
        [AutoIncrement, Column("_id"), PrimaryKey]
        public int Id { get; set; }

        public string NormalizedNumber { get; set; }

        public string Region { get; set; }
    }
}
