namespace SharedCommuncationObjects
{
    public class BaseRequest
    {
        public string PhoneNumber { get; set; }
    }

    public class BaseRequest<T> : BaseRequest
    {
        public BaseRequest()
        {
        }

        public BaseRequest(T value)
        {
            Value = value;
        }

        public T Value { get; set; }
    }

    public class BaseRequest<T1, T2> : BaseRequest<T1>
    {
        public T2 ValueName { get; set; }
    }
}
