// Замена сервера МТС Pass: HTTP-сервер (HttpListener) на адресе loopback, отвечает на запросы PremiumClient
// из файла данных (токен, точки с адресами, абоненты) и запоминает присланные записи истории.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MtsPremiumServer
{
    public class MtsPremiumServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly JObject _data;

        public List<JObject> History { get; } = new List<JObject>();

        public MtsPremiumServer(string prefix, string dataFile)
        {
            _data = JObject.Parse(File.ReadAllText(dataFile));
            _listener.Prefixes.Add(prefix);
            _listener.Start();
            _listener.BeginGetContext(OnRequest, null);
        }

        public static void Main(string[] args)
        {
            using (new MtsPremiumServer(args[0], args.Length > 1 ? args[1] : "mts-data.json"))
            {
                Console.WriteLine($"МТС Pass: {args[0]}, Enter - стоп");
                Console.ReadLine();
            }
        }

        private void OnRequest(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = _listener.EndGetContext(result);
                _listener.BeginGetContext(OnRequest, null);
            }
            catch (Exception) when (!_listener.IsListening)
            {
                return;
            }

            var (status, body) = Answer(context.Request);
            context.Response.StatusCode = (int)status;
            context.Response.ContentType = "application/json";
            var bytes = Encoding.UTF8.GetBytes(body?.ToString(Formatting.None) ?? "{}");
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private (HttpStatusCode, JToken) Answer(HttpListenerRequest request)
        {
            var path = request.Url.AbsolutePath.Trim('/').Split('/');
            if (path.Length == 1 && path[0] == "history")
                return (HttpStatusCode.OK, new JArray(History));
            if (request.Headers["Authorization"] != $"Bearer {_data["token"]}")
                return (HttpStatusCode.Unauthorized, null);
            if (path.Length < 2 || path[0] != "locations")
                return (HttpStatusCode.NotFound, null);

            var location = _data["locations"].FirstOrDefault(l => (string)l["id"] == path[1]);
            if (location == null)
                return (HttpStatusCode.NotFound, null);
            if (path.Length == 2)
                return (HttpStatusCode.OK, new JObject { ["address"] = location["address"] });

            switch (path[2])
            {
                case "status":
                    var user = request.QueryString["userId"] ?? request.QueryString["userNumber"];
                    var subscriber = _data["subscribers"].FirstOrDefault(s => string.Equals((string)s["userId"], user,
                        StringComparison.OrdinalIgnoreCase) || (string)s["userNumber"] == user);
                    if (subscriber == null)
                        return (HttpStatusCode.NotFound, null);
                    return (HttpStatusCode.OK, new JObject
                    {
                        ["status"] = (bool)subscriber["premium"] ? "Premium" : "NotPremium",
                        ["properties"] = new JObject { ["guid"] = subscriber["premiumGuid"], ["code"] = subscriber["code"] }
                    });
                case "history" when request.HttpMethod == "POST":
                    using (var reader = new StreamReader(request.InputStream))
                    {
                        var item = JObject.Parse(reader.ReadToEnd());
                        item["locationId"] = path[1];
                        lock (History)
                            History.Add(item);
                    }
                    return (HttpStatusCode.OK, null);
                default:
                    return (HttpStatusCode.NotFound, null);
            }
        }

        public void Dispose() => _listener.Close();
    }
}
