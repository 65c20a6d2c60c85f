// Stand-in for the Unity engine's player loop (UnityEngine): scenes, callbacks, coroutines, the
// simulated clock, and the small static services the game calls (Time, Application, Debug,
// SceneManager, Random, Input, Screen, Camera). Engine is the host's side: the example registers
// the scenes it builds, starts the first one and runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

    public static class Engine {
        public const float FrameTime = 1f / 30f;

        /// <summary>Where the log, sound, url, scene and error lines go.</summary>
        public static TextWriter Out = Console.Out;
        public static bool QuitRequested;

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static bool building;
        internal static double now;
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> callbacks = new Dictionary<(Type, string), MethodInfo>();
        static string sceneToLoad;

        public static void Print(string kind, string text) => Out.WriteLine(kind + ": " + text);

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        /// <summary>Builds the named scene at once, as the player does with the first scene.</summary>
        public static void Start(string scene) {
            QuitRequested = false;
            Load(scene);
        }

        /// <summary>Takes an object out of the scene: a prefab gets no callbacks and is only cloned.</summary>
        public static void Prefab(GameObject go) {
            roots.Remove(go);
            go.isPrefab = true;
        }

        /// <summary>Runs the frames that fit in the given game time.</summary>
        public static void Run(float seconds) {
            for (int i = 0, n = (int)Math.Round(seconds / FrameTime); i < n && !QuitRequested; i++) Frame();
        }

        public static IEnumerable<GameObject> SceneObjects() => Walk(roots.ToList(), false);

        internal static List<GameObject> Tree(GameObject go) => Walk(new[] { go }, false);

        // The object and those below it whose activity follows its own.
        static List<GameObject> ActiveTree(GameObject go) {
            var list = Walk(go.transform.children.Select(c => c.gameObject), true);
            list.Insert(0, go);
            return list;
        }

        static List<GameObject> Walk(IEnumerable<GameObject> from, bool activeOnly) {
            var list = new List<GameObject>();
            void Visit(GameObject g) {
                if (activeOnly && !g.activeSelf) return;
                list.Add(g);
                foreach (var c in g.transform.children) Visit(c.gameObject);
            }
            foreach (var g in from) Visit(g);
            return list;
        }

        static IEnumerable<MonoBehaviour> Behaviours(GameObject go) => go.components.OfType<MonoBehaviour>().ToList();

        public static void Frame() {
            now += FrameTime;
            var active = Walk(roots.ToList(), true).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
            foreach (var b in active.Where(Alive).Where(b => !b.started)) {
                b.started = true;
                Call(b, "Start");
            }
            foreach (var b in active.Where(b => Alive(b) && b.started)) Call(b, "Update");
            foreach (var c in coroutines.ToList().Where(c => now >= c.wakeAt - 1e-6)) Step(c);
            DG.Tweening.DOTween.Tick(FrameTime);
            foreach (var b in active.Where(Alive)) Call(b, "LateUpdate");
            foreach (var o in toDestroy.ToList()) Remove(o);
            toDestroy.Clear();
            if (sceneToLoad != null) Load(sceneToLoad);
        }

        static bool Alive(MonoBehaviour b) => b && b.gameObject.activeInHierarchy;

        internal static void RequestScene(string name) => sceneToLoad = name;

        static void Load(string name) {
            sceneToLoad = null;
            foreach (var go in roots.ToList()) Remove(go);
            DG.Tweening.DOTween.KillAll();
            coroutines.Clear();
            Print("scene", name);
            building = true;
            try { scenes[name](); } finally { building = false; }
            AwakenActive(SceneObjects().ToList());
        }

        // Awake and OnEnable for the behaviours of these objects that are active and not yet awake;
        // an Awake that hides an object keeps it from waking.
        static void AwakenActive(List<GameObject> objects) {
            foreach (var go in objects) foreach (var b in Behaviours(go)) if (!b.awoken && go.activeInHierarchy) Awaken(b);
        }

        internal static void Awaken(MonoBehaviour b) {
            b.awoken = true;
            Call(b, "Awake");
            Call(b, "OnEnable");
        }

        internal static void ActiveChanged(GameObject go, bool nowActive) {
            foreach (var g in ActiveTree(go)) {
                foreach (var b in Behaviours(g)) {
                    if (!nowActive) { if (b.awoken) Call(b, "OnDisable"); }
                    else if (!b.awoken) Awaken(b);
                    else Call(b, "OnEnable");
                }
            }
        }

        internal static T Clone<T>(T original) where T : Object {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = Copy(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var c in map.Values.OfType<Component>()) Remap(c, map);
            roots.Add(copy);
            if (!building) AwakenActive(Tree(copy));
            return (T)map[original];
        }

        static GameObject Copy(GameObject source, Dictionary<Object, Object> map) {
            var t = (Transform)source.transform.CopyFor(null);
            var go = new GameObject(source.name, t);
            map[source] = go;
            map[source.transform] = t;
            go.SetActiveQuietly(source.activeSelf);
            foreach (var c in source.components.Where(c => c != source.transform)) {
                var copy = c.CopyFor(go);
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in source.transform.children) {
                var childCopy = Copy(child.gameObject, map);
                childCopy.transform.parentTransform = t;
                t.children.Add(childCopy.transform);
            }
            return go;
        }

        // Fields that point inside the cloned tree point at the clone's own objects, as in Unity.
        static void Remap(Component c, Dictionary<Object, Object> map) {
            for (var type = c.GetType(); type != typeof(Component); type = type.BaseType) {
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (f.FieldType.IsSubclassOf(typeof(Object)) && f.GetValue(c) is Object o && map.TryGetValue(o, out var copy)) f.SetValue(c, copy);
                }
            }
        }

        internal static void Destroy(Object o) {
            if (o) toDestroy.Add(o);
        }

        /// <summary>
        /// No OnDestroy is ever called, whether a component or a whole object goes, where Unity
        /// calls it on each behaviour that had woken.
        /// </summary>
        static void Remove(Object o) {
            if (!o) return;
            if (o is Component c && !(o is Transform)) {
                if (c is MonoBehaviour b && b.awoken && b.gameObject.activeInHierarchy) Call(b, "OnDisable");
                c.gameObject.components.Remove(c);
                c.destroyed = true;
                return;
            }
            var go = o as GameObject ?? ((Component)o).gameObject;
            if (go.activeInHierarchy && go.inScene) ActiveChanged(go, false);
            if (go.transform.parent is null) roots.Remove(go); else go.transform.parent.children.Remove(go.transform);
            foreach (var g in Tree(go).ToList()) {
                g.destroyed = true;
                foreach (var comp in g.components) comp.destroyed = true;
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
            var c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        // Runs a coroutine to its next yield; it stops with its object, as in Unity.
        static void Step(Coroutine c) {
            if (!c.owner || !c.owner.gameObject.activeInHierarchy) { coroutines.Remove(c); return; }
            try {
                if (!c.routine.MoveNext()) { coroutines.Remove(c); return; }
                // Any yielded value other than WaitForSeconds, such as a nested coroutine or
                // WaitForEndOfFrame, waits just one frame here; Unity waits for a nested coroutine
                // to finish.
                c.wakeAt = now + (c.routine.Current is WaitForSeconds w ? w.seconds : FrameTime);
            }
            catch (Exception e) {
                Error(e);
                coroutines.Remove(c);
            }
        }

        static void Call(MonoBehaviour b, string method) {
            var key = (b.GetType(), method);
            if (!callbacks.TryGetValue(key, out var m)) {
                for (var t = b.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType) {
                    m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                callbacks[key] = m;
            }
            if (m == null) return;
            try { m.Invoke(b, null); }
            catch (TargetInvocationException e) { Error(e.InnerException); }
        }

        /// <summary>An exception of a callback is printed and the loop goes on, as in Unity.</summary>
        public static void Error(Exception e) {
            var where = new System.Diagnostics.StackTrace(e).GetFrames().Select(f => f.GetMethod()).FirstOrDefault(m => m?.DeclaringType?.Namespace == null);
            Print("error", e.GetType().Name + ": " + e.Message + (where != null ? " (in " + where.DeclaringType.Name + "." + where.Name + ")" : ""));
        }
    }

    public class Coroutine {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal double wakeAt;
    }

    public class WaitForSeconds {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Time {
        public static float time => (float)Engine.now;
        /// <summary>
        /// A fixed 1/30 s every frame, where Unity's deltaTime follows the real frame time.
        /// </summary>
        public static float deltaTime => Engine.FrameTime;
    }

    public static class Application {
        public static void OpenURL(string url) => Engine.Print("url", url);
        public static void Quit() => Engine.QuitRequested = true;
    }

    public static class Debug {
        /// <summary>
        /// A null message prints as "log: " with nothing after it; Unity logs the word Null.
        /// </summary>
        public static void Log(object message) => Engine.Print("log", message?.ToString());
    }

    public static class Random {
        static System.Random random = new System.Random();
        public static void InitState(int seed) => random = new System.Random(seed);
        /// <summary>An int from min up to, not including, max.</summary>
        public static int Range(int min, int max) => max <= min ? min : random.Next(min, max);
        /// <summary>
        /// The max is never returned here, while Unity's float Range includes it.
        /// </summary>
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public static class Input {
        /// <summary>Set by the host, as a touch or a click would.</summary>
        public static Vector3 mousePosition { get; set; }
    }

    public static class Screen {
        /// <summary>
        /// Fixed at 1920 by 1080 whatever the window, unlike Unity, which reports the real screen
        /// size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    /// <summary>An orthographic camera: the screen's height shows twice orthographicSize world units.</summary>
    public class Camera : Behaviour {
        public float orthographicSize = 5f;

        /// <summary>
        /// The first Camera found, without the MainCamera tag check that Unity makes.
        /// </summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault();

        float UnitsPerPixel => 2f * orthographicSize / Screen.height;

        /// <summary>
        /// The camera's rotation is not applied here or in WorldToScreenPoint, unlike Unity, which
        /// uses its whole transform.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p) {
            var c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p) {
            var c = transform.position;
            return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width / 2f, (p.y - c.y) / UnitsPerPixel + Screen.height / 2f, p.z - c.z);
        }
    }
}

namespace UnityEngine.SceneManagement {

    public struct Scene {
        public GameObject[] GetRootGameObjects() => Engine.roots.ToArray();
    }

    public static class SceneManager {
        /// <summary>The scene changes at the end of the frame.</summary>
        public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);
        public static Scene GetActiveScene() => new Scene();
    }
}
