// Stand-in for Unity's runtime services: Time, Debug, Input, Screen, Application, SystemInfo, PlayerPrefs
// (kept in a file), Resources (files under Resources/ turned into assets by their ending), textures,
// materials and renderers, Camera (a plain orthographic projection), audio, Animator with
// StateMachineBehaviour, and WWW (real HTTP).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        /// <summary>
        /// Always equals time in this stub, whereas Unity counts from the most recent scene load.
        /// </summary>
        public static float timeSinceLevelLoad { get { return time; } }
    }

    public static class Debug
    {
        public static TextWriter output = Console.Out;
        public static void Log(object _message) { output.WriteLine(_message); }
        public static void LogError(object _message) { output.WriteLine("Error: " + _message); }
    }

    public enum KeyCode { None, Escape }

    public static class Input
    {
        internal static KeyCode keyUp;
        public static bool GetKeyUp(KeyCode _key) { return keyUp == _key; }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 720 by 1280 here, whereas Unity reports the real screen or window size.
        /// </summary>
        public static int width { get { return 720; } }
        public static int height { get { return 1280; } }
    }

    public enum SystemLanguage { Chinese, ChineseSimplified, ChineseTraditional, English, Unknown }
    public enum RuntimePlatform { LinuxPlayer, IPhonePlayer }
    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>
        /// Always LinuxPlayer here, and reachability is always the local network, whereas Unity
        /// reports the running platform and the actual connection state.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        // From the machine's locale, as LANG and its kin name it.
        public static SystemLanguage systemLanguage
        {
            get
            {
                string lang = Environment.GetEnvironmentVariable("LC_ALL");
                if (string.IsNullOrEmpty(lang)) lang = Environment.GetEnvironmentVariable("LC_MESSAGES");
                if (string.IsNullOrEmpty(lang)) lang = Environment.GetEnvironmentVariable("LANG") ?? string.Empty;
                lang = lang.Replace('-', '_');
                if (lang.StartsWith("zh_CN") || lang.StartsWith("zh_SG") || lang.StartsWith("zh_Hans")) return SystemLanguage.ChineseSimplified;
                if (lang.StartsWith("zh_TW") || lang.StartsWith("zh_HK") || lang.StartsWith("zh_Hant")) return SystemLanguage.ChineseTraditional;
                if (lang.StartsWith("zh")) return SystemLanguage.Chinese;
                if (lang.StartsWith("en") || lang.Length == 0 || lang.StartsWith("C") || lang.StartsWith("POSIX")) return SystemLanguage.English;
                return SystemLanguage.Unknown;
            }
        }

        // The player quits at the end of the frame, after OnApplicationQuit.
        public static void Quit() { Player.quitRequested = true; }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                string id = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : string.Empty;
                return id.Length > 0 ? id : Environment.MachineName;
            }
        }
        /// <summary>
        /// A fixed "PC" in this stub, whereas Unity returns the hardware model string.
        /// </summary>
        public static string deviceModel { get { return "PC"; } }
        public static string deviceName { get { return Environment.MachineName; } }
    }

    // Kept in a JSON file that outlives the process; every change is written at once.
    public static class PlayerPrefs
    {
        static string mPath = "player.prefs";
        static Dictionary<string, string> data;

        public static string path
        {
            get { return mPath; }
            set { mPath = value; data = null; }
        }

        static Dictionary<string, string> Data
        {
            get
            {
                if (data == null)
                {
                    data = File.Exists(mPath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(mPath)) : new Dictionary<string, string>();
                }
                return data;
            }
        }

        static void Write()
        {
            string tmp = mPath + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(data));
            File.Move(tmp, mPath, true);
        }

        public static string GetString(string _key, string _default = "")
        {
            string v;
            return Data.TryGetValue(_key, out v) ? v : _default;
        }

        public static void SetString(string _key, string _value)
        {
            Data[_key] = _value;
            Write();
        }

        public static int GetInt(string _key, int _default = 0)
        {
            string v;
            int i;
            return Data.TryGetValue(_key, out v) && int.TryParse(v, out i) ? i : _default;
        }

        public static void SetInt(string _key, int _value) { SetString(_key, _value.ToString()); }
    }

    public static class Resources
    {
        public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");
        static Dictionary<string, Object> cache = new Dictionary<string, Object>();

        // A path with no file loads null, as in Unity.
        public static Object Load(string _path)
        {
            Object asset;
            if (cache.TryGetValue(_path, out asset))
            {
                return asset;
            }
            string dir = Path.Combine(root, Path.GetDirectoryName(_path) ?? string.Empty);
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(_path) + ".*").FirstOrDefault() : null;
            if (file == null)
            {
                return null;
            }
            string name = Path.GetFileName(_path);
            switch (Path.GetExtension(file))
            {
                case ".json":
                case ".txt":
                    asset = new TextAsset(File.ReadAllText(file)) { name = name };
                    break;
                case ".png":
                    // The image file is never read: the texture is built with zero width and
                    // height, unlike Unity, which loads the PNG's pixels and size.
                    asset = new Texture2D(0, 0) { name = name };
                    break;
                case ".wav":
                    asset = new AudioClip { name = name };
                    break;
                case ".prefab":
                    GameObject go = new GameObject(name, false);
                    foreach (string line in File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0))
                    {
                        go.prefabScripts.Add(Player.FindType(line));
                    }
                    asset = go;
                    break;
            }
            cache[_path] = asset;
            return asset;
        }

        public static Object Load(string _path, Type _type)
        {
            Object asset = Load(_path);
            return _type.IsInstanceOfType(asset) ? asset : null;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string _text) { text = _text; }
        public string text { get; private set; }
    }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        /// <summary>
        /// Width and height are ignored in this stub, whereas Unity allocates a texture of that
        /// size.
        /// </summary>
        public Texture2D(int _width, int _height) { }
    }

    public class Material : Object
    {
        public int renderQueue = 2000;
    }

    public class Renderer : Component
    {
        /// <summary>
        /// One static material serves as sharedMaterial for every renderer here, so a change to it
        /// shows on all of them, whereas in Unity each renderer has its own assigned shared
        /// material. The per-renderer material copies only renderQueue from it.
        /// </summary>
        static Material shared = new Material();
        Material mMaterial;
        public Material sharedMaterial { get { return shared; } }
        public Material material
        {
            get { return mMaterial ?? (mMaterial = new Material { renderQueue = shared.renderQueue }); }
        }
        public int sortingLayerID;
        public int sortingOrder;
    }

    public class LineRenderer : Renderer
    {
        internal Vector3[] points = new Vector3[0];
        /// <summary>
        /// Both widths are ignored here, whereas Unity sets the line's start and end width.
        /// </summary>
        public void SetWidth(float _start, float _end) { }
        public void SetVertexCount(int _count) { Array.Resize(ref points, _count); }
        public void SetPosition(int _index, Vector3 _position) { points[_index] = _position; }
    }

    public class ParticleSystem : Component { }

    public class Camera : Behaviour
    {
        public Color backgroundColor = Color.black;
        public Rect rect = new Rect(0, 0, 1, 1);
        // One world unit is one pixel until something changes the size.
        public float orthographicSize = Screen.height / 2f;

        /// <summary>
        /// Returns the first camera found on an active object, with no check of the MainCamera tag
        /// or of whether the camera is enabled, unlike Unity.
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Player.live)
                {
                    Camera cam = go.activeInHierarchy ? (Camera)go.Find(typeof(Camera)) : null;
                    if (cam != null) return cam;
                }
                return null;
            }
        }

        float PixelsPerUnit { get { return rect.height * Screen.height / 2f / orthographicSize; } }
        Vector2 Centre { get { return new Vector2((rect.x + rect.width / 2f) * Screen.width, (rect.y + rect.height / 2f) * Screen.height); } }

        public Vector3 WorldToScreenPoint(Vector3 _position)
        {
            Vector3 local = transform.InverseTransformPoint(_position);
            Vector2 c = Centre;
            return new Vector3(c.x + local.x * PixelsPerUnit, c.y + local.y * PixelsPerUnit, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 _position)
        {
            Vector2 c = Centre;
            return transform.TransformPoint(new Vector3((_position.x - c.x) / PixelsPerUnit, (_position.y - c.y) / PixelsPerUnit, _position.z));
        }
    }

    public class AudioClip : Object
    {
        // A placeholder clip plays for this long.
        public float length = 0.5f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        bool playing;
        float startTime;

        public void Play()
        {
            playing = clip != null;
            startTime = Time.time;
        }

        public void Stop() { playing = false; }

        public bool isPlaying { get { return playing && clip != null && (loop || Time.time - startTime < clip.length); } }
    }

    public struct AnimatorStateInfo { }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    // One state: entered on the first frame, left after stateLength seconds.
    public class Animator : Behaviour
    {
        public static float stateLength = 0.5f;
        List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        bool entered, exited, stopped;
        float elapsed;

        /// <summary>
        /// When no behaviour of type T exists, this stub makes and adds a new one, whereas Unity
        /// returns null.
        /// </summary>
        public T GetBehaviour<T>() where T : StateMachineBehaviour, new()
        {
            T b = behaviours.OfType<T>().FirstOrDefault();
            if (b == null)
            {
                b = new T();
                behaviours.Add(b);
            }
            return b;
        }

        public void Stop() { stopped = true; }

        void Update()
        {
            if (stopped || exited)
            {
                return;
            }
            if (!entered)
            {
                entered = true;
                behaviours.ToList().ForEach(b => b.OnStateEnter(this, new AnimatorStateInfo(), 0));
                return;
            }
            elapsed += Time.deltaTime;
            if (elapsed >= stateLength)
            {
                exited = true;
                behaviours.ToList().ForEach(b => b.OnStateExit(this, new AnimatorStateInfo(), 0));
            }
        }
    }

    public class WWWForm
    {
        internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string _name, string _value) { fields.Add(new KeyValuePair<string, string>(_name, _value)); }
    }

    // Real HTTP, done when made, so a coroutine that yields it goes on the next frame.
    public class WWW
    {
        static HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

        public string text { get; private set; }
        public string error { get; private set; }

        public WWW(string _url) : this(_url, null) { }

        public WWW(string _url, WWWForm _form)
        {
            text = string.Empty;
            try
            {
                HttpRequestMessage request = new HttpRequestMessage(_form == null ? HttpMethod.Get : HttpMethod.Post, _url);
                if (_form != null)
                {
                    request.Content = new FormUrlEncodedContent(_form.fields);
                }
                HttpResponseMessage response = client.Send(request);
                text = response.Content.ReadAsStringAsync().Result;
                if (!response.IsSuccessStatusCode)
                {
                    error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.GetBaseException().Message;
            }
        }
    }
}
