using UnityEngine;

namespace MIVATOR
{
    /// <summary>
    /// Crashes the rider and resets the crash. While crashed the physics parks the rider; on reset it respawns
    /// at the last checkpoint. A crash while crashed, or a reset while not, is ignored.
    /// </summary>
    public class CrashHandler : UnitySingleton<CrashHandler>
    {
        public delegate void OnCrashEvent();
        public event OnCrashEvent onCrashEvent;
        public delegate void OnCrashResetEvent();
        public event OnCrashResetEvent onCrashResetEvent;

        protected override void Init()
        {
            Persist = false;
        }

        public void onCrash(bool crashed)
        {
            if (!crashed)
            {
                ResetCrash();
                return;
            }
            if (CharacterLookup.Instance == null || CharacterLookup.Instance.GetCrashState())
            {
                return;
            }
            CharacterLookup c = CharacterLookup.Instance;
            c.SetCrashState(true);
            // The ragdoll takes over from the gameplay rig where it is, moving as it moved.
            foreach (CharacterLookup.AnimPhysicsRigLookup node in c.animPhysicsRigLookup)
            {
                node.RagdollTransform.position = node.GameplayTransform.position;
                node.RagdollTransform.rotation = node.GameplayTransform.rotation;
                Rigidbody body = node.GameplayTransform.GetComponent<Rigidbody>();
                if (body != null && node.RagdollRigidBody != null)
                {
                    node.RagdollRigidBody.velocity = body.velocity;
                    node.RagdollRigidBody.angularVelocity = body.angularVelocity;
                }
            }
            if (c.RagDollRigGroup != null)
            {
                c.RagDollRigGroup.SetActive(true);
            }
            if (onCrashEvent != null)
            {
                onCrashEvent();
            }
        }

        public void ResetCrash()
        {
            if (CharacterLookup.Instance == null || !CharacterLookup.Instance.GetCrashState())
            {
                return;
            }
            CharacterLookup.Instance.SetCrashState(false);
            // The gameplay rig comes back upright and at rest.
            foreach (Rigidbody body in CharacterLookup.Instance.GamePlayRigGroup.GetComponentsInChildren<Rigidbody>())
            {
                body.velocity = Vector3.zero;
                body.angularVelocity = Vector3.zero;
            }
            CharacterLookup.Instance.LeanCenter.transform.localRotation = Quaternion.identity;
            if (CharacterLookup.Instance.RagDollRigGroup != null)
            {
                CharacterLookup.Instance.RagDollRigGroup.SetActive(false);
            }
            if (onCrashResetEvent != null)
            {
                onCrashResetEvent();
            }
        }
    }
}
