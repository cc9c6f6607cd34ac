// A stand-in for the game's web server, written from the game's callers
// (src/Api/*Ctrl.cs and *Model.cs, LoadSponsors, PushNotificationAPI). State lives in memory,
// loaded at construction from cities.json; it listens on 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Unicode;
using System.Threading;

namespace GameServer
{
    /// <summary>A device the game registered through score/device/register.</summary>
    public class Device
    {
        public string CityName;
        public string DeviceToken;
        public string DeviceType;
    }

    public class Server
    {
        static readonly JsonSerializerOptions Json = new JsonSerializerOptions
        {
            Encoder = JavaScriptEncoder.Create(UnicodeRanges.All)
        };

        readonly Dictionary<string, JsonObject> cities = new Dictionary<string, JsonObject>(StringComparer.Ordinal);
        readonly List<Device> devices = new List<Device>();
        readonly object gate = new object();
        readonly byte[] png = MakePng(64, 64, 0xDD, 0xDD, 0xDD);
        HttpListener listener;
        Thread loop;

        public int Port { get; private set; }
        public string BaseUrl { get { return "http://127.0.0.1:" + Port + "/"; } }
        /// <summary>When false, nothing is written to stdout (handy in tests).</summary>
        public bool Log { get; set; } = true;

        /// <summary>The devices registered so far.</summary>
        public Device[] Devices { get { lock (gate) return devices.ToArray(); } }

        /// <param name="dataFile">Defaults to cities.json next to the assembly.</param>
        public Server(int port, string dataFile = null)
        {
            Port = port;
            dataFile = dataFile ?? Path.Combine(AppContext.BaseDirectory, "cities.json");
            JsonNode data = JsonNode.Parse(File.ReadAllText(dataFile, Encoding.UTF8));
            foreach (JsonNode city in data["cities"].AsArray())
                cities[city["collaborative"]["cityName"].GetValue<string>()] = city.AsObject();
        }

        /// <summary>A loopback port that was free a moment ago.</summary>
        public static int FreePort()
        {
            var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Start()
        {
            listener = new HttpListener();
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            loop = new Thread(Accept) { IsBackground = true, Name = "GameServer" };
            loop.Start();
            if (Log) Console.WriteLine("GameServer listening on " + BaseUrl);
        }

        public void Stop()
        {
            if (listener == null) return;
            listener.Close();
            loop.Join(2000);
            listener = null;
        }

        void Accept()
        {
            HttpListener l = listener;
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = l.GetContext(); }
                catch (Exception) { return; } // closed by Stop()
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath.TrimEnd('/');
            int status = 200;
            try
            {
                if (path == "")
                    Reply(ctx, 200, "text/plain", Encoding.UTF8.GetBytes("GameServer stand-in"));
                else if (path.StartsWith("/images/") && path.EndsWith(".png") && ctx.Request.HttpMethod == "GET")
                    Reply(ctx, 200, "image/png", png);
                else if (path == "/score/get/collaborative")
                    ReplyJson(ctx, 200, WithCity(ctx, city => city["collaborative"].DeepClone()));
                else if (path == "/score/get/campaing")
                    ReplyJson(ctx, 200, WithCity(ctx, city => Campaign(city)));
                else if (path == "/score/update/total-score")
                    ReplyJson(ctx, 200, WithCity(ctx, (city, body) => AddScore(city, body)));
                else if (path == "/score/device/register")
                    ReplyJson(ctx, 200, WithCity(ctx, (city, body) => Register(body)));
                else
                    ReplyJson(ctx, status = 404, Error("Unknown path: " + ctx.Request.Url.AbsolutePath));
            }
            catch (Exception e)
            {
                status = 500;
                try { ReplyJson(ctx, 500, Error(e.Message)); } catch (Exception) { }
            }
            if (Log) Console.WriteLine(ctx.Request.HttpMethod + " " + ctx.Request.Url.AbsolutePath + " " + status);
        }

        JsonNode WithCity(HttpListenerContext ctx, Func<JsonObject, JsonNode> reply)
        {
            return WithCity(ctx, (city, body) => reply(city));
        }

