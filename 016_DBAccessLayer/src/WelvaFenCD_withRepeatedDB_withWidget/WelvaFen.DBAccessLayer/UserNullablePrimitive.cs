/*
 * Wraps a value in a reference type so a null field can mean not loaded yet.
 */
using SharedCommuncationObjects;

namespace WelvaFen.DB
{
    public class UserNullablePrimitive<T>
    {
        public T Value
        {
            get;
            set;
        }

        public UserNullablePrimitive(T value)
        {
            Value = value;
        }
    }
}
