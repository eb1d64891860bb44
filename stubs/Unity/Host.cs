// Stand-in for the Unity player loop and its static services (Time, Screen, Application, Debug,
// Resources, SceneManager). Host is the stand-in's own small API: the start (example/) and the
// tests build a scene, run frames and click through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Host
    {
        static readonly List<GameObject> scene = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float at)> doomed = new List<(Object, float)>();
        static readonly List<Action> nextFrame = new List<Action>();
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        internal static bool reloadPending;
        static int frame;

        /// <summary>Builds the scene; SceneManager.LoadScene runs it again after clearing every object.</summary>
        public static Action SceneBuilder;
        public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static readonly List<string> Errors = new List<string>();
        public static bool Quiet;

        public static IEnumerable<GameObject> Objects => scene.Where(o => !o.destroyed);

        /// <summary>Clears every object and state and points the save folder at dataPath.</summary>
        public static void Reset(string dataPath, int seed = 0)
        {
            scene.Clear(); coroutines.Clear(); doomed.Clear(); nextFrame.Clear(); DG.Tweening.Tween.running.Clear(); Errors.Clear();
            reloadPending = false;
            Time.time = 0; Time.timeScale = 1; Time.deltaTime = 0;
            Application.persistentDataPath = dataPath;
            Random.rng = seed == 0 ? new System.Random() : new System.Random(seed);
        }

        internal static void Register(GameObject go) => scene.Add(go);
        internal static void Later(Action a) => nextFrame.Add(a);

        /// <summary>Runs one frame: Start then Update, coroutines, tweens, then destroys.</summary>
        public static void Frame(float step = 1 / 30f)
        {
            frame++;
            Time.deltaTime = step * Time.timeScale;
            Time.time += Time.deltaTime;
            foreach (var a in nextFrame.ToList()) { nextFrame.Remove(a); Guard(a); }
            foreach (var b in Behaviours())
            {
                if (!Live(b)) continue;
                // Only Start and Update are called in this stub; Unity also calls Awake, OnEnable,
                // LateUpdate and OnDestroy, which never run here.
                if (!b.started) { b.started = true; Guard(() => Call(b, "Start")); }
                if (Live(b)) Guard(() => Call(b, "Update"));
            }
            foreach (var c in coroutines.ToList()) if (c.frame != frame) Step(c);
            coroutines.RemoveAll(c => c.done);
            Guard(() => DG.Tweening.Tween.StepAll(Time.deltaTime));
            foreach (var d in doomed.ToList())
                if (d.at <= Time.time) { doomed.Remove(d); Kill(d.obj); }
            scene.RemoveAll(o => o.destroyed);
            if (reloadPending)
            {
                reloadPending = false;
                foreach (var o in scene.ToList()) Kill(o);
                scene.Clear(); coroutines.Clear(); DG.Tweening.Tween.running.Clear(); doomed.Clear();
                SceneBuilder?.Invoke();
            }
        }

        /// <summary>Runs as many frames as the given seconds hold at the step; time in them moves by the time scale.</summary>
        public static void Run(float seconds, float step = 1 / 30f)
        {
            for (float t = 0; t < seconds; t += step) Frame(step);
        }

        static bool Live(Behaviour b) => !b.destroyed && b.enabled && b.gameObject != null && !b.gameObject.destroyed && b.gameObject.activeInHierarchy;
        static IEnumerable<MonoBehaviour> Behaviours() =>
            scene.Where(o => !o.destroyed).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static void Call(object target, string name)
        {
            var type = target.GetType();
            if (!methods.TryGetValue((type, name), out var m))
            {
                for (var t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[(type, name)] = m;
            }
            if (m == null) return;
            try { m.Invoke(target, null); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        /// <summary>Runs an action as Unity runs a handler: an exception is logged and the frame goes on.</summary>
        public static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        /// <summary>Clicks a button as a player would; it is honoured only while active and interactable.</summary>
        public static bool Click(GameObject go)
        {
            var b = go.GetComponent<Button>();
            if (go.destroyed || !go.activeInHierarchy || !b.interactable || !b.enabled) return false;
            Guard(() => b.onClick.Invoke());
            return true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        // Resumes a coroutine at most once a frame: it runs to its next yield, or to its end.
        static void Step(Coroutine c)
        {
            if (c.done) return;
            if (c.owner.destroyed || c.owner.gameObject == null || c.owner.gameObject.destroyed) { c.done = true; return; }
            switch (c.waiting)
            {
                case WaitForSeconds when Time.time < c.resumeAt: return;
                case WaitUntil u when !u.predicate(): return;
                case Coroutine inner when !inner.done: return;
            }
            c.waiting = null;
            c.frame = frame;
            while (true)
            {
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.done = true; return; }
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { c.done = true; return; }
                    continue;
                }
                switch (top.Current)
                {
                    case IEnumerator nested: c.stack.Push(nested); continue;
                    case WaitForSeconds w: c.resumeAt = Time.time + w.seconds; c.waiting = w; return;
                    // Every other yield, including null, WaitForEndOfFrame and WaitForFixedUpdate,
                    // resumes on the next frame in this stub; Unity resumes WaitForEndOfFrame at
                    // the end of the same frame.
                    default: c.waiting = top.Current; return;
                }
            }
        }

        internal static void Destroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null)) return;
            doomed.Add((obj, Time.time + t));
        }

        static void Kill(Object obj)
        {
            if (obj is GameObject go)
            {
                foreach (var ch in go.transform.children.ToList()) Kill(ch.gameObject);
                go.transform.parent_?.children.Remove(go.transform);
                go.transform.parent_ = null;
                foreach (var c in go.components) c.destroyed = true;
                go.destroyed = true;
            }
            else if (obj is Component comp)
            {
                if (comp is Transform) { Kill(comp.gameObject); return; }
                comp.gameObject?.components.Remove(comp);
                comp.destroyed = true;
            }
            else obj.destroyed = true;
        }

        // Fills what a scene or prefab would have wired: each null public field of an engine
        // type (GameObject, Transform or an engine component) gets a child named after it.
        internal static void FillFields(Component c)
        {
            if (c.GetType().Assembly == typeof(Host).Assembly) return;
            foreach (var f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (f.GetValue(c) != null) continue;
                var ft = f.FieldType;
                bool engine = ft == typeof(GameObject) || (typeof(Component).IsAssignableFrom(ft) && ft.Assembly == typeof(Host).Assembly);
                if (!engine) continue;
                var child = c.transform.Find(f.Name).gameObject;
                f.SetValue(c, ft == typeof(GameObject) ? child : (object)child.GetComponent(ft));
            }
        }

        // Instantiate: the object, its children and components, with references inside the copy
        // pointed at the copy, as Unity does.
        internal static Object Clone(Object original)
        {
            if (original is GameObject go)
            {
                var map = new Dictionary<object, object>();
                var copy = CloneTree(go, map, null);
                copy.name = go.name + "(Clone)";
                foreach (var comp in map.Values.OfType<Component>())
                    for (var t = comp.GetType(); t != typeof(Component); t = t.BaseType)
                        foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        {
                            var v = f.GetValue(comp);
                            if (v != null && map.TryGetValue(v, out var nv)) f.SetValue(comp, nv);
                        }
                return copy;
            }
            if (original is Component c) return ((GameObject)Clone(c.gameObject)).GetComponent(c.GetType());
            // Other objects are copied as new default instances with only the name carried over in
            // this stub; Unity's Instantiate copies their data as well.
            var o = (Object)Activator.CreateInstance(original.GetType());
            o.name = original.name + "(Clone)";
            return o;
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, Transform parent)
        {
            var dst = new GameObject(src.name) { activeSelf_ = src.activeSelf_ };
            map[src] = dst;
            var st = src.transform; var dt = (RectTransform)dst.transform;
            dt.localPosition = st.localPosition; dt.localScale = st.localScale; dt.localEulerAngles = st.localEulerAngles;
            dt.sizeDelta = ((RectTransform)st).sizeDelta;
            map[st] = dt;
            if (parent != null) dt.SetParent(parent, false);
            foreach (var comp in src.components.Skip(1))
            {
                // MemberwiseCopy is shallow, so a list or array field is shared between the
                // original and the copy in this stub, while Unity's Instantiate gives the copy its
                // own.
                var cc = (Component)comp.MemberwiseCopy();
                cc.go = dst;
                if (cc is MonoBehaviour mb) mb.started = false;
                dst.components.Add(cc);
                map[comp] = cc;
            }
            foreach (var ch in st.children.ToList()) CloneTree(ch.gameObject, map, dt);
            return dst;
        }

        internal static Object LoadAsset(string path)
        {
            if (assets.TryGetValue(path, out var cached)) return cached;
            var dir = Path.GetDirectoryName(Path.Combine(ResourcesPath, path));
            var file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault(f => !f.EndsWith(".meta")) : null;
            if (file == null) return null;
            var name = Path.GetFileName(path);
            Object asset = Path.GetExtension(file) switch
            {
                ".json" or ".txt" => new TextAsset(File.ReadAllText(file)),
                ".prefab" => new GameObject(name, true),
                ".spriteatlas" => new U2D.SpriteAtlas(),
                ".wav" or ".mp3" or ".ogg" => new AudioClip(),
                ".mat" => new Material(),
                _ => null,
            };
            if (asset != null) { asset.name = name; assets[path] = asset; }
            return asset;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is fixed at 1280 by 720 in this stub; Unity reports the real window size.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
    }

    public enum RuntimePlatform { WindowsEditor, WindowsPlayer, Android, IPhonePlayer, LinuxPlayer }

    public static class Application
    {
        /// <summary>
        /// The platform is always LinuxPlayer in this stub, whatever the host runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        /// <summary>
        /// This path has a setter in this stub, so Host.Reset can point it anywhere; in Unity it is
        /// read-only and chosen per application.
        /// </summary>
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "game-save");
    }

    public static class Debug
    {
        public static void Log(object message) { if (!Host.Quiet) Console.Error.WriteLine(message); }
        public static void LogError(object message)
        {
            Host.Errors.Add(message?.ToString());
            Console.Error.WriteLine("Error: " + message);
        }
        public static void LogException(Exception e) => LogError(e.ToString());
    }

    public static class Resources
    {
        public static Object Load(string path) => Host.LoadAsset(path);
        public static T Load<T>(string path) where T : Object => Host.LoadAsset(path) as T;
        /// <summary>
        /// This does nothing in this stub and returns nothing; Unity frees assets that are no
        /// longer referenced and returns an AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public class WaitForEndOfFrame { }
    public class WaitForFixedUpdate { }
    public class WaitUntil
    {
        internal readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }
    public class AudioClip : Object
    {
        /// <summary>
        /// Every clip lasts one second in this stub, whatever the file holds.
        /// </summary>
        public float length => 1f;
    }
    public class Material : Object { }
    public class Sprite : Object { }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene { public string name; }
    public static class SceneManager
    {
        /// <summary>
        /// The active scene is always named "main" in this stub.
        /// </summary>
        public static Scene GetActiveScene() => new Scene { name = "main" };
        /// <summary>Reloads the scene at the end of the frame: every object goes and the scene builder runs again.</summary>
        public static void LoadScene(string name) => Host.reloadPending = true;
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        readonly System.Collections.Generic.Dictionary<string, Sprite> sprites = new System.Collections.Generic.Dictionary<string, Sprite>();
        // The atlas files are blank placeholders: every name gives a blank sprite of that name.
        public Sprite GetSprite(string name)
        {
            // A name that is not in the atlas still gives a sprite in this stub, unlike Unity,
            // which returns null.
            if (!sprites.TryGetValue(name ?? "", out var s)) sprites[name ?? ""] = s = new Sprite { name = name };
            return s;
        }
    }
}
