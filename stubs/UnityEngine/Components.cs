// Stand-in for the Unity engine's components and assets (UnityEngine, UnityEngine.UI,
// UnityEngine.EventSystems): they hold the values that the game sets and the example shows.
using System;
using System.Collections.Generic;

namespace UnityEngine {

    public class Sprite : Object {
        public Sprite(string name) { this.name = name; }
    }

    public class AudioClip : Object {
        public AudioClip(string name) { this.name = name; }
    }

    public class ScriptableObject : Object {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T { name = typeof(T).Name };
    }

    public class Renderer : Component {
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer { }

    public class Light : Behaviour { }

    public class CanvasGroup : Behaviour {
        public float alpha = 1f;
    }

    public class Canvas : Behaviour { }

    /// <summary>Holds integer parameters; nothing here is animated, so playback mode changes nothing.</summary>
    public class Animator : Behaviour {
        readonly Dictionary<string, int> integers = new Dictionary<string, int>();
        public void SetInteger(string name, int value) => integers[name] = value;
        public int GetInteger(string name) => integers.TryGetValue(name, out var v) ? v : 0;
        public void StartPlayback() { }
        public void StopPlayback() { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TextAreaAttribute : Attribute {
        public TextAreaAttribute(int minLines, int maxLines) { }
    }
}

namespace UnityEngine.UI {

    public class Graphic : MonoBehaviour {
        public Color color = Color.white;
    }

    public class Image : Graphic {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class CanvasScaler : MonoBehaviour {
        public Vector2 referenceResolution = new Vector2(800, 600);
    }

    public class LayoutElement : MonoBehaviour {
        public float preferredWidth = -1f;
    }
}

namespace UnityEngine.EventSystems {

    /// <summary>There is no UI hit-testing here: no pointer is ever over a UI object.</summary>
    public class EventSystem : MonoBehaviour {
        public static EventSystem current { get; set; }
        void OnEnable() => current = this;
        public bool IsPointerOverGameObject() => false;
    }
}

namespace UnityEngine.Experimental.UIElements {
    // Empty in use: PlayStartManager only names this namespace.
    internal class Unused { }
}
