/*
 * Sends JSON POST requests to a server built from a base address, a controller name and a method
 * name, and turns every outcome into a BaseResponse. PostRequestBasic first refuses to call out
 * when the device is offline or the faulty-connection flag is set. Otherwise it serializes the
 * data, uploads it with a bearer token and deserializes the reply. Failures are classified:
 * transient or busy ones set the flag and start ReconnectionCheck; non-transient ones are marked
 * with PermanentError. After each call, token and server-address changes carried in RegisterInfo
 * are saved to shared preferences.
 */
using System;
using System.Net;
using Uri = System.Uri;
using System.Text;
using Android.Content;
using Android.Net;
using WelvaFen.Helpers;
using SharedCommuncationObjects;

namespace WelvaFen.Communication
{
    public partial class WelvaFenServer : IWelvaFenServer
    {
        /// <summary>
        /// Callers can compare OperationComment against this value to tell a non-transient failure
        /// apart from a retryable one.
        /// </summary>
        public const string PermanentError = "YouShallNotPass!";
        const string ContentType = "application/json";
        const string AuthorizationType = "Bearer ";

        string _authToken;
        string ServerAddress { get; set; }

        public WelvaFenServer(string serverAddress)
        {
            IsFaultyConnection = false;
            StopWatchSnap.Instance.WriteToLog("B WelvaFenServer");
            ServerAddress = serverAddress;
            StopWatchSnap.Instance.WriteToLog("AF WelvaFenServer");

        }

        string AuthToken
        {
            // Loaded lazily from the "token" preference. A null result is not cached, so the
            // preference is read again on the next access.
            get { return _authToken ?? (_authToken = SharedPrefsManager.GetPrefs("token")); }
            set
            {
                _authToken = value;
                SharedPrefsManager.SavePrefs("token", value);
            }
        }


        WebHeaderCollection WebHeaderCollection
        {
            get
            {
                var headerCollection = new WebHeaderCollection
                    {
                        {HttpRequestHeader.ContentType, ContentType},
                        {
                            HttpRequestHeader.Authorization, AuthorizationType + (AuthToken)
                        }
                    };
                return headerCollection;
            }
        }

        public void UpdateToken(string newToken)
        {
            AuthToken = newToken;
        }

        TResponseType PostRequestBasic<TResponseType, TRequestType>(Context context, string controllerName,
            string methodName, TRequestType data, string urlParameters = null) where TResponseType : BaseResponse, new()
        {
            // No request is sent in this case; the caller gets a synthetic Failure with the
            // comment "ConnectionProblem".
            if (CantConnectToServer(context))
            {
                return new TResponseType
                    {
                        OperationComment = "ConnectionProblem",
                        Status = BaseResponse.ResponseStatus.Failure
                    };
            }
            string serializeObject = JsonConverter.SerializeObject2(data);
            // The URL has the form address/controller/method followed by urlParameters appended as
            // is. For example, "States" and "GetContactsFullStates" with no parameters give
            // address/States/GetContactsFullStates.
            TResponseType responseObject =
                UploadString<TResponseType>(
                    new Uri(string.Format("{0}/{1}/{2}{3}", ServerAddress, controllerName, methodName, urlParameters)),
                    serializeObject, context);
            // This runs on every response, including failures built in UploadString, so a reply
            // carrying RegisterInfo always updates the token and address.
            UpdateAuthToken(context, responseObject);
            return responseObject;
        }

        public BaseResponse<TResponseType> PostRequest<TResponseType, TRequestType>(Context context,
            string controllerName, string methodName, TRequestType data, string urlParameters = null)
            where TResponseType : new()
        {
            return PostRequestBasic<BaseResponse<TResponseType>, TRequestType>(context, controllerName, methodName, data,
                urlParameters);
        }

        public BaseResponse PostRequest<TRequestType>(Context context, string controllerName, string methodName,
            TRequestType data, string urlParameters = null)
        {
            return PostRequestBasic<BaseResponse, TRequestType>(context, controllerName, methodName, data, urlParameters);
        }

        public BaseResponse<TResponseType> PostRequest<TResponseType>(Context context, string controllerName,
            string methodName, string urlParameters = null)
        {
            // Overloads without data post a serialized string.Empty as the body.
            return PostRequestBasic<BaseResponse<TResponseType>, string>(context, controllerName, methodName, string.Empty, urlParameters);
        }

        public BaseResponse PostRequest(Context context, string controllerName, string methodName, string urlParameters = null)
        {
            return PostRequestBasic<BaseResponse, string>(context, controllerName, methodName, string.Empty, urlParameters);
        }

