/*
 * Runs one camera rig per physics step. Once active, each FixedUpdate reads the path position,
 * speed and crash data in shared and moves the rig's nodes in a fixed order: pathCenter onto the
 * path, then the cameraRoot offset and ground lift, the swingRoot turn, the look-at point,
 * cameraRootSmooth and finally blendLookAtTarget. Each stage takes a reset flag. setActiveRig runs
 * every stage with true to snap the rig, and FixedUpdate calls it while a path position is zero or
 * the reset is at most one step old. Subclasses change a rig by overriding single stages.
 */
using UnityEngine;
using MIVATOR;

namespace MIVATOR
{
	public class CameraMan_BaseClass : MonoBehaviour
	{
		public CameraMan.CameraRigObjects  nodes;     // Reference Variable Class
		public CameraMan.CameraRigSettings settings;  // Settings Only variable class
		public CameraMan.CameraRigInternalVars vars;  // Temp Memory Variables class
		public CameraMan.SharedVars        shared;    // This Rig (ptr) to CameraController Rig (ptr)
		/// <summary>
		/// FixedUpdate does nothing while this is false; setActiveRig sets it, and no method in
		/// this class clears it.
		/// </summary>
		public bool isActiveRig = false;
		
		private CharacterLookup c;
		/// <summary>
		/// Scratch values for the projected hit point in collisionChecking.
		/// </summary>
		private Vector3 localHitPoint;
		private Vector3 worldHitPoint;

		void Start ()
		{
			try {c = UnitySingleton<CharacterLookup>.Instance;}
			catch (System.Exception e) {Debug.Log(e);}
		}


		void FixedUpdate ()
		{


			if (!isActiveRig) return;

			// Snaps instead of easing when a path position is still zero or timeSinceReset covers
			// at most one step; with fixedDeltaTime 0.02, a value of 0.03 gives (int)1.5 = 1 and
			// resnaps.
			if (shared.currentPathPosition  == Vector3.zero || 
				shared.positionPathPrevious == Vector3.zero || 
				(int)(shared.timeSinceReset/Time.fixedDeltaTime) <= 1) 
			{
				setActiveRig ();
			}

			// Order matters: collisionChecking adds its lift after setRuntimeOffset has set
			// cameraRoot's local offset, setCameraLookAt fills positionFuture for
			// setCameraRootSmooth, and setBlendingLookAtTarget reads the look-at point computed
			// before it.
			snapToPath						(false);
			setRuntimeOffset 				(false);
			collisionChecking  				(false);
			setSwingAngle                   (false);
			
			setCameraLookAt 				(false);
			setCameraRootSmooth 			(false);
			setBlendingLookAtTarget			(false);
		}
		
		//////////////////////
		///// Utils 
		
		public float getTransitionTimeNormalized ()
		{
			// A zero length counts as finished, which also avoids dividing by zero; otherwise a
			// timer of 0.25 out of 1 gives 0.25.
			if (vars.transitionTime == 0) return 1;
			return Mathf.Clamp01(vars.transitionCountDownTimer/vars.transitionTime);
		}

		public void transitionTimerUpdate ()
		{
			if (vars.transitionCountDownTimer < vars.transitionTime)
			{
				// Advances by scaled fixed time and clamps, so the timer stops exactly at
				// transitionTime.
				vars.transitionCountDownTimer += (Time.fixedDeltaTime * Time.timeScale);
				vars.transitionCountDownTimer = Mathf.Clamp (vars.transitionCountDownTimer, 0, vars.transitionTime);
			}
		}

		public void setFieldOfView (float fieldOfView)
		{	
			settings.fieldOfView = fieldOfView;
		}
		
		public void setTransitionTime (float t)
		{
			// Restarts the countdown so getTransitionTimeNormalized climbs from 0 to 1 over t
			// seconds of transitionTimerUpdate calls.
			vars.transitionCountDownTimer = 0;
			vars.transitionTime = t;
		}
		
		public void setActiveRig ()
		{
			isActiveRig = true;
			// Snap
			snapToPath						(true);
			setRuntimeOffset 				(true);
			collisionChecking  				(true);
			
			setCameraLookAt 				(true);
			setCameraRootSmooth 			(true);
			setSwingAngle 					(true);
			
			setBlendingLookAtTarget			(true);
				
		}
		
		//////////////////////
		///// CameraBehaviors  
	
