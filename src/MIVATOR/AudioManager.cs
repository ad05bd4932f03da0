/*
 * Plays the game's sound effects from gameplay events. Start subscribes handlers to physics, story
 * and crash events, and OnDisable removes them. Coasting and tire-rolling loops are driven by
 * setting their volume through a blend value scaled by Time.timeScale. Impacts and brakes play
 * one-shots that are throttled per key through the lastPlayedTimer dictionary. Level-end and crash
 * events go to a group of SoundSource entries, and each entry's AudioSource components are added
 * to this object in Awake.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace MIVATOR {
	public class AudioManager : UnitySingleton<AudioManager> {
		public enum AudioEvents {
			None,
			LevelStart,
			LevelEnd,
			Braking,
			Rolling,
			Crash,
		}

		/// <summary>
		/// Routing targets handed out by GetAudioMixer to every AudioSource that the nested classes
		/// create.
		/// </summary>
		public AudioMixerGroup audioMixerOutputMusic;
		public AudioMixerGroup audioMixerOutputSfx;
		public SoundSourceGroup soundSourceGroup;
		/// <summary>
		/// Latest coast value from the physics event; Update applies it every frame instead of when
		/// it arrives.
		/// </summary>
		private float coastingIntensity;
		public AudioSourceSingle singleBrakeSound;
		public AudioSourceSingle singleSkidSound;
		public AudioSourceSingle CoastingSourceA;
		public AudioSourceSingle CoastingSourceB;
		public AudioSourceSingle CoastingSourceC;
		public AudioSourceSingle tireImpactSource;
		public AudioSourceSingle tireImpactSource2;
		public AudioSourceSingle tireImpactSource3;
		public AudioSourceSingle tireImpactHeavySource;
		public AudioSourceSingle tireRollingA;
		private FilterValues.FloatValues tireRollingSmooth;
		/// <summary>
		/// Maps a throttle key to the Time.time of its last play; a key that has not been played
		/// yet reads as 0.
		/// </summary>
		private Dictionary<string, float> lastPlayedTimer;
		private AudioManager () { }
		float timeSinceLastPlayed;
		private bool audioEnabled;

		protected override void Init () {
			Persist = false;
		}

		/// <summary>
		/// Every target other than music is routed to the sfx group.
		/// </summary>
		public static AudioMixerGroup GetAudioMixer (StoryManagerCoreClasses.AudioTargets targetVar) {
			if (targetVar == StoryManagerCoreClasses.AudioTargets.music) {
				return UnitySingleton<AudioManager>.Instance.audioMixerOutputMusic;
			} else {
				return UnitySingleton<AudioManager>.Instance.audioMixerOutputSfx;
			}
		}

		private void Awake () {
			// Every AudioSource must exist before any play or setBlendValue call, because the
			// nested classes use their audioSource field without a null check.
			soundSourceGroup.InitSource (UnitySingleton<AudioManager>.Instance.gameObject);
			lastPlayedTimer = new Dictionary<string, float> ();
			singleBrakeSound.InitSource (gameObject);
			singleSkidSound.InitSource (gameObject);

			CoastingSourceA.InitSource (gameObject);
			CoastingSourceB.InitSource (gameObject);
			CoastingSourceC.InitSource (gameObject);

			tireImpactSource.InitSource (gameObject);
			tireImpactSource2.InitSource (gameObject);
			tireImpactSource3.InitSource (gameObject);
			tireImpactHeavySource.InitSource (gameObject);

			tireRollingA.InitSource (gameObject);
			tireRollingSmooth = new FilterValues.FloatValues ();
			tireRollingSmooth.clear ();
			// Sized from 0.3 seconds of fixed steps; at the default 0.02 s step this is
			// (int)(0.3/0.02) = 15.
			tireRollingSmooth.setCount ((int)(0.3f / Time.fixedDeltaTime));
			tireRollingSmooth.addValue (0f);
		}

		public void Start () {
			// Each publisher is null-checked, so a scene without one simply leaves those sounds
			// silent.
			if (GameplayPhysics.Instance != null) {
				GameplayPhysics.Instance.onFreewheelCoast += onCoast;
				GameplayPhysics.Instance.onBrakeSound += playBrakes;
				GameplayPhysics.Instance.onWheelImpact += onLanding;
				GameplayPhysics.Instance.onWheelsRolling += onWheelsRolling;
			}

			if (StoryManager.Instance != null) {
				StoryManager.Instance.onEndSectionImmediate += onLevelEnd;
			}

			if (PlayerObserver.Instance != null) {
				PlayerObserver.Instance.onCrashEvent += onCrashEvent;
			}
		}
		public void OnDisable () {
			if (GameplayPhysics.Instance != null) {
				GameplayPhysics.Instance.onFreewheelCoast -= onCoast;
				GameplayPhysics.Instance.onBrakeSound -= playBrakes;
				GameplayPhysics.Instance.onWheelImpact -= onLanding;
				GameplayPhysics.Instance.onWheelsRolling -= onWheelsRolling;
			}

			if (StoryManager.Instance != null) {
				StoryManager.Instance.onEndSectionImmediate -= onLevelEnd;
			}

			if (PlayerObserver.Instance != null) {
				PlayerObserver.Instance.onCrashEvent -= onCrashEvent;
			}
		}

		public void Update () {
			timeSinceLastPlayed += Time.deltaTime;
			// The nested class's own enabled flag, not a component toggle; when it is false,
			// setBlendValue produces volume 0.
			CoastingSourceA.enabled = !Mathf.Approximately (0f, Time.timeScale);
			CoastingSourceB.enabled = !Mathf.Approximately (0f, Time.timeScale);
			CoastingSourceC.enabled = !Mathf.Approximately (0f, Time.timeScale);
			// Scaling by timeScale mutes the loop when paused and thins it in slow motion. For
			// example, intensity 0.8 at timeScale 0.5 gives blend 0.4, and the default flat curve
			// then yields volumeMult.
			CoastingSourceA.setBlendValue (coastingIntensity * Time.timeScale);
			CoastingSourceB.setBlendValue (coastingIntensity * Time.timeScale);
			CoastingSourceC.setBlendValue (coastingIntensity * Time.timeScale);
		}

		public void onWheelsRolling (float var) {
			// Rolling volume follows the filtered value, not the raw per-call input.
			tireRollingSmooth.addValue (var);
			tireRollingA.setBlendValue (tireRollingSmooth.getValue () * Time.timeScale);
		}
		public void onLanding (float var) {
			// Four independent layers each have their own cooldown key. This one needs 0.2 s since
			// its last play and a random draw above 0.2, so it fires about 80% of eligible
			// impacts. The impact strength becomes the volume factor, and the pitch is drawn from
			// 0.9 to 1.2.
			if (Time.time - getLastPlayedTimer ("onLanding") > 0.2f && UnityEngine.Random.value > 0.2f) {
				var randomPitch = UnityEngine.Random.value.Remap (0f, 1f, 0.9f, 1.2f);
				tireImpactSource.PlayOnce (var, randomPitch);
				setLastPlayedTimer ("onLanding", Time.time);
			}

			// Same cooldown with a 90% chance, so the two light layers often overlap.
			if (Time.time - getLastPlayedTimer ("onLanding2") > 0.2f && UnityEngine.Random.value > 0.1f) {
				var randomPitch = UnityEngine.Random.value.Remap (0f, 1f, 0.9f, 1.2f);
				tireImpactSource2.PlayOnce (var, randomPitch);
				setLastPlayedTimer ("onLanding2", Time.time);
			}

			// Plays only for impacts stronger than 0.5, at most once per 0.5 s.
			if (Time.time - getLastPlayedTimer ("onLanding3") > 0.5f && var > 0.5f) {
				var randomPitch = UnityEngine.Random.value.Remap (0f, 1f, 0.9f, 1.2f);
				tireImpactSource3.PlayOnce (var, randomPitch);
				setLastPlayedTimer ("onLanding3", Time.time);
			}

			// The timer restarts even when the impact is 0.5 or weaker, so a strong landing within
			// 0.5 s after a light one produces no heavy sound.
			if (Time.time - getLastPlayedTimer ("onLandingHard") > 0.5f) {
				if (var > 0.5f) {
					var randomPitch = UnityEngine.Random.value.Remap (0f, 1f, 0.9f, 1.2f);
					tireImpactHeavySource.PlayOnce (var, randomPitch);
				}
				setLastPlayedTimer ("onLandingHard", Time.time);
			}
		}
		public void onCoast (float var) {
			coastingIntensity = var;
		}

		public void playBrakes (float vol) {
			if (Time.time - getLastPlayedTimer ("playBrakes") > 0.1f) {
				// Clamped input maps to volume 0 to 0.3 and pitch 0.8 to 1.1; for example, vol 1
				// gives volume 0.3 at pitch 1.1. Brake and skid share one 0.1 s cooldown.
				vol = Mathf.Clamp01 (vol);
				singleBrakeSound.PlayOnce ((Mathf.Clamp01 (vol.Remap (0f, 1f, 0f, 0.3f)))
					, vol.Remap (0f, 1f, 0.8f, 1.1f));
				singleSkidSound.PlayOnce ((Mathf.Clamp01 (vol.Remap (0f, 1f, 0f, 0.3f)))
					, vol.Remap (0f, 1f, 0.8f, 1.1f));
				setLastPlayedTimer ("playBrakes", Time.time);
			}
		}

		public float getLastPlayedTimer (string key) {
			// A missing key yields 0, so a sound is eligible once Time.time exceeds its cooldown.
			return (!lastPlayedTimer.ContainsKey (key) ? 0f : lastPlayedTimer [key]);
		}
		public void setLastPlayedTimer (string key, float valueVar) {
			lastPlayedTimer [key] = valueVar;
		}
		/// <summary>
		/// The event argument is ignored; only the LevelEnd entries in the group play.
		/// </summary>
		public void onLevelEnd (float tVar) {
			soundSourceGroup.playEvent (AudioEvents.LevelEnd);
		}
		public void onCrashEvent (int crashVar) {
			soundSourceGroup.playEvent (AudioEvents.Crash);
		}

		[System.Serializable]
		public class SoundClip {
			public AudioClip audioClip;
			public bool enabled;
			public float volumeMult;
			public Vector2 randomPitch;
			public Vector2 randomVolume;
			public SoundClipAnimCurve soundClipBlendCurve;
			private AudioSource audioSource;
			private StoryManagerCoreClasses.AudioTargets audioTarget;
			private float blendValue;
			public float resultVolume;
			public int debuggingPlayCount;
			/// <summary>
			/// The constructor sets defaults: full volume multiplier, unit pitch and volume ranges,
			/// enabled, and a flat blend curve.
			/// </summary>
			private SoundClip () {
				randomPitch = new Vector2 (1f, 1f);
				randomVolume = new Vector2 (1f, 1f);
				volumeMult = 1f;
				enabled = true;
				soundClipBlendCurve = new SoundClipAnimCurve ();
			}

			public AudioSource AddAudio (GameObject gameObjectVar, AudioClip clip, bool loopVar = false, bool playOnAwakeVar = false, float volumeVar = 0f) {
				AudioSource newAudio = gameObjectVar.AddComponent<AudioSource> ();
				// The mixer comes from the singleton instance, so AudioManager.Instance must exist
				// when sources are created.
				newAudio.outputAudioMixerGroup = AudioManager.GetAudioMixer (this.audioTarget);
				newAudio.clip = clip;
				newAudio.loop = loopVar;
				newAudio.playOnAwake = playOnAwakeVar;
				newAudio.volume = Mathf.Clamp01 (volumeVar);
				return newAudio;
			}

			public void InitSource (GameObject gameObjectVar, StoryManagerCoreClasses.AudioTargets audioTargetVar, bool loopVar = false, bool playOnAwakeVar = false) {
				this.audioTarget = audioTargetVar;
				debuggingPlayCount = 0;
				// The volume passed here is replaced on the next lines by resultVolume, which is 0
				// when the clip is disabled.
				audioSource = AddAudio (gameObjectVar, audioClip, loopVar, playOnAwakeVar, volumeMult);
				resultVolume = volumeMult * (!enabled ? 0 : 1);
				audioSource.volume = resultVolume;
				audioSource.dopplerLevel = 0f;
				if (playOnAwakeVar) {
					audioSource.Play ();
					debuggingPlayCount++;
				}
			}

			public void PlayOnce (float volVar = 1.0f, float pitchVar = 1.0f) {
				audioSource.pitch = pitchVar;
				// The enabled flag counts twice: it was folded into resultVolume at init and is
				// checked again here, so disabling the clip later still silences it.
				audioSource.volume = volVar * resultVolume * (!enabled ? 0 : 1);
				audioSource.PlayOneShot (audioClip);
				debuggingPlayCount++;
			}
		}

		[System.Serializable]
		public class SoundClipAnimCurve {
			public AnimationCurve blendCurve;
			public SoundClipAnimCurve () {
				blendCurve = new AnimationCurve (new Keyframe (0, 1),
					new Keyframe (1, 1));
			}
		}

		[System.Serializable]
		public class SoundSource {
			public string description;
			public AudioEvents audioEvent; // SFX this is associated with
			public List<SoundClip> soundClips;
			public bool playOnAwake;
			public bool loop;
			public bool enabled;
			public bool playAtRandom;
			public StoryManagerCoreClasses.AudioTargets audioTarget;
			private AudioSource audioSource;
			private float blendValue;
			private float resultVolume;
			private int randomInt;
			/// <summary>
			/// The constructor leaves the entry enabled by default.
			/// </summary>
			private SoundSource () {
				enabled = true;
			}

			public void InitSource (GameObject gameObjectVar) {
				foreach (SoundClip soundClip in soundClips) {
					// Every clip inherits this entry's routing target, loop and play-on-awake
					// settings.
					soundClip.InitSource (gameObjectVar, audioTarget, loop, playOnAwake);
				}
			}

			/// <summary>
			/// Both arguments are ignored: clips always play at volume and pitch 1, scaled only by
			/// their own resultVolume.
			/// </summary>
			public void PlayOnce (float volVar = 1.0f, float pitchVar = 1.0f) {
				if (playAtRandom) {
					// The integer Range excludes its upper bound, so the index stays within the
					// list.
					randomInt = UnityEngine.Random.Range (0, soundClips.Count);
					soundClips [randomInt].PlayOnce (1f, 1f);
				} else {
					foreach (SoundClip soundClip in soundClips) {
						soundClip.PlayOnce (1f, 1f);
					}
				}
			}
		}

		[System.Serializable]
		public class SoundSourceGroup {
			public List<SoundSource> sounds;
			public SoundSourceGroup () {
			}

			public void InitSource (GameObject gameObjectVar) {
				foreach (SoundSource soundVar in sounds) {
					soundVar.InitSource (gameObjectVar);
				}
			}

			public void playEvent (AudioEvents audioEvent, float volumeVar = 1f, float pitchVar = 1f) {
				foreach (SoundSource soundVar in sounds) {
					// Entries flagged playOnAwake already started during InitSource, so they are
					// skipped here.
					if (soundVar.audioEvent == audioEvent && !soundVar.playOnAwake) {
						soundVar.PlayOnce (volumeVar, pitchVar);
					}
				}
			}
		}

		[System.Serializable]
		public class AudioSourceSingle {
			public AudioClip audioClip;
			public AnimationCurve animCurve;
			public bool playOnAwake;
			public bool loop;
			public bool enabled;
			public StoryManagerCoreClasses.AudioTargets audioTarget;
			public float volumeMult;
			private AudioSource audioSource;
			private float blendValue;
			public float resultVolume;
			/// <summary>
			/// The constructor defaults to full volume with a curve flat at 1 from 0 to 1, so
			/// blending changes nothing until the curve is edited.
			/// </summary>
			private AudioSourceSingle () {
				volumeMult = 1f;
				animCurve = new AnimationCurve (new Keyframe (0, 1),
					new Keyframe (1, 1));
			}

			public AudioSource AddAudio (GameObject gameObjectVar, AudioClip clip, bool loopVar = false,
				bool playOnAwakeVar = false, float volumeVar = 0f) {
				AudioSource newAudio = gameObjectVar.AddComponent<AudioSource> ();
				newAudio.outputAudioMixerGroup = AudioManager.GetAudioMixer (this.audioTarget);
				newAudio.clip = clip;
				newAudio.loop = loopVar;
				newAudio.playOnAwake = playOnAwakeVar;
				newAudio.volume = Mathf.Clamp01 (volumeVar);
				return newAudio;
			}

			public void InitSource (GameObject gameObjectVar) {
				audioSource = AddAudio (gameObjectVar, audioClip, loop, playOnAwake, volumeMult);
				// Until setBlendValue is called, resultVolume is volumeMult, or 0 if disabled;
				// PlayOnce multiplies by it.
				resultVolume = volumeMult * (!enabled ? 0 : 1);
				audioSource.volume = resultVolume;
				audioSource.dopplerLevel = 0f;
				if (playOnAwake) {
					audioSource.Play ();
				}
			}

			public void setBlendValue (float blendValueVar) {
				blendValue = Mathf.Clamp01 (blendValueVar);
				// The blend is clamped to 0–1 and the curve is evaluated there. The result is
				// stored in resultVolume, so later PlayOnce calls inherit the last blended level.
				resultVolume = animCurve.Evaluate (Mathf.Clamp01 (blendValue)) * volumeMult * (!enabled ? 0 : 1);
				audioSource.volume = resultVolume;
			}

			public void PlayOnce (float volVar = 1.0f, float pitchVar = 1.0f) {
				audioSource.pitch = pitchVar;
				// For example, volumeMult 0.8 with an impact of 0.5 plays at 0.4.
				audioSource.volume = volVar * resultVolume * (!enabled ? 0 : 1);
				audioSource.PlayOneShot (audioClip);
			}
		}
	}
}
