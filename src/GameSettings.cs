/*
 * ScriptableObject asset holding the version label and the major, minor and build numbers.
 */
using System;

using UnityEngine;

[Serializable]
public class GameSettings : ScriptableObject {

    // Public Variables

    // Inspector exposed variables

    public string VersionName = "Keep Me Safe Alpha";
    public int MajorVersion = 1;
    public int MinorVersion = 1;
    public int Build = 1;
}
