using UnityEngine;
using System.Collections.Generic;
using System.Linq;

// This saves record and playback for meta data (transforms etc)
// Putting this on the cycle as we'll need the script to be transferred
// to the clone to bipass the pooling system.

namespace MIVATOR {
/// <summary>
/// Records its rigidbodies' local transforms while the game runs, slowed or not, and replays them
/// as animation when paused (time scale 0).
/// </summary>
public class PauseReplayRigidBodyHandler : MonoBehaviour {
	#region storage for halting rigidbody
	// Add a bunch of rigid bodies, interpolation method on the rigid bodies, this should be tested in the future.
	public List<Rigidbody> rigidBodyList;
	Dictionary<int,bool> isKinematicStates;
	bool stateChange=false;
	#endregion 

	#region Storage for anim playback
	[System.Serializable]
	public class TransformData{
		public serializableVector3 position;
		public serializableQuaternion rotation;
		
		public TransformData(){
			position = new serializableVector3();
			rotation = new serializableQuaternion();
			}
		
		public void SetTransformData( GameObject o ){
			position.Set( o.transform.localPosition );
			rotation.Set( o.transform.localRotation );
			}
		}
	[System.Serializable]
	public class serializableVector3{
		public float x;
		public float y;
		public float z;
		
		public serializableVector3(){
			x=0;
			y=0;
			z=0;
			}
		public void Set(Vector3 var){
			x=var.x;
			y=var.y;
			z=var.z;
			}
		public Vector3 Get(){
			return new Vector3(x,y,z);
			}
		}
	[System.Serializable]
	public class serializableQuaternion{
		public float x;
		public float y;
		public float z;
		public float w;
		
		public serializableQuaternion(){
			x=0;
			y=0;
			z=0;
			w=0;
			}
		public void Set(Quaternion var){
			x=var.x;
			y=var.y;
			z=var.z;
			w=var.w;
			}
		public Quaternion Get(){
			return new Quaternion(x,y,z,w);
			}
		}
	
	[System.Serializable]
	public class TimeTransformDict:SerializableDictionary<float,TransformData>{}
	[System.Serializable]
	public class StringTimeTransformDict:SerializableDictionary<string,TimeTransformDict>{}

	// storage for the animationCurves
	[System.Serializable]
	public class AnimCurveSet{
		public AnimationCurve positionCurveX;
		public AnimationCurve positionCurveY;
		public AnimationCurve positionCurveZ;
		
		public AnimationCurve rotationCurveX;
		public AnimationCurve rotationCurveY;
		public AnimationCurve rotationCurveZ;
		public AnimationCurve rotationCurveW;
		
		public AnimCurveSet(){
			positionCurveX = new AnimationCurve();
			positionCurveY = new AnimationCurve();
			positionCurveZ = new AnimationCurve();
			
			rotationCurveX = new AnimationCurve();
			rotationCurveY = new AnimationCurve();
			rotationCurveZ = new AnimationCurve();
			rotationCurveW = new AnimationCurve();
			}
		}
	#endregion
	
	public enum HandlerStates
	{
		None,
		Recording,
		Playback
		}
	/// <summary>
	/// Both start as Recording, so the first frame goes to midRecord rather than preRecord.
	/// </summary>
	HandlerStates handlerState = HandlerStates.Recording;
	HandlerStates handlerStatePrev = HandlerStates.Recording;

	#region storing and playing data
	StringTimeTransformDict objectCurveData;
	
	// the root object. 
	GameObject animRoot;
	
	// animation controller
	Animation rootAnimation;
	
	// position anim clip
	AnimationClip rootAnimClip;
	
	// Dictionary storing name path transforms
	Dictionary<int,string> namePathLookup;
	
	Dictionary<int,AnimCurveSet> pathAnimCurveLookup;

