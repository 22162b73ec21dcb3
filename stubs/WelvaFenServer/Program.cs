// Stand-in: replacement of the WelvaFen web service (not the real server): start-up, command line and the HTTP entry point.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using SharedCommuncationObjects;

namespace WelvaFenServerStandIn
{
    public static class WelvaFenServerHost
    {
        public const string DefaultUrl = "http://127.0.0.1:5080";

        /// <summary>The store of the server started last (use StoreOf(app) when several run at once).</summary>
        public static Store Store { get; private set; }

        /// <summary>dotnet run -- [--urls http://127.0.0.1:5080] [--SmsLog sms.log]</summary>
        public static void Main(string[] args)
        {
            IConfiguration settings = new ConfigurationBuilder().AddEnvironmentVariables().AddCommandLine(args).Build();
            WebApplication app = Start(settings["urls"] ?? DefaultUrl, settings["SmsLog"] ?? "sms.log");
            app.WaitForShutdown();
        }

        /// <summary>
        /// Builds and starts the server on a loopback url (port 0 picks a free port: read app.Urls) and returns it;
        /// stop it with app.StopAsync(). The SMS codes go to the console and to smsLogPath (default sms.log).
        /// </summary>
        public static WebApplication Start(string url, string smsLogPath)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                ApplicationName = typeof(WelvaFenServerHost).Assembly.GetName().Name,
                ContentRootPath = AppContext.BaseDirectory,
                EnvironmentName = Environments.Production,
            });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseUrls(LoopbackOnly(string.IsNullOrWhiteSpace(url) ? DefaultUrl : url));
            var store = new Store();
            var sms = new SmsGateway(smsLogPath);
            var api = new WelvaFenApi(store, sms, LoadBusinesses());
            builder.Services.AddSingleton(store);
            builder.Services.AddSingleton(api);
            WebApplication app = builder.Build();
            app.Run(context => Answer(context, api));
            app.StartAsync().GetAwaiter().GetResult();
            Store = store;
            Console.WriteLine("WelvaFen stand-in server listening on " + string.Join(", ", app.Urls) + " (SMS log: " + sms.LogPath + ")");
            return app;
        }

        public static Store StoreOf(WebApplication app)
        {
            return app.Services.GetRequiredService<Store>();
        }

        static async Task Answer(HttpContext context, WelvaFenApi api)
        {
            HttpRequest request = context.Request;
            string body;
            using (var reader = new StreamReader(request.Body, Encoding.UTF8))
            {
                body = await reader.ReadToEndAsync();
            }
            string token = BearerToken(request.Headers.Authorization.ToString());
            string baseUrl = request.Scheme + "://" + request.Host.Value + request.PathBase.Value;
            string[] parts = (request.Path.Value ?? string.Empty).Trim('/').Split('/');
            BaseResponse response;
            string caller;
            if (parts.Length == 2)
            {
                response = api.Handle(parts[0], parts[1], HttpMethods.IsPost(request.Method), body, token, baseUrl, out caller);
            }
            else
            {
                caller = api.CallerOf(token);
                response = new BaseResponse { Status = BaseResponse.ResponseStatus.Failure, OperationComment = "UnknownMethod" };
            }
            Console.WriteLine(request.Method + " " + request.Path.Value + " " + (caller ?? "anonymous") + " -> " + response.Status
                + (string.IsNullOrEmpty(response.OperationComment) ? string.Empty : " " + response.OperationComment));
            context.Response.StatusCode = StatusCodes.Status200OK;
            context.Response.ContentType = "application/json; charset=utf-8";
            await context.Response.WriteAsync(JsonConvert.SerializeObject(response), Encoding.UTF8);
        }

        static string BearerToken(string header)
        {
            const string prefix = "Bearer";
            header = (header ?? string.Empty).Trim();
            if (header.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            {
                header = header.Substring(prefix.Length);
            }
            header = header.Trim();
            return header.Length == 0 ? null : header;
        }

        /// <summary>The server answers on the loopback interface only: any other host is replaced by 127.0.0.1.</summary>
        static string LoopbackOnly(string url)
        {
            var uri = new UriBuilder(url.Split(';')[0].Trim());
            if (uri.Host != "127.0.0.1" && uri.Host != "localhost" && uri.Host != "[::1]")
            {
                Console.WriteLine("Binding " + url + " to 127.0.0.1 instead (loopback only)");
                uri.Host = "127.0.0.1";
            }
            return uri.Uri.GetLeftPart(UriPartial.Authority);
        }

        /// <summary>business.json next to the assembly (editable), else the copy built into the assembly.</summary>
        static List<BusinessEntry> LoadBusinesses()
        {
            string file = Path.Combine(Path.GetDirectoryName(typeof(WelvaFenServerHost).Assembly.Location) ?? AppContext.BaseDirectory, "business.json");
            string json;
            if (File.Exists(file))
            {
                json = File.ReadAllText(file);
            }
            else
            {
                using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("business.json"))
                using (var reader = new StreamReader(stream))
                {
                    json = reader.ReadToEnd();
                }
            }
            return JsonConvert.DeserializeObject<List<BusinessEntry>>(json) ?? new List<BusinessEntry>();
        }
    }
}
