// Stand-in for the Unity engine's scene objects (UnityEngine): Object, GameObject, Component,
// MonoBehaviour, Transform and RectTransform. Objects live in the one loaded scene (see Engine);
// a destroyed object compares equal to null, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine {

    public class Object {
        string objectName;
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        static bool IsNull(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        /// <summary>
        /// Equals compares references only, so a destroyed object's Equals(null) is false here.
        /// Unity's Equals treats a destroyed object like ==, which gives true.
        /// </summary>
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

        /// <summary>Clones a prefab or scene object, children and components, into the scene.</summary>
        public static T Instantiate<T>(T original) where T : Object => Engine.Clone(original);

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object o) => Engine.Destroy(o);

        public static T[] FindObjectsOfType<T>(bool includeInactive = false) => FindObjectsOfType(typeof(T), includeInactive).Cast<T>().ToArray();

        /// <summary>
        /// Only components are searched, so asking for GameObject finds nothing here. Unity also
        /// returns game objects for that type.
        /// </summary>
        public static Object[] FindObjectsOfType(Type type, bool includeInactive) =>
            Engine.SceneObjects().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components.Where(type.IsInstanceOfType)).ToArray();
    }

    public class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;
        internal bool isPrefab;

        public Transform transform { get; private set; }

        /// <summary>A new object stands at the scene's root; a RectTransform among the types makes it a UI object.</summary>
        public GameObject(string name = "GameObject", params Type[] types) : this(name, types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform()) {
            Engine.roots.Add(this);
            foreach (var t in types.Where(t => !typeof(Transform).IsAssignableFrom(t))) AddComponent(t);
        }

        internal GameObject(string name, Transform t) {
            this.name = name;
            transform = t;
            Attach(t);
        }

        internal void Attach(Component c) { c.gameObject = this; components.Add(c); }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        internal GameObject root => transform.parent is null ? this : transform.parent.gameObject.root;
        internal bool inScene => !destroyed && Engine.roots.Contains(root);

        public void SetActive(bool value) {
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy && inScene) Engine.ActiveChanged(this, activeInHierarchy);
        }

        internal void SetActiveQuietly(bool value) => active = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type) {
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is MonoBehaviour m && inScene && activeInHierarchy && !Engine.building) Engine.Awaken(m);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        /// <summary>Components of the active objects below this one, itself included, depth first.</summary>
        public T[] GetComponentsInChildren<T>() => Engine.Tree(gameObject).Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

        internal virtual Component CopyFor(GameObject go) {
            var c = (Component)MemberwiseClone();
            c.gameObject = go;
            return c;
        }
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        internal override Component CopyFor(GameObject go) {
            var c = (MonoBehaviour)base.CopyFor(go);
            c.awoken = c.started = false;
            return c;
        }
    }

    public class Transform : Component {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        /// <summary>
        /// Here rotation is the local rotation. In Unity, rotation is the world rotation, including
        /// every parent's.
        /// </summary>
        public Quaternion rotation { get => localRotation; set => localRotation = value; }
        public Vector3 eulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }

        /// <summary>The parent's position plus the local one (the 2D game rotates and scales no parent).</summary>
        public Vector3 position {
            get => parentTransform is null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform is null ? value : value - parentTransform.position;
        }

        public Transform parent { get => parentTransform; set => SetParent(value); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform newParent, bool worldPositionStays = true) {
            var go = gameObject;
            bool was = go.inScene && go.activeInHierarchy;
            var world = position;
            if (parentTransform is null) Engine.roots.Remove(go); else parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent is null) Engine.roots.Add(go); else newParent.children.Add(this);
            if (worldPositionStays) position = world;
            bool now = go.inScene && go.activeInHierarchy;
            if (was != now) Engine.ActiveChanged(go, now);
        }

        internal override Component CopyFor(GameObject go) {
            var t = (Transform)base.CopyFor(go);
            t.parentTransform = null;
            t.children = new List<Transform>();
            return t;
        }
    }

    public class RectTransform : Transform {
        public Vector2 sizeDelta;

        /// <summary>The UI position: the x and y of the local position.</summary>
        public Vector2 anchoredPosition {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        /// <summary>
        /// This centres the box on the object and takes its size from sizeDelta. Unity gives that
        /// only for a pivot at the centre with the anchors at one point.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y);
    }
}