		public virtual void collisionChecking (bool reset)
		{
			// The reset flag is not read; snapping and updating do the same work.
			if (!settings.enableCollisionChecking) return;

			// The point lies behind cameraRoot by the near clip distance, against its forward; the
			// ground probe runs vertically through it.
			vars.cameraRigPositionAtNearClipPlane = nodes.cameraRoot.transform.position - (nodes.cameraRoot.transform.forward * shared.nearClipPlaneValue);
			// The sample count is set from steps per second, e.g. 50 at fixedDeltaTime 0.02.
			vars.cameraCollisionOffsetSmooth.setCount((int)(1/Time.fixedDeltaTime));
			// The probe spans from 2 units above that point to 0.5 below it.
			vars.cameraCollisionCheckPositionHigh = vars.cameraRigPositionAtNearClipPlane;
			vars.cameraCollisionCheckPositionHigh.y += 2;
			vars.cameraCollisionCheckPositionLow = vars.cameraRigPositionAtNearClipPlane;
			vars.cameraCollisionCheckPositionLow.y -= 0.5f;

			// Check collision
			if (Physics.Linecast (vars.cameraCollisionCheckPositionHigh,vars.cameraCollisionCheckPositionLow ,out vars.cameraCollisionCheckHit)) 
			{	
				// Dropping local z projects the hit onto the plane through cameraRoot across its
				// forward axis, so only height and side offset count.
				localHitPoint = nodes.cameraRoot.transform.InverseTransformPoint(vars.cameraCollisionCheckHit.point);
				localHitPoint = new Vector3(localHitPoint.x, localHitPoint.y, 0f);
				// The lift keeps the camera 1 unit above the projected hit: a root at y 3 and a
				// hit at y 2.5 give +0.5.
				worldHitPoint = nodes.cameraRoot.transform.TransformPoint(localHitPoint);
				
				Debug.DrawLine(worldHitPoint, vars.cameraCollisionCheckHit.point, Color.blue);
				
				// clamp it and add it too the offset smooth ray
				vars.cameraCollisionOffsetSmooth.addValue (new Vector3(0f, (worldHitPoint.y - nodes.cameraRoot.transform.position.y) + 1.0f, 0f));
			} 
			else 
			{
				// Clear, no hit
				vars.cameraCollisionOffsetSmooth.addValue(Vector3.zero);
			}
			
			Debug.DrawLine(nodes.cameraRoot.transform.position , vars.cameraRigPositionAtNearClipPlane, Color.green);
			Debug.DrawLine( vars.cameraCollisionCheckPositionHigh, nodes.cameraRoot.transform.position+vars.cameraCollisionOffsetSmooth.getValue(), Color.red);
						
			// Adds the smoothed lift in world space; a miss feeds zeros, so the lift eases back
			// down instead of dropping at once.
			nodes.cameraRoot.transform.position = nodes.cameraRoot.transform.position+vars.cameraCollisionOffsetSmooth.getValue();

		}
		
		public virtual void setRuntimeOffset (bool reset)
		{
			// Assume Forward line is parallel to movement velocity with velocity pushing/pulling camera closer/farther 
			if (reset)
			{
				vars.cameraOffsetRuntime = settings.cameraOffsetNear;
				nodes.cameraRoot.transform.localPosition = vars.cameraOffsetRuntime;
			}
			else
			{
				vars.refVelocity = Vector3.zero;
				// Eases cameraRoot's local position toward an offset between near and far chosen
				// by speed; a cameraVelocityNormalized of 0.5 aims at the midpoint.
				vars.cameraOffsetRuntime = Vector3.SmoothDamp(
					nodes.cameraRoot.transform.localPosition, Vector3.Lerp(settings.cameraOffsetNear, settings.cameraOffsetFar,shared.cameraVelocityNormalized),
					ref vars.refVelocity, (settings.positionDampening * Time.deltaTime));
				
				nodes.cameraRoot.transform.localPosition = vars.cameraOffsetRuntime;
			}
		}
		
		public virtual void snapToPath (bool reset)
		{
			nodes.pathCenter.transform.position    = shared.currentPathPosition;
			// Only the path's yaw is kept, so path slope and roll never tilt the rig.
			nodes.pathCenter.transform.rotation    = Quaternion.Euler(new Vector3(0, shared.currentPathQuaternion.eulerAngles.y, 0));
			// Setting forward to the current right vector turns the node a further 90 degrees
			// about its up axis.
			nodes.pathCenter.transform.forward = nodes.pathCenter.transform.right;
		}

		public virtual void setCameraLookAt (bool reset)
		{
			// Setup camera offset and smooths
			if (reset)
			{
				// Reset looks straight at the path point and empties both smoothers, so old speed
				// samples don't bend the first steps.
				vars.cameraLookAtResultPosition = shared.currentPathPosition;
				vars.positionDeltaSmooth.clear();
				vars.rotationYSmooth.clear();
				
			}
			/////////////////////////
			else
			{
				vars.positionDeltaSmooth.setCount((int)(1/Time.fixedDeltaTime));
				// Displacement over the step time gives a speed sample: 0.2 units in 0.02 s is 10
				// units/s.
				vars.positionDeltaSmooth.addValue(((shared.currentPathPosition - shared.positionPathPrevious) / Time.fixedDeltaTime));
				// Scaling by 0.4 and timeScale turns speed into a lead distance, 4 units at 10
				// units/s; y is zeroed so the lead stays horizontal.
				vars.positionDelta = vars.positionDeltaSmooth.getValue() * (Time.timeScale * 0.4f);
				vars.positionDelta.y = 0;
				// positionFuture is also the aim point that setCameraRootSmooth turns toward.
				vars.positionFuture = (shared.currentPathPosition + vars.positionDelta);
				
				// A Slerp fraction of rotationDampening * deltaTime moves the result from the lead
				// point toward path position plus the forward vector.
				vars.cameraLookAtResultPosition = Vector3.Slerp(vars.positionFuture, shared.currentPathPosition + shared.forwardVector.getValue(), settings.rotationDampening * Time.deltaTime);
			}
			
		}
		
