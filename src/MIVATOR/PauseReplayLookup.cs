using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

// This script records and plays back meta data from the original
//  race (good recordings) 

namespace MIVATOR {
/// <summary>
/// Builds a legacy animation clip from recorded race data and samples it at the observer's time
/// while paused.
/// </summary>
public class PauseReplayLookup : MonoBehaviour {

	
	[System.Serializable]
	public class ObjectInfo
	{
		public string Description;
		public Transform Node;
		public bool GlobalSpace;
		}


	public GameObject replayGroup;
	public List<ObjectInfo> objectInfo;

	// storing the state
	bool visibilityState =false;
	public float syncTime =0;

	#region replay playback variables
	public PauseReplayManager.PauseReplayData replayData;
	
	// time at which replay is paused
	float pauseTime;

	// root playback object - parent of all replay objects. 
	public GameObject AnimRoot;
	
	// animation controller
	Animation rootAnimation;
	
	// position anim clip
	AnimationClip rootAnimClip;

	// state of pause replay manager
	public enum PlaybackStates{
		None,
		Ready,
		Play,
		Pause,
		Stop
		}

	PlaybackStates playbackState=PlaybackStates.None;
    #endregion

	// add initialization to all the components
	// Use this for initialization
	public void Awake () {
		visibilityState=false;
		// visibilityState is already false here, so this call does nothing; the next line forces
		// the group off.
		sevisibility(visibilityState);
		replayGroup.SetActive(visibilityState);

		// Set playback to 0.
		syncTime=0;

		// default state to doing nothing.
		playbackState=PlaybackStates.None;

		// add the component that will flag the animation for playback
		// Set the rootAnimation
		rootAnimation = AnimRoot.gameObject.AddComponent<Animation>();
		// Don't play the animation automatically
		rootAnimation.playAutomatically=false;


		}
	
	// stores the visibility state, then updates that. it prevents
	// the visibility from toggling constantly because it's not needed.
	public void sevisibility(bool state){
		if(state!=visibilityState){
			visibilityState=state;
			replayGroup.SetActive(visibilityState);
			}
			

		}
	#region pasuse playback setters
	// only play if in ready state
	public void Play(){
		if( playbackState == PlaybackStates.Ready ){
			sevisibility(true);
			syncTime = Time.time;
			playbackState = PlaybackStates.Play;
			}
		}

	// only pause in playback state. 
	public void Pause () {
		if( playbackState == PlaybackStates.Play ){
			pauseTime = Time.time;
			playbackState = PlaybackStates.Pause;
			}
		}
	
	// only unpause in pause state. 
	public void UnPause(){
		if( playbackState == PlaybackStates.Pause ){
			// Moves sync time forward by the time spent paused, so play time leaves the pause out.
			syncTime += Time.time - pauseTime;
			playbackState = PlaybackStates.Play;
			}
		}

	// only stop if in a different state. 
	public void Stop(){
		if(playbackState!= PlaybackStates.Stop){
			sevisibility(false);
			playbackState=PlaybackStates.Stop;
			}
		}
    #endregion
    
	#region Setters to send data to pause replay
	// send data to pause replay
	public void setRecordingData( PauseReplayManager.PauseReplayData dataVar){
		// copy the value
		replayData = dataVar;
		buildAnimCurvesFromData();
		}
    #endregion

	/// <summary>
	/// Update is called once per frame
	/// </summary>
	public void Update () {
		// While fully paused, sample the clip at the observer's time each frame. Disabling the
		// state afterwards keeps it from advancing on its own.
		if(UnitySingleton<PlayerObserver>.Instance!=null  && Mathf.Approximately(Time.timeScale,0f) ){
			rootAnimation["anim"].enabled = true;
			rootAnimation["anim"].weight = 1;
			rootAnimation["anim"].time = UnitySingleton<PlayerObserver>.Instance.getAltTime();
			rootAnimation.Sample();
			rootAnimation["anim"].enabled = false;
			}
		}

	#region Callbacks
	// turn off ghost representation
	public void onUnPause(){
		sevisibility(false);
		}
	
	// turn on representation
	public void onPause(){
		// get the last key
		if( replayData.nodeTransformData.Count > 0 ){
			// Sync time becomes the latest recorded key. With no data the group stays hidden.
			syncTime = System.Linq.Enumerable.Max( System.Linq.Enumerable.ToList(replayData.nodeTransformData.Keys));
			sevisibility(true);
			UpdateAnimation();
			}
		}
	#endregion

