// Stand-in for the Unity engine: audio sources that print the clip they play, and mixers that
// keep their exposed parameters.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; }
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        bool playing;
        double startedAt;

        // Real (unscaled) time, so a paused game still hears its clip end.
        static double Clock => Engine.unscaledNow;

        public bool isPlaying => playing && clip != null && (loop || Clock - startedAt < clip.length);

        public void Play()
        {
            playing = true;
            startedAt = Clock;
            // The stand-in's speaker.
            Console.WriteLine($"[sound] {(clip != null ? clip.name : "nothing")}");
        }

        public void Stop() => playing = false;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        public AudioMixerGroup(string name) { this.name = name; }
    }

    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        public AudioMixer(string name) { this.name = name; }

        public bool SetFloat(string name, float value)
        {
            values[name] = value;
            return true;
        }

        // False for a parameter never set.
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }
}
