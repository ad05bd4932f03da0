using System.Collections.Generic;
using UnityEngine;

namespace MIVATOR
{
    /// <summary>
    /// The ride's recorder for the pause replay, scene-bound: while the game runs at normal speed and the race
    /// clock is running it samples, after the frame's updates, the world pose of each part of the rider (CharacterLookup's
    /// animPhysicsRigLookup, by Description) every recordingInterval, keyed by the race time, and notes the race
    /// time of each crash reset. On pause it hands the recording to every PauseReplayLookup and shows them; on
    /// resume it hides them.
    /// </summary>
    public class PauseReplayManager : UnitySingleton<PauseReplayManager>
    {
        [System.Serializable]
        public class TransformData
        {
            public Vector3 position;
            public Quaternion rotation;
        }

        /// <summary>
        /// The same samples by time (nodeTransformData: time → part → pose) and by part (transformData: part →
        /// time → pose); metaData holds flags by name and time ("crashReset").
        /// </summary>
        [System.Serializable]
        public class PauseReplayData
        {
            public Dictionary<float, Dictionary<string, TransformData>> nodeTransformData = new Dictionary<float, Dictionary<string, TransformData>>();
            public Dictionary<string, Dictionary<float, TransformData>> transformData = new Dictionary<string, Dictionary<float, TransformData>>();
            public Dictionary<string, Dictionary<float, bool>> metaData = new Dictionary<string, Dictionary<float, bool>>();
        }

        public float recordingInterval = 1 / 12f;
        public PauseReplayData replayData = new PauseReplayData();
        float nextRecordTime;

        protected override void Init()
        {
            Persist = false;
        }

        void Start()
        {
            StoryManager.Instance.onPauseChange += onPauseChange;
            PlayerObserver.Instance.onCrashResetEvent += onCrashReset;
        }

        void OnDisable()
        {
            if (StoryManager.Instance != null)
            {
                StoryManager.Instance.onPauseChange -= onPauseChange;
            }
            if (PlayerObserver.Instance != null)
            {
                PlayerObserver.Instance.onCrashResetEvent -= onCrashReset;
            }
        }

        void LateUpdate()
        {
            float raceTime = PlayerObserver.Instance.currentRaceTime;
            if (Time.timeScale != 1f || Time.time < nextRecordTime || raceTime <= 0)
            {
                return;
            }
            nextRecordTime = Time.time + recordingInterval;
            var node = new Dictionary<string, TransformData>();
            replayData.nodeTransformData[raceTime] = node;
            foreach (var part in CharacterLookup.Instance.animPhysicsRigLookup)
            {
                node[part.Description] = new TransformData { position = part.GameplayTransform.position, rotation = part.GameplayTransform.rotation };
                if (!replayData.transformData.ContainsKey(part.Description))
                {
                    replayData.transformData[part.Description] = new Dictionary<float, TransformData>();
                }
                replayData.transformData[part.Description][raceTime] = node[part.Description];
            }
        }

        void onCrashReset()
        {
            if (!replayData.metaData.ContainsKey("crashReset"))
            {
                replayData.metaData["crashReset"] = new Dictionary<float, bool>();
            }
            replayData.metaData["crashReset"][PlayerObserver.Instance.currentRaceTime] = true;
        }

        void onPauseChange(bool paused)
        {
            foreach (var lookup in FindObjectsOfType<PauseReplayLookup>())
            {
                if (paused)
                {
                    lookup.setRecordingData(replayData);
                    lookup.onPause();
                }
                else
                {
                    lookup.onUnPause();
                }
            }
        }
    }
}
