// Stand-in for TextMesh Pro (TMPro): text components that hold their text; the world-space one
// has a renderer with its sorting layer and order.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro {

    public class TMP_Text : Graphic {
        public string text;
    }

    /// <summary>Text on the UI canvas.</summary>
    public class TextMeshProUGUI : TMP_Text { }

    /// <summary>Text in the world, drawn by its own renderer.</summary>
    public class TextMeshPro : TMP_Text {
        Renderer meshRenderer;
        public Renderer renderer => meshRenderer ?? (meshRenderer = new MeshRenderer());
    }
}
