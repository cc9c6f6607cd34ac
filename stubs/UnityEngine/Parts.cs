// Stand-in for Unity's parts that the game's scripts use without a renderer, physics or
// animation system behind them: web (WWW, WWWForm), textures and sprites, sound, Animator,
// colliders and bodies, the webcam and the Android bridge. Each keeps its state and logs what it
// is asked. Written from the game's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using StandIn;
using UnityEngine.Audio;

namespace UnityEngine
{
    /// <summary>Real HTTP through HttpClient: GET, POST of a body with headers, POST of a form.</summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        static readonly List<Task> inFlight = new List<Task>();
        readonly Task task;
        byte[] data = new byte[0];
        string errorText;

        public WWW(string url) : this(url, null, null, null) { }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, headers, null) { }

        WWW(string url, byte[] postData, Dictionary<string, string> headers, object unused)
        {
            this.url = url;
            var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
                foreach (var h in headers ?? new Dictionary<string, string>())
                    if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value))
                    {
                        request.Content.Headers.Remove(h.Key);
                        request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
            }
            task = Send(request);
            lock (inFlight) inFlight.Add(task);
        }

        /// <summary>The host's network is as quick as loopback: a frame waits (up to 5 s) for the requests in flight.</summary>
        internal static void Settle()
        {
            Task[] tasks;
            lock (inFlight)
            {
                tasks = inFlight.ToArray();
                inFlight.Clear();
            }
            Task.WaitAll(tasks, 5000);
        }

        async Task Send(HttpRequestMessage request)
        {
            try
            {
                using (HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false))
                {
                    data = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode) errorText = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                errorText = e.InnerException?.Message ?? e.Message;
            }
        }

        public string url { get; }

        public bool isDone { get { return task.IsCompleted; } }

        /// <summary>
        /// Only 0 or 1 here. Unity's WWW reports partial progress while a download runs.
        /// </summary>
        public float progress { get { return isDone ? 1 : 0; } }

        /// <summary>Null on success, else the status or the failure.</summary>
        public string error { get { return isDone ? errorText : null; } }

        public byte[] bytes { get { return isDone ? data : new byte[0]; } }

        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                t.LoadImage(bytes);
                t.name = url;
                return t;
            }
        }

        public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? "").Replace("%20", "+"); }

        /// <summary>
        /// Empty here, so a request in flight is not cancelled and Settle still waits for it.
        /// Unity's Dispose aborts a download that is still in progress.
        /// </summary>
        public void Dispose() { }
    }

    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        readonly List<(string name, byte[] data, string file, string type)> files = new List<(string, byte[], string, string)>();
        /// <summary>
        /// A fixed boundary string, where Unity makes a random boundary for each form.
        /// </summary>
        const string Boundary = "standin-form-boundary";

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }

        public void AddField(string fieldName, int value) { AddField(fieldName, value.ToString()); }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            files.Add((fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
        }

        /// <summary>The files added, for the stand-ins that log what a form would send.</summary>
        internal IEnumerable<(string name, byte[] data, string file, string type)> Files { get { return files; } }

        public Dictionary<string, string> headers
        {
            get
            {
                return new Dictionary<string, string>
                {
                    ["Content-Type"] = files.Count == 0 ? "application/x-www-form-urlencoded" : "multipart/form-data; boundary=" + Boundary,
                };
            }
        }

        public byte[] data
        {
            get
            {
                if (files.Count == 0)
                    return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value))));
                var body = new MemoryStream();
                void Write(string s) { byte[] b = Encoding.UTF8.GetBytes(s); body.Write(b, 0, b.Length); }
                foreach (var f in fields) Write("--" + Boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"\r\n\r\n" + f.Value + "\r\n");
                foreach (var f in files)
                {
                    Write("--" + Boundary + "\r\nContent-Disposition: form-data; name=\"" + f.name + "\"; filename=\"" + f.file + "\"\r\nContent-Type: " + f.type + "\r\n\r\n");
                    body.Write(f.data, 0, f.data.Length);
                    Write("\r\n");
                }
                Write("--" + Boundary + "--\r\n");
                return body.ToArray();
            }
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    /// <summary>Keeps its pixels and encodes a real PNG.</summary>
    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }

        /// <summary>
        /// The format and mipmap arguments are ignored. Pixels are always kept as colours, and
        /// EncodeToPNG always writes 8-bit RGBA.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            Resize(width, height);
        }

        void Resize(int w, int h)
        {
            width = w;
            height = h;
            pixels = new Color[w * h];
        }

        public void SetPixels(Color[] colors) { Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length)); }

        /// <summary>
        /// Only logs the size asked for and copies nothing into the pixels. Unity reads from the
        /// active render target into them.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            Player.Out.WriteLine("device: read " + source.width + "x" + source.height + " screen pixels");
        }

        /// <summary>
        /// Empty: there is no GPU copy to update.
        /// </summary>
        public void Apply() { }

        /// <summary>Takes the size from a PNG or JPEG header; the pixels stay blank.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data.Length > 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                Resize(BigEndian(data, 16), BigEndian(data, 20));
                return true;
            }
            for (int i = 2; data.Length > 3 && data[0] == 0xFF && data[1] == 0xD8 && i + 9 < data.Length;)
            {
                if (data[i] != 0xFF) break;
                byte marker = data[i + 1];
                int length = data[i + 2] << 8 | data[i + 3];
                if (marker >= 0xC0 && marker <= 0xC3)
                {
                    Resize(data[i + 7] << 8 | data[i + 8], data[i + 5] << 8 | data[i + 6]);
                    return true;
                }
                i += 2 + length;
            }
            // For data that is neither PNG nor JPEG, Unity shows an 8x8 question-mark image. Here
            // the 8x8 texture stays blank and false is returned.
            Resize(8, 8);
            return false;
        }

        static int BigEndian(byte[] d, int at) { return d[at] << 24 | d[at + 1] << 16 | d[at + 2] << 8 | d[at + 3]; }

        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    Color c = pixels[y * width + x];
                    foreach (float v in new[] { c.r, c.g, c.b, c.a }) raw.WriteByte((byte)Mathf.RoundToInt(Mathf.Clamp01(v) * 255));
                }
            }
            var packed = new MemoryStream();
            using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true)) raw.WriteTo(z);
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, 0, 8);
            var header = new byte[13];
            PutBigEndian(header, 0, width);
            PutBigEndian(header, 4, height);
            header[8] = 8;
            header[9] = 6;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", packed.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void PutBigEndian(byte[] d, int at, int v)
        {
            d[at] = (byte)(v >> 24); d[at + 1] = (byte)(v >> 16); d[at + 2] = (byte)(v >> 8); d[at + 3] = (byte)v;
        }

        static void Chunk(Stream s, string type, byte[] content)
        {
            var head = new byte[4];
            PutBigEndian(head, 0, content.Length);
            s.Write(head, 0, 4);
            byte[] typeAndData = Encoding.ASCII.GetBytes(type).Concat(content).ToArray();
            s.Write(typeAndData, 0, typeAndData.Length);
            PutBigEndian(head, 0, (int)Crc(typeAndData));
            s.Write(head, 0, 4);
        }

        static uint Crc(byte[] bytes)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in bytes)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            return ~crc;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, name = texture == null ? "sprite" : texture.name };
        }
    }

    public class Material : Object
    {
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureOffset { get; set; }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; } = new Material();
        public int sortingOrder { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5;
    }

    public class AudioClip : Object
    {
        public float length { get; set; } = 1;
    }

    /// <summary>Plays nothing: keeps the clip and whether it plays, and logs each Play.</summary>
    public class AudioSource : Behaviour
    {
        float playingUntil = -1;

        public AudioClip clip { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;
        public int priority { get; set; } = 128;
        public float spatialBlend { get; set; }
        public bool loop { get; set; }

        public bool isPlaying { get { return playingUntil >= 0 && (loop || Time.time < playingUntil); } }

        static string Describe(AudioClip c) { return c == null ? "(no clip)" : c.name; }

        public void Play()
        {
            Player.Out.WriteLine("sound: " + Describe(clip) + (loop ? " (loop)" : ""));
            playingUntil = Time.time + (clip == null ? 0 : clip.length);
        }

        public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1); }

        /// <summary>
        /// Logs only, so isPlaying does not turn true for a one-shot. In Unity it is true while the
        /// one-shot sounds.
        /// </summary>
        public void PlayOneShot(AudioClip c, float volumeScale) { Player.Out.WriteLine("sound: " + Describe(c)); }

        public void Stop() { playingUntil = -1; }

        /// <summary>
        /// Works the same as Stop here and forgets the play position. Unity's Pause keeps the
        /// position for UnPause.
        /// </summary>
        public void Pause() { playingUntil = -1; }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1;
        public static bool pause { get; set; }
    }

    public class RuntimeAnimatorController : Object { }

    /// <summary>Keeps its parameters and the state asked for; the host fires its animation events.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public string state { get; private set; }

        public void SetBool(string name, bool value) { parameters[name] = value; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        /// <summary>
        /// Parameters are only stored, because no controller runs. Triggers stay set and no
        /// parameter ever changes state; only Play does.
        /// </summary>
        public void SetTrigger(string name) { parameters[name] = true; }
        public void Play(string stateName) { state = stateName; }
        public void Play(string stateName, int layer) { state = stateName; }
        /// <summary>
        /// Layer and normalizedTime are ignored, and only the state name is kept.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime) { state = stateName; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class SphereCollider : Collider { }

    public class Collider2D : Behaviour { }

    public class Collision2D
    {
        internal Collision2D(GameObject other) { gameObject = other; }

        public GameObject gameObject { get; }
        public Transform transform { get { return gameObject.transform; } }
    }

    public class Rigidbody : Component
    {
        public Vector3 angularVelocity { get; set; }

        /// <summary>
        /// Changes the angular velocity at once, as if inertia were 1. Unity adds torque in the
        /// next physics step, scaled by the body's inertia tensor.
        /// </summary>
        public void AddTorque(Vector3 torque) { angularVelocity += torque * Time.fixedDeltaTime; }
    }

    [Flags]
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }

    /// <summary>
    /// Moves by its velocity each fixed step (no gravity or collisions: no physics engine). Forces
    /// added during a step change the velocity in that step's simulation, after the scripts'
    /// FixedUpdate, by force / mass (a mass of 1) over the step.
    /// </summary>
    public class Rigidbody2D : Component
    {
        Vector2 force;

        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public RigidbodyConstraints2D constraints { get; set; }

        public void AddForce(Vector2 force) { this.force += force; }

        /// <summary>
        /// Takes effect at once with no inertia, unlike AddForce here, which waits for Step. Unity
        /// applies torque in the next simulation step using the body's inertia.
        /// </summary>
        public void AddTorque(float torque) { angularVelocity += torque * Time.fixedDeltaTime; }

        internal void Step(float dt)
        {
            Vector2 v = velocity + force * dt;
            force = Vector2.zero;
            if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0) v.x = 0;
            if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0) v.y = 0;
            velocity = v;
            transform.position += (Vector3)(v * dt);
            if ((constraints & RigidbodyConstraints2D.FreezeRotation) == 0 && angularVelocity != 0)
                transform.Rotate(0, 0, angularVelocity * dt);
        }
    }

    public struct WebCamDevice
    {
        public string name { get; internal set; }
    }

    /// <summary>One device, blank frames.</summary>
    public class WebCamTexture : Texture
    {
        public WebCamTexture() { width = 640; height = 480; }

        /// <summary>
        /// Each read builds a new array holding the same single device.
        /// </summary>
        public static WebCamDevice[] devices { get { return new[] { new WebCamDevice { name = "Camera 0" } }; } }

        public bool isPlaying { get; private set; }
        public string deviceName { get; set; }

        public void Play() { isPlaying = true; Player.Out.WriteLine("device: camera on"); }

        public void Stop() { isPlaying = false; Player.Out.WriteLine("device: camera off"); }

        public void Pause() { isPlaying = false; }

        public Color[] GetPixels() { return new Color[width * height]; }
    }

    /// <summary>The Android bridge: each call is logged and answers as the device does when it accepts.</summary>
    public class AndroidJavaObject : IDisposable
    {
        readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            Player.Out.WriteLine("android: new " + className + "(" + string.Join(", ", args) + ")");
        }

        public T Call<T>(string method, params object[] args)
        {
            Player.Out.WriteLine("android: " + className + "." + method + "(" + string.Join(", ", args) + ")");
            // No Java is reached. A string result is the method name itself, so
            // Call<string>("getPackageName") gives "getPackageName". An AndroidJavaObject result
            // is this same object, and any other type gives its default, such as 0 or false.
            return typeof(T) == typeof(string) ? (T)(object)method : typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)) ? (T)(object)this : default;
        }

        public void Call(string method, params object[] args) { Call<object>(method, args); }

        public T GetStatic<T>(string field)
        {
            Player.Out.WriteLine("android: " + className + "." + field);
            // A string field reads as the class name and field name joined by a dot. An object
            // field reads as a new object named the same way.
            return typeof(T) == typeof(string) ? (T)(object)(className + "." + field) : typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)) ? (T)(object)new AndroidJavaObject(className + "." + field) : default;
        }

        /// <summary>
        /// Goes through Call, so it logs and answers exactly as an instance call does.
        /// </summary>
        public T CallStatic<T>(string method, params object[] args) { return Call<T>(method, args); }


        /// <summary>
        /// Empty: there is no Java reference to release.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
