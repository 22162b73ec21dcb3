/*
 * Maps the InvitedContacts table, whose only column, the normalized number, is its key.
 */
using SQLite;
namespace WelvaFen.DAL.Models
{
    [Table("InvitedContacts")]
    public class InvitedContact
    {
        [PrimaryKey]
        public string NormalizedNumber { get; set; }
    }
}
