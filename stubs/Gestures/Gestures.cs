// Stand-in for the touch gesture libraries: IT_Gesture's static drag events, raised by the host
// for a drag from one screen position to another. TouchScript and Piedone are only named.
using UnityEngine;

public class DragInfo {
    /// <summary>The screen position of the finger.</summary>
    public Vector2 pos;
    public DragInfo(Vector2 pos) { this.pos = pos; }
}

public class IT_Gesture {
    public delegate void DraggingHandler(DragInfo dragInfo);

    public static event DraggingHandler onDraggingStartE;
    public static event DraggingHandler onDraggingE;
    public static event DraggingHandler onDraggingEndE;

    public static void DraggingStart(DragInfo dragInfo) => onDraggingStartE?.Invoke(dragInfo);
    public static void Dragging(DragInfo dragInfo) => onDraggingE?.Invoke(dragInfo);
    public static void DraggingEnd(DragInfo dragInfo) => onDraggingEndE?.Invoke(dragInfo);
}

namespace TouchScript.Gestures { internal class Unused { } }
namespace TouchScript.Utils.Geom { internal class Unused { } }
namespace Piedone { internal class Unused { } }
namespace Piedone.Tweening { internal class Unused { } }
