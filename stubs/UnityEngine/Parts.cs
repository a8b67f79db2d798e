// Stand-in for the game engine's renderer, animation, audio and immediate-mode GUI parts, written for this
// project: no drawing and no sound output; each keeps the state the scripts set so a run can be followed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public float startSpeed;
        public bool isPlaying;

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Animator : Behaviour
    {
        /// <summary>The triggers set so far; clips are art, so the host reads these to play a clip's part.</summary>
        public List<string> firedTriggers = new List<string>();

        public void SetTrigger(string name) => firedTriggers.Add(name);
    }

    public class TrailRenderer : Component
    {
        public float startWidth;
    }

    public class AudioClip : Object
    {
        public float length;

        /// <summary>A clip read from a WAV file: its length is the data size over the byte rate.</summary>
        internal static AudioClip FromWav(string name, byte[] wav)
        {
            int byteRate = wav.Length >= 44 ? BitConverter.ToInt32(wav, 28) : 0;
            int dataSize = wav.Length >= 44 ? BitConverter.ToInt32(wav, 40) : 0;
            return new AudioClip { name = name, length = byteRate > 0 ? (float)dataSize / byteRate : 0 };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        bool playing;
        float startTime;

        public bool isPlaying => playing && clip != null && (loop || Time.unscaledTime - startTime < clip.length);

        public void Play()
        {
            playing = true;
            startTime = Time.unscaledTime;
        }

        public void Stop() => playing = false;
    }

    public enum TextAnchor { UpperLeft }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    public static class GUI
    {
        /// <summary>The labels drawn in this frame's OnGUI, as a screen would show them.</summary>
        public static readonly List<string> drawnLabels = new List<string>();

        public static void Label(Rect position, string text, GUIStyle style) => drawnLabels.Add(text);
    }
}