        /// <summary>Reads the JSON body, finds its city and, under the lock, builds the reply.</summary>
        JsonNode WithCity(HttpListenerContext ctx, Func<JsonObject, JsonObject, JsonNode> reply)
        {
            JsonObject body;
            try
            {
                string text = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                body = JsonNode.Parse(text) as JsonObject;
            }
            catch (JsonException) { body = null; }
            if (body == null) return Error("The body is not a valid JSON object");
            string name = (body["cityName"] as JsonValue)?.TryGetValue(out string n) == true ? n : null;
            if (string.IsNullOrEmpty(name)) return Error("cityName is missing");
            lock (gate)
            {
                JsonObject city;
                if (!cities.TryGetValue(name.Normalize(), out city)) return Error("Unknown city: " + name);
                return reply(city, body);
            }
        }

        JsonNode Campaign(JsonObject city)
        {
            JsonArray campaign = city["campaign"].DeepClone().AsArray();
            foreach (JsonNode c in campaign)
                foreach (JsonNode a in c["achievement"].AsArray())
                    a["url"] = "127.0.0.1:" + Port + "/" + a["url"].GetValue<string>().TrimStart('/');
            return new JsonObject { ["campaign"] = campaign };
        }

        JsonNode AddScore(JsonObject city, JsonObject body)
        {
            int score;
            if (!((body["scoreUser"] as JsonValue)?.TryGetValue(out score) == true))
                return Error("scoreUser is missing or not an integer");
            JsonNode game = city["collaborative"];
            game["totalScore"] = game["totalScore"].GetValue<int>() + score;
            return new JsonObject { ["status"] = true };
        }

        JsonNode Register(JsonObject body)
        {
            devices.Add(new Device
            {
                CityName = body["cityName"]?.ToString(),
                DeviceToken = body["deviceToken"]?.ToString(),
                DeviceType = body["deviceType"]?.ToString()
            });
            if (Log) Console.WriteLine("device registered: " + body["cityName"] + " " + body["deviceType"] + " " + body["deviceToken"]);
            return new JsonObject { ["status"] = true };
        }

        static JsonNode Error(string message)
        {
            return new JsonObject { ["status"] = "error", ["message"] = message };
        }

        static void ReplyJson(HttpListenerContext ctx, int status, JsonNode body)
        {
            Reply(ctx, status, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(body.ToJsonString(Json)));
        }

        static void Reply(HttpListenerContext ctx, int status, string type, byte[] body)
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = type;
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
        }

        /// <summary>A single-colour RGB PNG: signature, IHDR, zlib IDAT of unfiltered rows, IEND.</summary>
        static byte[] MakePng(int width, int height, byte r, byte g, byte b)
        {
            byte[] raw = new byte[height * (1 + width * 3)];
            for (int y = 0, i = 0; y < height; y++)
            {
                raw[i++] = 0; // filter: none
                for (int x = 0; x < width; x++) { raw[i++] = r; raw[i++] = g; raw[i++] = b; }
            }
            MemoryStream z = new MemoryStream();
            using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw, 0, raw.Length);
            byte[] ihdr = new byte[13];
            BigEndian(ihdr, 0, (uint)width);
            BigEndian(ihdr, 4, (uint)height);
            ihdr[8] = 8; // bit depth; colour type 2 (RGB), default compression/filter/interlace
            ihdr[9] = 2;
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] head = new byte[8];
            BigEndian(head, 0, (uint)data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            byte[] crc = new byte[4];
            uint c = 0xFFFFFFFF;
            for (int i = 4; i < 8; i++) c = Crc(c, head[i]);
            foreach (byte x in data) c = Crc(c, x);
            BigEndian(crc, 0, c ^ 0xFFFFFFFF);
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            s.Write(crc, 0, 4);
        }

        static uint Crc(uint c, byte x)
        {
            c ^= x;
            for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            return c;
        }

        static void BigEndian(byte[] buf, int at, uint v)
        {
            buf[at] = (byte)(v >> 24); buf[at + 1] = (byte)(v >> 16); buf[at + 2] = (byte)(v >> 8); buf[at + 3] = (byte)v;
        }
    }
}