        private TResponse UploadString<TResponse>(Uri address, string data, Context context)
            where TResponse : BaseResponse, new()
        {
            string uploadString;
            using (var webClient = new MyWebClient())
            {
                try
                {
                    // A fresh header collection is built per request, so a token updated by the
                    // previous call is picked up here.
                    webClient.Headers = WebHeaderCollection;
                    webClient.Encoding = Encoding.UTF8;
                    uploadString = webClient.UploadString(address, data);
                    // A successful upload clears the flag even if a ReconnectionCheck is still
                    // running, which makes that service stop at its next check.
                    IsFaultyConnection = false;
                    return JsonConverter.DeserializeObject<TResponse>(uploadString);
                }
                catch (Exception ex)
                {
                    var response = new TResponse
                        {
                            OperationComment = ex.Message,
                            Status = BaseResponse.ResponseStatus.Failure
                        };
                    // Classifications other than the three listed keep the exception message as
                    // the comment and start no reconnect.
                    switch (GetExceptionType(ex))
                    {
                        case ExceptionTypeEnum.Transient:
                        case ExceptionTypeEnum.Busy:
                            {
                                StartReconnectSequence(context);
                            }
                            break;
                        case ExceptionTypeEnum.NonTransient:
                            {
                                response.OperationComment = PermanentError;
                            }
                            break;
                    }
                    return response;
                }
            }
        }

        void StartReconnectSequence(Context context)
        {
            // This reads the flag through the global instance rather than this object, then sets
            // it on this object. Without a context, the flag is set but no service is started.
            var isRunning = Global.ServerAccessLayer.WelvaFenServer.IsFaultyConnection;
            if (isRunning)
            {
                return;
            }
            IsFaultyConnection = true;
            if (context == null)
            {
                return;
            }
            var intent = new Intent(context, typeof(ReconnectionCheck));
            intent.PutExtra("ServerAddress", this.ServerAddress);
            context.StartService(intent);
        }

        void UpdateAuthToken(Context context, BaseResponse result)
        {
            if (result.RegisterInfo != null && !string.IsNullOrEmpty(result.RegisterInfo.AccessToken))
            {
                AuthToken = result.RegisterInfo.AccessToken;
            }
            // A non-empty Role becomes the new base address for later requests and is persisted
            // through InitSettings. ServerAddressUpdated is set so the move survives restarts.
            if (result.RegisterInfo != null && !string.IsNullOrEmpty(result.RegisterInfo.Role))
            {
                ServerAddressUpdated = true;
                ServerAddress = result.RegisterInfo.Role;
                InitSettings.getInstance(context).SetServerAddressToWhichTheAppMoved(result.RegisterInfo.Role);
            }
        }

        bool? _serverAddressUpdated;
        public bool ServerAddressUpdated
        {
            get
            {
                // The preference is read once, defaulting to false, and cached in the nullable
                // field afterwards.
                return (bool)(_serverAddressUpdated = (_serverAddressUpdated ?? SharedPrefsManager.GetBoolean("ServerAddressUpdated", false)));
            }
            set
            {
                _serverAddressUpdated = value;
                SharedPrefsManager.SaveBooleanPrefs("ServerAddressUpdated", value);
            }
        }

        internal bool IsInternetOn(Context context)
        {
            bool isOn = false;
            try
            {
                var connectivityManager = (ConnectivityManager)context.GetSystemService(Context.ConnectivityService);
                var info = connectivityManager.ActiveNetworkInfo;
                // Any exception from the connectivity lookup is treated as offline.
                isOn = info != null && info.IsConnected;
            }
            catch (Exception)
            {
            }
            if (!isOn)
            {
                // While offline, the faulty flag is cleared, so that once the network returns,
                // requests try the server directly instead of being refused.
                IsFaultyConnection = false;
            }
            return isOn;
        }

        public bool CantConnectToServer(Context context)
        {
            // Returns true when there is no active network, or when a reconnect sequence has
            // marked the connection faulty.
            return !IsInternetOn(context) || IsFaultyConnection;
        }

        public bool IsFaultyConnection { get; set; }

        class MyWebClient : WebClient
        {
            protected override WebRequest GetWebRequest(Uri uri)
            {
                WebRequest request = base.GetWebRequest(uri);
                request.Timeout = 20000; // 20 seconds
                return request;
            }
        }

        enum ExceptionTypeEnum
        {
            Transient,
            Busy,
            NonTransient
        }

    }
}