	// store these but we don't want to create these mass variables on the fly. 
	Vector3 queryPosition;
	Quaternion queryRotation;
	string namePath;
	/// <summary>
	/// Twelve samples per second of real time.
	/// </summary>
	float recordingInterval=1/12f;
	float nextUpdateTime;

	PlayerObserver observer;

	#endregion
	// Variables for setting velocity and interpolation on pause
	// Dictionary caches.
	Dictionary<int,Vector3> cacheVelocity;
	Dictionary<int,Vector3> cacheAngularVelocity;
	
	Dictionary<int,Vector3> cachePosition;
	Dictionary<int,Quaternion> cacheRotation;

	// Use this for initialization
	public void Start () {
		observer = UnitySingleton<PlayerObserver>.Instance;
		objectCurveData = new StringTimeTransformDict();
		animRoot = base.gameObject;
		
		// store all offsets up front as these don't typically change during runtime 
		{	
			// get the animation object
			rootAnimation = animRoot.gameObject.AddComponent<Animation>();
			
			// don't play animation, we're going to handle that.
			rootAnimation.playAutomatically = false;
			
			// create the animation curves
			rootAnimClip = new AnimationClip();
			rootAnimClip.legacy = true;
			rootAnimation.clip = rootAnimClip;
			
			// store the namePath
			namePathLookup = new Dictionary<int,string>();
			// Paths and curve sets are keyed by list index, so the list must not change after
			// Start.
			for(int i =0;i<rigidBodyList.Count();i++){
				namePathLookup[i] = GetGameObjectPath(rigidBodyList[i].gameObject, animRoot);
				}
			
			// store all playback curves
			pathAnimCurveLookup = new Dictionary<int,AnimCurveSet>();
			isKinematicStates = new Dictionary<int,bool>();
			// Create a container for the curve if it hasn't been made yet
			for(int i=0;i<rigidBodyList.Count();i++){
				namePath = namePathLookup[i];
				pathAnimCurveLookup[i] = new AnimCurveSet();
				
				// add these to the animation clip during construction, i'll add keyframes as we
				// record.
				rootAnimClip.SetCurve(namePath, typeof(Transform), "localPosition.x", pathAnimCurveLookup[i].positionCurveX);
				rootAnimClip.SetCurve(namePath, typeof(Transform), "localPosition.y", pathAnimCurveLookup[i].positionCurveY);
				rootAnimClip.SetCurve(namePath, typeof(Transform), "localPosition.z", pathAnimCurveLookup[i].positionCurveZ);
				
				rootAnimClip.SetCurve(namePath, typeof(Transform), "localRotation.x", pathAnimCurveLookup[i].rotationCurveX);
				rootAnimClip.SetCurve(namePath, typeof(Transform), "localRotation.y", pathAnimCurveLookup[i].rotationCurveY);
				rootAnimClip.SetCurve(namePath, typeof(Transform), "localRotation.z", pathAnimCurveLookup[i].rotationCurveZ);
				rootAnimClip.SetCurve(namePath, typeof(Transform), "localRotation.w", pathAnimCurveLookup[i].rotationCurveW);
				
				// Prepare is kinematic/
				isKinematicStates[rigidBodyList[i].GetInstanceID()]=rigidBodyList[i].isKinematic;
				}
			
			rootAnimation.AddClip(rootAnimClip,"anim");
			
			// create data for velocity save and restore
			cacheVelocity = new Dictionary<int,Vector3>();
			cacheAngularVelocity= new Dictionary<int,Vector3>();
			
			cachePosition = new Dictionary<int,Vector3>();
			cacheRotation = new Dictionary<int,Quaternion>();
			
			}
		nextUpdateTime = Time.time+ recordingInterval;
		}
	
