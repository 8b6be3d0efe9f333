// Audio device stand-in: clips, sources and the mixer keep their state instead of making sound.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public AudioMixerGroup outputAudioMixerGroup;
        public bool isPlaying { get; private set; }
        public AudioClip oneShot;

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip clip) => oneShot = clip;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }

    public class AudioMixer : Object
    {
        Dictionary<string, float> values = new Dictionary<string, float>();
        /// <summary>
        /// Accepts any name and returns true, whereas Unity returns false for a name that is not an
        /// exposed parameter.
        /// </summary>
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }
}
