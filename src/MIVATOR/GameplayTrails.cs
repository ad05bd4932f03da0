/*
 * Shows a trail only while the character has no ground contact. Each physics step first hides the
 * trail. It shows it again, and snaps this object to the rear wheel, when the object moved less
 * than 1 unit since the last step and the rear wheel, front wheel and bash guard all report no
 * ground. Update hides the trail whenever time is paused.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MIVATOR {
    public class GameplayTrails : MonoBehaviour {

        CharacterLookup c;
        Vector3 previousPosition;

        private float delta;
        private TrailRenderer trail; 

        // Use this for initialization
        void Start () {
            // If the lookup fails, the error is logged and c stays null, which makes FixedUpdate
            // do nothing.
            try{
                c = UnitySingleton<CharacterLookup>.Instance;
            }
            catch(System.Exception e){
                Debug.Log (e);
            }
            trail = this.GetComponent<TrailRenderer> ();
        }

        public void Update(){
            if(Mathf.Approximately(0,Time.timeScale)){
                trail.enabled = false;
            }
        }

        void FixedUpdate () {
            if (c != null) {
                delta = (transform.position - previousPosition).magnitude;
                trail.enabled = false;
                if (delta < 1f &&
                    c.GetIsWheelOnGround (c.RearWheel).GetState () == false &&
                    c.GetIsWheelOnGround (c.FrontWheel).GetState () == false &&
                    this.c.GetIsWheelOnGround(c.BashGuard).GetState() == false) {
                    trail.enabled = true; 
                    transform.position = c.RearWheel.transform.position; 
                }
                previousPosition = this.transform.position;
            }
        }
    }
}