	public void Update () {

		// Set the playback and recording states: record while time runs, slowed or not; play back only while paused
		if( Time.timeScale != 0f ){
			handlerState = HandlerStates.Recording;
			}
		else{
			handlerState = HandlerStates.Playback;
			}

		// invoke state change only if change occured
		stateChange = false;
		if( handlerStatePrev != handlerState ){
			stateChange = true;
			}
		
		// enable / diable animtor if state change
		if( stateChange ) {
			if(handlerState == HandlerStates.Recording ) {
				// disable animator without interpolation
				rootAnimation.enabled=false;
				}else{
				// enable animator for playback
				rootAnimation.enabled = true;
				}
			}
		
		
		// set the rigidbody physics
		if( stateChange ){
			if(handlerState == HandlerStates.Playback){
				// Velocities are cached before the bodies are made kinematic. They are restored
				// only after the original flags are back.
				storeCacheRigidBodyVelocities();
				}
			for(int i=0;i<rigidBodyList.Count();i++){
				if(handlerState == HandlerStates.Recording){
					rigidBodyList[i].isKinematic=isKinematicStates[rigidBodyList[i].GetInstanceID()];
					}else{
					// Capture the current flag before forcing kinematic, so recording can restore
					// it.
					isKinematicStates[rigidBodyList[i].GetInstanceID()]=rigidBodyList[i].isKinematic;
					rigidBodyList[i].isKinematic=true;
					}
				}
			if( handlerState == HandlerStates.Recording ){
				restoreCacheRigidBodyVelocities();
				}
			}
		
		// states
		// record state change (pre record)
		if( handlerState == HandlerStates.Recording && handlerStatePrev != HandlerStates.Recording ) {
			preRecord();
			}
		// recording is occuring
		else if( handlerState == HandlerStates.Recording && handlerStatePrev == HandlerStates.Recording ) {
			midRecord();
			}
		// playback state change (post record) 	
		else if( handlerState != HandlerStates.Recording && handlerStatePrev == HandlerStates.Recording ) {
			postRecord();
			
			}
		
		// apply the playback
		if( handlerState == HandlerStates.Playback ){
			rootAnimation["anim"].enabled = true;
			rootAnimation["anim"].weight = 1;
			rootAnimation["anim"].time = observer.getAltTime();
			rootAnimation.Sample();
			rootAnimation["anim"].enabled  = false;
			}
		
		// Decouple from cycle after update, this allows for pausing to occur.
		handlerStatePrev = handlerState;
		}

	#region Velocity Storage and Restore
	void storeCacheRigidBodyVelocities(){
		for(int i=0;i<rigidBodyList.Count();i++){
			cacheVelocity[i] = rigidBodyList[i].velocity;
			cacheAngularVelocity[i] = rigidBodyList[i].angularVelocity;
			
			cachePosition[i] = rigidBodyList[i].transform.position;
			cacheRotation[i] = rigidBodyList[i].transform.rotation;
			}
		}
	
	void restoreCacheRigidBodyVelocities(){
		for(int i=0;i<rigidBodyList.Count();i++){
			// Skipped for bodies never cached, as before the first pause.
			if(cacheVelocity.ContainsKey(i)){
				rigidBodyList[i].velocity=cacheVelocity[i];
				rigidBodyList[i].angularVelocity=cacheAngularVelocity[i];
				
				rigidBodyList[i].transform.position = cachePosition[i];
				rigidBodyList[i].transform.rotation = cacheRotation[i];
				}
			}
		}
	#endregion
	#region Recording
	// reset buffer
	void preRecord(){
		// Each recording period starts a fresh sample buffer.
		objectCurveData = new StringTimeTransformDict();
		}

	// record the values at intervals. 
	void midRecord(){
		// Samples only once race time is positive, and at most once per interval.
		if(Time.time>nextUpdateTime && observer.currentRaceTime > 0 ){
			float refTime;
			for(int i=0;i<rigidBodyList.Count();i++){
				namePath = namePathLookup[i];
				// Keyed by race time so keys line up with the observer's time used in playback.
				refTime = observer.currentRaceTime;

				// generate dictionaries as needed when we hit new time index.
				if(!objectCurveData.ContainsKey(namePath)){
					objectCurveData[namePath] = new TimeTransformDict();
					}
				// A repeated race time overwrites the same entry.
				if(!objectCurveData[namePath].ContainsKey(refTime)){
					objectCurveData[namePath][refTime] = new TransformData();
					}

				// set the data
				objectCurveData[namePath][refTime].SetTransformData(rigidBodyList[i].gameObject);
				}
			nextUpdateTime = Time.time + recordingInterval;
			}
		}
	
