using UnityEngine;

/// <summary>
/// A cell of the town grid; TownMap.SetupPaths makes the roads and the doors walkable.
/// </summary>
public class WorldCell : MonoBehaviour {

    public bool Walkable;
}