		public virtual void setCameraRootSmooth (bool reset)
		{
			if (reset)
			{
				// cameraRoot already carries the smoothed ground lift, so a reset starts at the lifted spot.
				nodes.cameraRootSmooth.transform.position = nodes.cameraRoot.transform.position;
				vars.rotation = Quaternion.Euler(0f,0f,0f);
				
				// LookRotation needs a non-zero direction, so identity is kept when cameraRoot
				// sits on the path point.
				if (shared.currentPathPosition - nodes.cameraRoot.transform.position != Vector3.zero)
				{
					vars.rotation = Quaternion.LookRotation(shared.currentPathPosition - nodes.cameraRoot.transform.position);
				}
				nodes.cameraRootSmooth.transform.rotation = vars.rotation;

			}
			else
			{
				vars.refVelocity = Vector3.zero;
				// Follows cameraRoot with SmoothDamp, then turns toward positionFuture by a Slerp
				// step of rotationDampening * deltaTime.
				nodes.cameraRootSmooth.transform.position = Vector3.SmoothDamp( nodes.cameraRootSmooth.transform.position, 
					nodes.cameraRoot.transform.position, 
					ref vars.refVelocity, settings.positionDampening * Time.deltaTime );
				
				vars.rotation = Quaternion.Euler(0f,0f,0f);
				
				if (vars.positionFuture - nodes.cameraRootSmooth.transform.position != Vector3.zero)
				{
					vars.rotation = Quaternion.LookRotation(vars.positionFuture - nodes.cameraRootSmooth.transform.position);
				}
				
				nodes.cameraRootSmooth.transform.rotation = Quaternion.Slerp(nodes.cameraRootSmooth.transform.rotation, 
					vars.rotation, settings.rotationDampening * Time.deltaTime);
			}
		}
		
		public virtual void setSwingAngle (bool reset)
		{
			if (reset)
			{
				vars.centerGroupRotationOffsetY = 0f;
			}
			else
			{
					// Target swing grows with speed: swing 20 at speed 0.5 gives 10 degrees.
					vars.centerGroupRotationOffsetY = shared.cameraVelocityNormalized * settings.swing;
			}
			
			float flipFactor = 1;
			// A negative facingRatio mirrors the swing to the other side.
			if (shared.facingRatio < 0)
			{
				flipFactor = -1;
			}
			
			if (settings.flipPathOrientation)
			{
				// Blends from half the swing toward the speed-based offset by the same speed;
				// swing 20 at speed 0 gives 10 degrees, or -10 when mirrored.
				nodes.swingRoot.transform.localRotation    = Quaternion.Euler(
					new Vector3(0f, Mathf.Lerp(	(0 + (settings.swing * 0.5f)) * flipFactor, 
					            vars.centerGroupRotationOffsetY * flipFactor, shared.cameraVelocityNormalized), 0f));
			}
			else
			{
				// The same blend is taken around 180 degrees, so the rig sits on the opposite
				// side: swing 20, speed 0 and mirrored give 170.
				nodes.swingRoot.transform.localRotation    = Quaternion.Euler(
					new Vector3(0f, Mathf.Lerp(	180 + (settings.swing * 0.5f) * flipFactor, 
					            180 + vars.centerGroupRotationOffsetY * flipFactor, shared.cameraVelocityNormalized), 0f));
			}
		}
		
		public virtual void setBlendingLookAtTarget (bool reset)
		{
			// Update the blend stater target
			if (!shared.crashState)
			{
				nodes.blendLookAtTarget.transform.position = vars.cameraLookAtResultPosition;
			}
			else
			{
				// In a crash the target drifts each step by a fifth of one step's share of
				// deltaAtCrash, eased to zero over 0.5 s; at 0.25 s the ease is 0.5, so the drift
				// is halved.
				nodes.blendLookAtTarget.transform.position +=  
					Vector3.Lerp(shared.deltaAtCrash * (Time.fixedDeltaTime * 0.2f), Vector3.zero, 
					             QuadraticInOut (Mathf.Clamp01(shared.timeSinceCrash/0.5f)));
			}
			
		}
		
		////////////////////////
		////////// Tween Utils
		// Quad Inout
	    public static float QuadraticInOut(float k)
    	{
        	// Ease in-out for k from 0 to 1: 0.25 maps to 0.125, 0.5 to 0.5 and 0.75 to 0.875.
        	if((k *= 2f) < 1f) return 0.5f * k * k;
       		return -0.5f * ((--k) * (k - 2f) - 1f);
    	}
				
	}
}
