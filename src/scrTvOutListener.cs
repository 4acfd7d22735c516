using UnityEngine;

public class scrTvOutListener : MonoBehaviour {

	protected float cy;
	protected float ch;
	
	public Camera[] cameras;
	
	// Use this for initialization
	void Start () {
		cameras = base.gameObject.GetComponentsInChildren<Camera>( true );
		
		if ( iPhoneSettings.generation == iPhoneGeneration.iPhone4 ||
		     iPhoneSettings.generation == iPhoneGeneration.iPodTouch4Gen )
		{
			this.cy = 0.075f;
			this.ch = 0.85f;
		} else {
			this.cy = 0.125f;
			this.ch = 0.75f;
		}		
	}
	
	
	
	// Update is called once per frame
	void Update () {
		
	}
	
	void OnEnable() {
		// Listen to screen mirroring events
		EtceteraTwoManager.screenMirroringDidStartEvent += screenMirroringDidStartEvent;
		EtceteraTwoManager.screenMirroringDidStopEvent += screenMirroringDidStopEvent;
	}

	void OnDisable() {
		// Remove all event handlers
		EtceteraTwoManager.screenMirroringDidStartEvent -= screenMirroringDidStartEvent;
		EtceteraTwoManager.screenMirroringDidStopEvent -= screenMirroringDidStopEvent;
	}
	
	void screenMirroringDidStartEvent() {
		foreach ( Camera cam in cameras )
		{
			cam.fieldOfView *= this.ch;
			cam.rect = new Rect( 0.0f, cy, 1.0f, ch );
		}
	}
	
	void screenMirroringDidStopEvent() {
		foreach ( Camera cam in cameras )
		{
			cam.fieldOfView /= this.ch;
			cam.rect = new Rect( 0.0f, 0.0f, 1.0f, 1.0f );
		}
	}
}
