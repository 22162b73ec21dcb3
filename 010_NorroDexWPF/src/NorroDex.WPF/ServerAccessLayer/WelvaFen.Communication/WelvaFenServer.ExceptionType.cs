using System;
using System.Net;

namespace WelvaFen.Communication
{
    public partial class WelvaFenServer
    {
        /// <summary>
        /// A failure to reach the server is transient, a busy server answers 503 or 429, anything else is permanent.
        /// </summary>
        static ExceptionTypeEnum GetExceptionType(Exception ex)
        {
            var webException = ex as WebException;
            if (webException == null)
            {
                return ExceptionTypeEnum.NonTransient;
            }
            var httpResponse = webException.Response as HttpWebResponse;
            if (httpResponse == null)
            {
                return ExceptionTypeEnum.Transient;
            }
            return httpResponse.StatusCode == HttpStatusCode.ServiceUnavailable || (int)httpResponse.StatusCode == 429
                ? ExceptionTypeEnum.Busy
                : ExceptionTypeEnum.NonTransient;
        }
    }
}