	/// <summary>
	/// Create an animation clip for the recorded race with the object data
	/// on creation of the clip a series of animation curves is created.
	/// </summary>
	public void buildAnimCurvesFromData()
	{
		// create the animation curves
		rootAnimClip = new AnimationClip();
		// Runtime SetCurve and the Animation component need a legacy clip.
		rootAnimClip.legacy = true;
		rootAnimation.clip = rootAnimClip;
		
		// loop through objectInfo to retrieve all transform paths
		for( int index=0; index < objectInfo.Count(); index++)
		{
			ObjectInfo node = objectInfo[index];
			string name = node.Description;
			
			// only process objects with transform data
			if( replayData.transformData.ContainsKey(name) )
			{

				// retrieve the GameObject path relative to AnimationRoot
				string path = GetGameObjectPath(node.Node.gameObject, AnimRoot);
				
				// get the key frames data
				Dictionary<float,PauseReplayManager.TransformData> kftransform = replayData.transformData[name];

				// create the animation curves.
				var posX = new AnimationCurve();
				var posY = new AnimationCurve();
				var posZ = new AnimationCurve();

				// Quaternion components are keyed separately; EnsureQuaternionContinuity below
				// fixes the sign flips between keys.
				var rotW = new AnimationCurve();
				var rotX = new AnimationCurve();
				var rotY = new AnimationCurve();
				var rotZ = new AnimationCurve();

				int j=0;
				Vector3 position;
				Quaternion rotation;
				
				// iterate through all object keyframes
				foreach( KeyValuePair<float, PauseReplayManager.TransformData> keyFrame in kftransform )
				{
					// retrieve each transform keyframe
					position = kftransform[keyFrame.Key].position;
					rotation = kftransform[keyFrame.Key].rotation;
					
					// set an animation keyframe
					posX.AddKey(keyFrame.Key, position.x);
					posY.AddKey(keyFrame.Key, position.y);
					posZ.AddKey(keyFrame.Key, position.z);
					
					rotX.AddKey(keyFrame.Key, rotation.x);
					rotY.AddKey(keyFrame.Key, rotation.y);
					rotZ.AddKey(keyFrame.Key, rotation.z);
					rotW.AddKey(keyFrame.Key, rotation.w);
					j++;
				}

				// Add the GameObject transform animation curves to the AnimationClip
				rootAnimClip.SetCurve( path, typeof(Transform), "localPosition.x", posX);
				rootAnimClip.SetCurve( path, typeof(Transform), "localPosition.y", posY);
				rootAnimClip.SetCurve( path, typeof(Transform), "localPosition.z", posZ);
				
				rootAnimClip.SetCurve( path, typeof(Transform), "localRotation.x", rotX);
				rootAnimClip.SetCurve( path, typeof(Transform), "localRotation.y", rotY);
				rootAnimClip.SetCurve( path, typeof(Transform), "localRotation.z", rotZ);
				rootAnimClip.SetCurve( path, typeof(Transform), "localRotation.w", rotW);
			}
		}

		// loop through objectInfo to retrieve all animation meta data
		{
			GameObject visibilityGroup = null;
			
			// loop through objectInfo to find the visibility group
			for( int index = 0; index < objectInfo.Count(); index++ ){
				ObjectInfo node = objectInfo[index];
				// The first entry named VisibilityGroup wins.
				if( node.Description == "VisibilityGroup" ){
					visibilityGroup = node.Node.gameObject;
					break;
					}
				}


			// create the animation curves.
			var crashed = new AnimationCurve();

			#region crashAnimationState
			{
				string name = "crashReset";
				if( replayData.metaData.ContainsKey( name ) ) {
					
					// retrieve the data
					Dictionary<float, bool> kfcrash = replayData.metaData[name];
					
					if(kfcrash.Count() >= 1) {
						float gap=0.1f;
						// iterate through all object keyframes
						foreach( KeyValuePair<float, bool> keyFrame in kfcrash ) {

							// set an animation keyframe
							crashed.AddKey( new Keyframe(keyFrame.Key - gap * 2f, 1f,float.PositiveInfinity,float.PositiveInfinity));
							crashed.AddKey( new Keyframe(keyFrame.Key - gap * 1f, 0f,float.PositiveInfinity,float.PositiveInfinity));
							
							crashed.AddKey( new Keyframe(keyFrame.Key + gap * 1f, 0f,float.PositiveInfinity,float.PositiveInfinity));
							crashed.AddKey( new Keyframe(keyFrame.Key + gap * 2f, 1f,float.PositiveInfinity,float.PositiveInfinity));

							}
						
						// Add the GameObject visibility curve to the AnimationClip
						if(visibilityGroup!=null){
							string path = GetGameObjectPath(visibilityGroup, AnimRoot );
							// Only the key times are used; the bool values never reach the curve.
							rootAnimClip.SetCurve(path, typeof(GameObject), "m_IsActive", crashed );
							}
						}
					}
				}
            #endregion

			// ensure quaternion continuity throughout the AnimationClip
			rootAnimClip.EnsureQuaternionContinuity();
		
			// add the root animation clip
			rootAnimation.AddClip(rootAnimClip, "anim"); 
			}

		}

	// Set a more generous autoclamp on the curve keys
	public AnimationCurve AutoClampCurves(AnimationCurve curve){
		for( int i = 0; i < curve.keys.Length; i++ ){
			Keyframe key = curve.keys[i];
			// Keys returns a copy, so each edited key is written back with MoveKey.
			key.tangentMode = 4;
			curve.MoveKey(i,key);
			}
		return curve;
		}	
	
	// helper function to recursively get the full object path up to the 
	// parentObj, starting with the root node of the parentObj
	private string GetGameObjectPath(GameObject obj, GameObject parentObj)
	{
		// Returns an empty path for the root itself. The walk stops at parentObj or at the scene
		// root.
		if ( obj == parentObj )
			return string.Empty;
		
		string path = obj.transform.name;
		while ( obj.transform.parent != null && // Error case
		       obj.transform.parent.gameObject != parentObj )
		{
			obj = obj.transform.parent.gameObject;
			
			path = obj.name + "/" + path;
		}

		return path;
	}

    #region Update Replay state
    public void UpdateAnimation()
	{
		// replay mode
		// set the time
		rootAnimation["anim"].time = UnitySingleton<PlayerObserver>.Instance.getAltTime();
		}
    #endregion
	}
}
