// Game-server stand-in: issues purchase payload tokens and verifies each once, over HTTP on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;

namespace daeri
{
    public class Server
    {
        HttpListener listener = new HttpListener();
        HashSet<string> issued = new HashSet<string>(), verified = new HashSet<string>();
        public string address;

        public Server()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            address = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            listener.Prefixes.Add(address);
            listener.Start();
            listener.BeginGetContext(Serve, null);
        }

        void Serve(IAsyncResult result)
        {
            HttpListenerContext context = listener.EndGetContext(result);
            listener.BeginGetContext(Serve, null);
            string reply = null;
            if (context.Request.HttpMethod == "POST")
            {
                JsonNode body = JsonNode.Parse(new StreamReader(context.Request.InputStream).ReadToEnd());
                lock (issued) reply = Answer(context.Request.Url.AbsolutePath, body);
            }
            context.Response.StatusCode = reply == null ? 404 : 200;
            context.Response.Close(Encoding.UTF8.GetBytes(reply ?? ""), false);
        }

        string Answer(string api, JsonNode body)
        {
            if (api == "/getGooglePayLoad")
            {
                string token = Guid.NewGuid().ToString("N");
                issued.Add(token);
                return new JsonObject { ["developerPayLoad"] = token }.ToJsonString();
            }
            if (api != "/verifyGooglePayLoad") return null;
            string payload = (string)body["purchaseData"]?["developerPayload"];
            if (payload != null && issued.Remove(payload) && verified.Add(payload)) return "{\"success\":true}";
            return "{\"success\":false,\"detail\":" + (payload != null && verified.Contains(payload) ? 5 : 1) + "}";
        }
    }
}