	void postRecord(){
		// Loop through the values and add them to the animationCurve
		for(int i=0;i<rigidBodyList.Count();i++){
			namePath = namePathLookup[i];
			if(!objectCurveData.ContainsKey(namePath)){
				continue;
				}
			
			// loop through the time set
			// generate key frame value here 
			// analysis is that this lookup is messing us up a bit, but channing a lot of
			// calculation in the update loop.
			foreach( KeyValuePair<float,TransformData> k in objectCurveData[namePath]){
				queryPosition = objectCurveData[namePath][k.Key].position.Get();
				queryRotation = objectCurveData[namePath][k.Key].rotation.Get();
				
				pathAnimCurveLookup[i].positionCurveX.AddKey(k.Key, queryPosition.x );
				pathAnimCurveLookup[i].positionCurveY.AddKey(k.Key, queryPosition.y );
				pathAnimCurveLookup[i].positionCurveZ.AddKey(k.Key, queryPosition.z );
				pathAnimCurveLookup[i].rotationCurveX.AddKey(k.Key, queryRotation.x );
				pathAnimCurveLookup[i].rotationCurveY.AddKey(k.Key, queryRotation.y );
				pathAnimCurveLookup[i].rotationCurveZ.AddKey(k.Key, queryRotation.z );
				pathAnimCurveLookup[i].rotationCurveW.AddKey(k.Key, queryRotation.w );
				}
			}
		
		// update the curves
		for(int i=0;i<rigidBodyList.Count();i++){
			namePath = namePathLookup[i];
			// add these to the animation clip during construction, i'll add keyframes as we
			// record.
			rootAnimClip.SetCurve(namePath, typeof(Transform), "localPosition.x", pathAnimCurveLookup[i].positionCurveX);
			rootAnimClip.SetCurve(namePath, typeof(Transform), "localPosition.y", pathAnimCurveLookup[i].positionCurveY);
			rootAnimClip.SetCurve(namePath, typeof(Transform), "localPosition.z", pathAnimCurveLookup[i].positionCurveZ);
			
			rootAnimClip.SetCurve(namePath, typeof(Transform), "localRotation.x", pathAnimCurveLookup[i].rotationCurveX);
			rootAnimClip.SetCurve(namePath, typeof(Transform), "localRotation.y", pathAnimCurveLookup[i].rotationCurveY);
			rootAnimClip.SetCurve(namePath, typeof(Transform), "localRotation.z", pathAnimCurveLookup[i].rotationCurveZ);
			rootAnimClip.SetCurve(namePath, typeof(Transform), "localRotation.w", pathAnimCurveLookup[i].rotationCurveW);
			}
		
		// The clip is registered as "anim" again so playback samples the updated curves.
		rootAnimation.AddClip(rootAnimClip,"anim");
		}
	
	#endregion
	
	#region utility methods
	/// <summary>
	/// Parse the subfolders to derive the full path for the specified object.
	/// </summary>
	/// <param name='obj'>Object node to retrieve the path</param>
	/// <param name='parentObj'>
	/// The top node for the parsing.
	/// </param>
	private string GetGameObjectPath(GameObject obj, GameObject parentObj)
	{
		if ( obj == parentObj ) {
			return string.Empty;
			}
		
		string path = obj.transform.name;
		while ( obj.transform.parent != null && obj.transform.parent.gameObject != parentObj ) // Error case
			{
			obj = obj.transform.parent.gameObject;
			
			path = obj.name + "/" + path;
			}
		
		return path;
		}
    #endregion
    }
}
