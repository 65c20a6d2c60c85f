// Stand-in for DeAudio (DG.DeAudio): each Play prints "sound: CLIP" with the clip's name;
// nothing is heard.
using System;
using UnityEngine;

namespace DG.DeAudio {

    public enum DeAudioGroupId { Generic_A }

    [Serializable]
    public class DeAudioClipData {
        public AudioClip clip;
        public DeAudioClipData(AudioClip clip) { this.clip = clip; }
    }

    public static class DeAudioManager {
        public static void Play(DeAudioClipData clipData) => Play(clipData.clip);

        public static void Play(AudioClip clip, float volume = 1f, float pitch = 1f, bool loop = false) => Engine.Print("sound", clip.name);

        public static void Play(DeAudioGroupId groupId, AudioClip clip, float volume = 1f, float pitch = 1f, bool loop = false) => Play(clip, volume, pitch, loop);
    }
}
