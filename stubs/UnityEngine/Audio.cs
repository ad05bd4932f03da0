// Stand-ins for UnityEngine.AudioSource, AudioClip and UnityEngine.Audio.AudioMixerGroup and AudioMixer (Unity
// engine, not available here): a source keeps its clip, routing, volume, pitch and playing state, and counts the
// one-shots it was asked to play; a mixer keeps the parameter values set on it; nothing is heard.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;
        public float volume = 1f;
        public float pitch = 1f;
        public float dopplerLevel = 1f;

        public bool isPlaying { get; private set; }
        public List<AudioClip> oneShots { get; } = new List<AudioClip>();

        public void Play() => isPlaying = clip != null;
        public void PlayOneShot(AudioClip clip) => oneShots.Add(clip);
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer;
    }

    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> m_Values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            m_Values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => m_Values.TryGetValue(name, out value);
    }
}
