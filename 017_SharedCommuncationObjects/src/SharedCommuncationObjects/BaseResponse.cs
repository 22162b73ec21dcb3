namespace SharedCommuncationObjects
{
    public class BaseResponse
    {
        public enum ResponseStatus
        {
            OK = 0,
            Failure = 1,

            // the names the older callers use
            Ok = OK,
            SUCCESS = OK,
            Success = OK,
            Succeed = OK,
            Succeeded = OK,
        }

        public ResponseStatus Status { get; set; }

        public string OperationComment { get; set; }

        public RegisterInfo RegisterInfo { get; set; }

        public static BaseResponse CreateBaseResponse(bool succeeded, string operationComment = null, RegisterInfo registerInfo = null)
        {
            return new BaseResponse
            {
                Status = succeeded ? ResponseStatus.OK : ResponseStatus.Failure,
                OperationComment = operationComment,
                RegisterInfo = registerInfo
            };
        }
    }

    public class BaseResponse<T> : BaseResponse
    {
        public T Content { get; set; }
    }

    public class RegisterInfo
    {
        public string AccessToken { get; set; }

        // the address of the server to which the app moved
        public string Role { get; set; }
    }
}
