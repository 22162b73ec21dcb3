namespace WelvaFen.DAL.Models
{
    /// <summary>
    /// The kind of a crunch of the crunches log (Crunch.CrunchType): given by me to a contact, or received from one.
    /// </summary>
    public sealed class CrunchType
    {
        public const int Given = 0;
        public const int ByContact = 1;

        private readonly int m_Value;

        private CrunchType(int value)
        {
            m_Value = value;
        }

        public static implicit operator int(CrunchType crunchType)
        {
            return crunchType.m_Value;
        }

        public static implicit operator CrunchType(int value)
        {
            return new CrunchType(value);
        }
    }
}
