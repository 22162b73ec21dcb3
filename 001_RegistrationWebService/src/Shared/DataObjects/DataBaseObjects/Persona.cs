/*
 * Pairs a long id with a name string.
 */
namespace DataObjects.DataBaseObjects
{
    public class Persona
    {
        public long id { get; set; }
        public string name { get; set; }
    }
}
