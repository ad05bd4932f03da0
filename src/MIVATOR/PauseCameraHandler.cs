using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MIVATOR
{
    /// <summary>
    /// The pause camera. On pause it takes the gameplay camera's pose and field of view and then keeps its offset
    /// to the rider as the replay moves him; on resume it glides back to the gameplay camera (returnTime, real
    /// time). It plays a window of the replay back frame by frame for a GIF (slow motion plays it at
    /// slowMotionSpeed), takes screenshots and starts and stops the screen recording.
    /// </summary>
    public class PauseCameraHandler : UnitySingleton<PauseCameraHandler>
    {
        public Camera pauseCamera;
        public float returnTime = 0.25f;
        public float slowMotionSpeed = 0.25f;

        bool slowMotion;
        Transform gameplayCamera;
        Transform target;
        Vector3 offset;

        protected override void Init()
        {
            Persist = false;
        }

        public void OnStartPauseCamera(Transform gameplayCam)
        {
            gameplayCamera = gameplayCam;
            // The rider as CameraMan follows him: the path centre while riding, the ragdoll while crashed (the path
            // centre is parked far below then).
            CharacterLookup c = CharacterLookup.Instance;
            target = c.GetCrashState() ? c.RagdollRootRider.transform : c.PathCenter.transform;
            offset = gameplayCam.position - target.position;
            pauseCamera.transform.position = gameplayCam.position;
            pauseCamera.transform.rotation = gameplayCam.rotation;
            pauseCamera.fieldOfView = gameplayCam.GetComponent<Camera>().fieldOfView;
        }

        void LateUpdate()
        {
            if (target != null)
            {
                pauseCamera.transform.position = target.position + offset;
            }
        }

        public IEnumerator returnCamera()
        {
            target = null;
            Vector3 position = pauseCamera.transform.position;
            Quaternion rotation = pauseCamera.transform.rotation;
            float fov = pauseCamera.fieldOfView;
            Camera gameplay = gameplayCamera.GetComponent<Camera>();
            for (float t = 0f; t < 1f; t += Time.unscaledDeltaTime / returnTime)
            {
                pauseCamera.transform.position = Vector3.Lerp(position, gameplayCamera.position, t);
                pauseCamera.transform.rotation = Quaternion.Slerp(rotation, gameplayCamera.rotation, t);
                pauseCamera.fieldOfView = Mathf.Lerp(fov, gameplay.fieldOfView, t);
                yield return null;
            }
            pauseCamera.transform.position = gameplayCamera.position;
            pauseCamera.transform.rotation = gameplayCamera.rotation;
            pauseCamera.fieldOfView = gameplay.fieldOfView;
        }

        public void setSlowMotion(bool state)
        {
            slowMotion = state;
        }

        public float getCurrentFOV()
        {
            return pauseCamera.fieldOfView;
        }

        public void OnSliderChangeFOV(float fov)
        {
            pauseCamera.fieldOfView = Mathf.Clamp(fov, 10f, 130f);
        }

        public void playbackForGifRecording(float currentTime, float startTime, float endTime, float speed)
        {
            StartCoroutine(playback(currentTime, startTime, endTime, speed));
        }

        /// <summary>
        /// One frame of the GIF per rendered frame: the viewed time is set, the replay poses the rider in the next
        /// frame's Update, and the frame is taken at its end. The GIF runs at CaptureManager's frame rate; each of
        /// its frames steps the viewed time by speed (slowed in slow motion) over that rate. The view then goes back
        /// to currentTime and the frames are written.
        /// </summary>
        IEnumerator playback(float currentTime, float startTime, float endTime, float speed)
        {
            CaptureManager capture = CaptureManager.Instance;
            float step = speed * (slowMotion ? slowMotionSpeed : 1f) / capture.gifFrameRate;
            int count = Mathf.RoundToInt((endTime - startTime) / step) + 1;
            var frames = new List<Texture2D>();
            for (int i = 0; i < count; i++)
            {
                PlayerObserver.Instance.setAltTimeManually(Mathf.Min(startTime + i * step, endTime));
                yield return null;
                yield return new WaitForEndOfFrame();
                frames.Add(capture.captureFrame(pauseCamera, capture.gifWidth, capture.gifHeight));
            }
            PlayerObserver.Instance.setAltTimeManually(currentTime);
            capture.writeGif(new GifClip(frames, capture.gifFrameRate));
        }

        public void TakeScreenShot()
        {
            CaptureManager.Instance.saveScreenShot(CaptureManager.Instance.captureFrame(pauseCamera, Screen.width, Screen.height));
        }

        /// <summary>
        /// The first call starts the screen recording; the next stops it and offers it for sharing.
        /// </summary>
        public void CaptureVideo()
        {
            if (!Everyplay.IsRecording())
            {
                Everyplay.StartRecording();
            }
            else
            {
                Everyplay.StopRecording();
                Everyplay.ShowSharingModal();
            }
        }
    }
}
