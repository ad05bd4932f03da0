/*
 * Builds the AudioManager object in code. It points the manager's music and sfx outputs at groups
 * on the mixer taken from the StoryManager resource, and gives it one sound for each listed event.
 * Each single-source slot is filled from single, which makes the looping sources play on awake
 * with a linear curve. create builds the settings objects, whose constructors aren't public.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace MIVATOR
{
    public static partial class GamePrefabs
    {
        /// <summary>
        /// The AudioManager's sounds, routed to the music and sfx groups of the StoryManager's mixer, whose volumes the
        /// options set; a looping sound's volume follows its level. The clips are blank placeholders.
        /// </summary>
        static GameObject audioManager()
        {
            var root = new GameObject("AudioManager");
            var audio = root.AddComponent<AudioManager>();
            // The mixer comes from the StoryManager prefab in Resources, so both groups below
            // share the mixer that StoryManager holds. If that resource or component is missing,
            // this line fails with a null reference.
            var mixer = (Resources.Load("Components/StoryManager") as GameObject).GetComponent<StoryManager>().audioMixer;
            audio.audioMixerOutputMusic = new AudioMixerGroup { name = "Music", audioMixer = mixer };
            audio.audioMixerOutputSfx = new AudioMixerGroup { name = "SFX", audioMixer = mixer };
            audio.soundSourceGroup = new AudioManager.SoundSourceGroup { sounds = new List<AudioManager.SoundSource> { sound(AudioManager.AudioEvents.LevelEnd, StoryManagerCoreClasses.AudioTargets.music), sound(AudioManager.AudioEvents.Crash, StoryManagerCoreClasses.AudioTargets.sfx) } };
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

        static AudioManager.SoundSource sound(AudioManager.AudioEvents audioEvent, StoryManagerCoreClasses.AudioTargets audioTarget)
        {
            var sound = create<AudioManager.SoundSource>();
            // Both the description and the clip name come from the enum name, so the Crash event
            // gives "Crash" for each.
            sound.description = audioEvent.ToString();
            sound.audioEvent = audioEvent;
            sound.audioTarget = audioTarget;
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
            // Only looping sources start by themselves; brake, skid and the tire impacts are left
            // to be played on demand.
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
            // The true argument lets Activator use a non-public parameterless constructor; without
            // it the call throws for these types.
            return (T)Activator.CreateInstance(typeof(T), true);
        }
    }
}
