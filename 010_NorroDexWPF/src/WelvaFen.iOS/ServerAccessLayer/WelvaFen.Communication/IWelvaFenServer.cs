/*
 * Contract the controllers use to reach the server. There are four PostRequest overloads: with or
 * without a request body, and with or without a typed response payload. It also exposes token
 * replacement, the faulty-connection and server-moved flags, and a pre-check for whether a request
 * would be refused.
 */
using Android.Content;
using SharedCommuncationObjects;

namespace WelvaFen.Communication
{
    public interface IWelvaFenServer
    {
        /// <summary>
        /// Only this overload requires TResponseType to have a parameterless constructor.
        /// </summary>
        BaseResponse<TResponseType> PostRequest<TResponseType, TRequestType>(Context context, string controllerName,
            string methodName, TRequestType data, string urlParameters = null) where TResponseType : new();

        BaseResponse<TResponseType> PostRequest<TResponseType>(Context context, string controllerName, string methodName, string urlParameters = null);

        BaseResponse PostRequest<TRequestType>(Context context, string controllerName,
            string methodName, TRequestType data, string urlParameters = null);

        BaseResponse PostRequest(Context context, string controllerName, string methodName,
            string urlParameters = null);

        void UpdateToken(string newToken);

        bool IsFaultyConnection { get; set; }
        bool ServerAddressUpdated { get; set; }
        bool CantConnectToServer(Context context);
    }
}
