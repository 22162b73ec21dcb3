using System;
using SQLite;

namespace WelvaFen.DAL.Models
{
    [Table("CrunchesLog")]
    public class Crunch
    {
        [Column("_id"), AutoIncrement, PrimaryKey]
        public int Id { get; set; }

        /// <summary>
        /// Contact name or number of the crunch
        /// </summary>
        public string Contact { get; set; }

        /// <summary>
        /// Date started
        /// </summary>
        public DateTime DateStarted { get; set; }

        /// <summary>
        /// Mark if the crunch has seen
        /// </summary>
        public bool Seen { get; set; }

        /// <summary>
        /// Whether the crunch from the log was already clicked
        /// </summary>
        public bool Used { get; set; }

        /// <summary>
        /// Whether the crunch from the log was already cancelled
        /// </summary>
        public bool IsCancelled { get; set; }

        /// <summary>
        /// Date finished
        /// </summary>
        public DateTime DateFinished { get; set; }

        /// <summary>
        /// Crunch type
        /// </summary>
        public int CrunchType { get; set; }

        public Crunch(string contact, DateTime dateStarted, int crunchType, bool seen = false, bool used = false)
        {
            Contact = contact;
            DateStarted = dateStarted;
            Seen = seen;
            Used = used;
            CrunchType = crunchType;
        }

        public Crunch()
        {
            
        }
    }
}
