/*
 * Maps rows of the AutomaticState table: an auto-incremented Id, a Name, optional Extra text, and
 * a Date that both constructors set to the local current time.
 */
using System;
using SQLite;

namespace WelvaFen.DAL.Models
{
    [Table("AutomaticState")]
    public class AutomaticState
    {
        [PrimaryKey, Column("_id"), AutoIncrement]
        public int Id { get; set; }
        public String Name { get; set; }
        public String Extra { get; set; }
        public DateTime Date { get; set; }

        public AutomaticState(String name, String extra = "")
        {
            Name = name;
            Extra = extra;
            Date = DateTime.Now;
        }

        public AutomaticState()
        {
            Date = DateTime.Now;
        }

    }
}
