using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace MIVATOR
{
    public static partial class GamePrefabs
    {
        /// <summary>
        /// The AudioManager's sounds, routed to the music and sfx groups; a looping sound's volume follows its level.
        /// The clips are blank placeholders.
        /// </summary>
        static GameObject audioManager()
        {
            var root = new GameObject("AudioManager");
            var audio = root.AddComponent<AudioManager>();
            audio.audioMixerOutputMusic = new AudioMixerGroup { name = "Music" };
            audio.audioMixerOutputSfx = new AudioMixerGroup { name = "SFX" };
            audio.soundSourceGroup = new AudioManager.SoundSourceGroup { sounds = new List<AudioManager.SoundSource> { sound(AudioManager.AudioEvents.LevelEnd), sound(AudioManager.AudioEvents.Crash) } };
            audio.singleBrakeSound = single("brake", false);
            audio.singleSkidSound = single("skid", false);
            audio.CoastingSourceA = single("coastingA", true);
            audio.CoastingSourceB = single("coastingB", true);
            audio.CoastingSourceC = single("coastingC", true);
            audio.tireImpactSource = single("tireImpact", false);
            audio.tireImpactSource2 = single("tireImpact2", false);
            audio.tireImpactSource3 = single("tireImpact3", false);
            audio.tireImpactHeavySource = single("tireImpactHeavy", false);
            audio.tireRollingA = single("tireRolling", true);
            return root;
        }

        static AudioManager.SoundSource sound(AudioManager.AudioEvents audioEvent)
        {
            var sound = create<AudioManager.SoundSource>();
            sound.description = audioEvent.ToString();
            sound.audioEvent = audioEvent;
            var clip = create<AudioManager.SoundClip>();
            clip.audioClip = new AudioClip { name = audioEvent.ToString() };
            sound.soundClips = new List<AudioManager.SoundClip> { clip };
            return sound;
        }

        static AudioManager.AudioSourceSingle single(string clipName, bool loop)
        {
            var single = create<AudioManager.AudioSourceSingle>();
            single.audioClip = new AudioClip { name = clipName };
            single.enabled = true;
            single.loop = loop;
            single.playOnAwake = loop;
            if (loop)
            {
                single.animCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
            }
            single.audioTarget = StoryManagerCoreClasses.AudioTargets.sfx;
            return single;
        }

        /// <summary>
        /// The sound settings have private constructors, as the engine's deserializer builds them.
        /// </summary>
        static T create<T>()
        {
            return (T)Activator.CreateInstance(typeof(T), true);
        }
    }
}
