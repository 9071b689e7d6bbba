// Stands in for the Unity engine: the player loop, scenes, time, input, logging, files and settings.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public static string DeviceDir = "device";
        public static bool QuitRequested;
        public static event Action FrameTick;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly object NoMethod = new object();
        internal static bool building;
        internal static string sceneName = "", pendingScene;
        internal static AsyncOperation pendingOp;
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static HashSet<KeyCode> nextKeys = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();

        public static IEnumerable<GameObject> AllObjects { get { return objects.Where(g => !g.destroyed).ToList(); } }

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }
        public static void LoadScene(string name) { pendingScene = name; }
        public static void PressKey(KeyCode key) { nextKeys.Add(key); }

        public static void SendApplicationPause(bool paused)
        {
            foreach (MonoBehaviour b in Live()) if (b.awoken && b.gameObject.activeInHierarchy) Message(b, "OnApplicationPause", paused, true);
        }

        /// <summary>
        /// There is no physics, so contacts happen only through these calls and only object a hears
        /// the message, whereas Unity detects contacts and tells both objects.
        /// </summary>
        public static void SendTrigger(GameObject a, GameObject b) { Contact(a, "OnTriggerEnter2D", b.GetComponent<Collider2D>()); }
        public static void SendCollision(GameObject a, GameObject b) { Contact(a, "OnCollisionEnter2D", new Collision2D(b)); }

        static void Contact(GameObject a, string message, object arg)
        {
            if (!a.activeInHierarchy) return;
            foreach (MonoBehaviour b in a.components.OfType<MonoBehaviour>().ToList())
                if (!b.destroyed) Message(b, message, arg, true);
        }

        /// <summary>
        /// Calls no FixedUpdate, LateUpdate or OnGUI, which Unity's player loop calls.
        /// </summary>
        public static void RunFrame(float seconds)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = seconds;
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.realtimeSinceStartup += seconds;
            keys = nextKeys;
            nextKeys = new HashSet<KeyCode>();
            foreach (AudioSource a in Components<AudioSource>()) a.Advance(seconds);
            foreach (MonoBehaviour b in Live())
            {
                if (b.started || !b.awoken || !b.isActiveAndEnabled || b.destroyed) continue;
                b.started = true;
                var routine = Message(b, "Start") as IEnumerator;
                if (routine != null) StartCoroutine(b, routine, null);
            }
            foreach (MonoBehaviour b in Live())
                if (b.started && b.isActiveAndEnabled && !b.destroyed) Message(b, "Update");
            foreach (Coroutine c in coroutines.ToList())
                if (!c.done && c.Ready) c.Step();
            if (FrameTick != null)
                foreach (Action tick in FrameTick.GetInvocationList())
                    try { tick(); } catch (Exception e) { Debug.LogException(e); }
            foreach (Coroutine c in coroutines.ToList())
                if (!c.done && c.endOfFrame) c.Step();
            coroutines.RemoveAll(c => c.done);
            var due = toDestroy.Where(d => d.Value <= Time.time).ToList();
            toDestroy.RemoveAll(due.Contains);
            foreach (var d in due) DestroyNow(d.Key);
            if (pendingScene != null) DoLoad();
            keys = new HashSet<KeyCode>();
        }

        static List<MonoBehaviour> Live() { return behaviours.Where(b => !b.destroyed).ToList(); }
        static IEnumerable<T> Components<T>() { return AllObjects.SelectMany(g => g.components.OfType<T>()).ToList(); }

        static void DoLoad()
        {
            string name = pendingScene;
            AsyncOperation op = pendingOp;
            pendingScene = null; pendingOp = null;
            Action build;
            if (!scenes.TryGetValue(name, out build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            foreach (GameObject g in AllObjects)
                if (g.transform.parent == null && !g.keep) DestroyNow(g);
            sceneName = name;
            building = true;
            pendingAwake = new List<MonoBehaviour>();
            try { build(); } catch (Exception e) { Debug.LogException(e); }
            building = false;
            foreach (MonoBehaviour b in pendingAwake)
                if (!b.destroyed && b.gameObject.activeInHierarchy) b.Wake();
            pendingAwake = new List<MonoBehaviour>();
            if (op != null) op.isDone = true;
        }

        internal static void QueueDestroy(Object obj, float t)
        {
            if (obj != null) toDestroy.Add(new KeyValuePair<Object, float>(obj, t > 0 ? Time.time + t : float.MinValue));
        }

        static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            var go = obj as GameObject;
            var comp = obj as Component;
            if (go != null)
            {
                foreach (Transform c in go.transform.children.ToList()) DestroyNow(c.gameObject);
                foreach (Component c in go.components.ToList()) DestroyComponent(c);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                objects.Remove(go);
            }
            else if (comp != null && !(comp is Transform)) { DestroyComponent(comp); comp.gameObject.components.Remove(comp); }
            else if (comp != null) return;
            obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            var b = c as MonoBehaviour;
            if (b != null)
            {
                b.StopAllCoroutines();
                b.Disable();
                if (b.awoken) Message(b, "OnDestroy");
                behaviours.Remove(b);
            }
            c.destroyed = true;
        }

        internal static void Quit()
        {
            QuitRequested = true;
            foreach (MonoBehaviour b in Live()) if (b.awoken && b.gameObject.activeInHierarchy) Message(b, "OnApplicationQuit");
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, root = routine, method = method };
            c.stack.Push(routine);
            coroutines.Add(c);
            c.Step();
            return c;
        }

        internal static void StopCoroutines(Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in coroutines.Where(which).ToList()) c.done = true;
        }

        // Calls a script message by name (public or not, declared or inherited); NoMethod when there is none.
        internal static object Message(MonoBehaviour b, string name, object arg = null, bool hasArg = false)
        {
            MethodInfo m = FindMethod(b.GetType(), name);
            if (m == null) return NoMethod;
            try { return m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { hasArg ? arg : null }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            MethodInfo m;
            if (methods.TryGetValue(key, out m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition);
            return methods[key] = m;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) { return Engine.keys.Contains(key); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine("[Log] " + message); }
        public static void LogWarning(object message) { Console.WriteLine("[Warning] " + message); }
        public static void LogError(object message) { Console.WriteLine("[Error] " + message); }
        /// <summary>
        /// Prints only the type and message, where Unity logs the stack trace too.
        /// </summary>
        public static void LogException(Exception e) { Console.WriteLine("[Exception] " + e.GetType().Name + ": " + e.Message); }
    }

    public static class Application
    {
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
        public static string persistentDataPath
        {
            get { string p = Engine.DeviceDir.TrimEnd('/') + "/files"; Directory.CreateDirectory(p); return p; }
        }
        /// <summary>
        /// Always false here, as in a built player, while the Unity editor gives true.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static string loadedLevelName { get { return Engine.sceneName; } }
        public static void LoadLevel(string name) { Engine.LoadScene(name); }
        public static AsyncOperation LoadLevelAsync(string name)
        {
            Engine.LoadScene(name);
            return Engine.pendingOp = new AsyncOperation();
        }
        /// <summary>
        /// Only logs, where Unity opens the address with the system's handler.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
        /// <summary>
        /// Unity ends the application; here OnApplicationQuit is sent at once and QuitRequested is
        /// set, while frames can still run.
        /// </summary>
        public static void Quit() { Debug.Log("Application.Quit"); Engine.Quit(); }
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed, writable values, while Unity reports the real screen size as read-only.
        /// </summary>
        public static int width = 1280, height = 720;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// A fixed text here, while Unity reports the device's system.
        /// </summary>
        public static string operatingSystem = "Android OS 6.0 / API-23 (MMB29K/1234)";
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> prefs;
        static string loadedFrom;
        static string FilePath { get { return Path.Combine(Engine.DeviceDir, "PlayerPrefs.tsv"); } }
        static Dictionary<string, string> Prefs
        {
            get
            {
                if (prefs != null && loadedFrom == FilePath) return prefs;
                prefs = new Dictionary<string, string>();
                loadedFrom = FilePath;
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) prefs[line.Substring(0, tab)] = line.Substring(tab + 1);
                    }
                return prefs;
            }
        }
        public static string GetString(string key, string defaultValue = "")
        {
            string v;
            return Prefs.TryGetValue(key, out v) ? v : defaultValue;
        }
        /// <summary>
        /// Writes the whole file on every call, where Unity keeps changes in memory until
        /// PlayerPrefs.Save or quit.
        /// </summary>
        public static void SetString(string key, string value)
        {
            Prefs[key] = value;
            Directory.CreateDirectory(Engine.DeviceDir);
            File.WriteAllLines(FilePath, prefs.Select(p => p.Key + "\t" + p.Value));
        }
    }

    public class TextAsset : Object
    {
        public byte[] bytes { get; internal set; }
    }

    public static class Resources
    {
        /// <summary>
        /// Only .txt files under the app folder's Resources load, always as a TextAsset, while
        /// Unity loads any asset type from the built resources.
        /// </summary>
        public static Object Load(string path)
        {
            string file = Application.dataPath + "/Resources/" + path + ".txt";
            if (!File.Exists(file)) return null;
            return new TextAsset { name = Path.GetFileName(path), bytes = File.ReadAllBytes(file) };
        }
    }
}
