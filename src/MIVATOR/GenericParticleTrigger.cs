/*
 * Plays a particle burst, aimed along the object's motion, when an object on the Bike layer enters
 * this trigger. The state cycles from pre to onTrigger to post and back to pre. An entry is
 * accepted only in pre, and the burst fires a few physics steps later. Post then holds for 3
 * seconds, so repeat entries are ignored.
 */
using UnityEngine;

namespace MIVATOR {
    public class GenericParticleTrigger : MonoBehaviour {

        public enum ParticleTriggerState {
            pre,onTrigger,post
        }

        string layerName = "Bike";
        public ParticleSystem particles; 
        GameObject hitObjectCache;
        Vector3 hitObjectPositionCache;
        int stepsSinceTrigger = 0;
        ParticleTriggerState triggerState = ParticleTriggerState.pre;
        Vector3 particleVector;
        float timeSinceLastTrigger; 

        // Use this for initialization
        void Start () {

            triggerState = ParticleTriggerState.pre;
        }
        
        // Update is called once per frame
        void FixedUpdate () {
		    if (triggerState == ParticleTriggerState.onTrigger) {
                // The counter starts at 0 on entry and increments after this check, so the burst
                // fires on the third FixedUpdate. By then the object has moved away from its
                // cached position.
                if(this.stepsSinceTrigger == 2){

                ///Figure out orientation of bash 
                particleVector = (this.hitObjectCache.transform.position - this.hitObjectPositionCache).normalized * 0.5f + Vector3.up * 0.5f;
                // A displacement along +x gives (0.5, 0.5, 0), a 45 degree upward tilt. No
                // displacement leaves the vector pointing straight up.
                particles.gameObject.transform.rotation = Quaternion.LookRotation(particleVector);
                particles.Play(); 

                timeSinceLastTrigger = 0; 
                triggerState = ParticleTriggerState.post; 
                }
                stepsSinceTrigger ++;
            }
            if (triggerState == ParticleTriggerState.post) {
                timeSinceLastTrigger += Time.fixedDeltaTime;
                // The cooldown is counted in fixed-step time; 3 seconds after the burst, entries
                // are accepted again.
                if (timeSinceLastTrigger > 3) {
                    triggerState = ParticleTriggerState.pre;
                }                
            }
	    }
        void OnTriggerEnter(Collider c) {
            if (triggerState == ParticleTriggerState.pre) {
                if (c.gameObject.layer == LayerMask.NameToLayer (layerName)) {
                    triggerState = ParticleTriggerState.onTrigger;
                    hitObjectCache = c.gameObject; 
                    hitObjectPositionCache = c.gameObject.transform.position;
                    stepsSinceTrigger = 0;
                }
            }
        }
    }
}
