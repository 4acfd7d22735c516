/*
 * Letterboxes every child camera, including inactive ones, while screen mirroring runs, and
 * restores full screen when it stops. The bands are thinner on the listed fourth-generation
 * devices.
 */
using UnityEngine;

public class scrTvOutListener : MonoBehaviour {

	protected float viewportY;
	protected float viewportHeight;
	
	public Camera[] cameras;
	
	// Use this for initialization
	void Start () {
		cameras = gameObject.GetComponentsInChildren<Camera>( true );
		
		if ( iPhoneSettings.generation == iPhoneGeneration.iPhone4 ||
		     iPhoneSettings.generation == iPhoneGeneration.iPodTouch4Gen )
		{
			viewportY = 0.075f;
			viewportHeight = 0.85f;
		} else {
			// Keeps the centred band: 0.125 at the bottom plus 0.75 in height leaves 0.125 at the
			// top.
			viewportY = 0.125f;
			viewportHeight = 0.75f;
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
			// The field of view shrinks by the same factor as the height (60 becomes 45 at 0.75),
			// and the stop handler divides it back.
			cam.fieldOfView *= viewportHeight;
			cam.rect = new Rect( 0.0f, viewportY, 1.0f, viewportHeight );
		}
	}
	
	void screenMirroringDidStopEvent() {
		foreach ( Camera cam in cameras )
		{
			cam.fieldOfView /= viewportHeight;
			cam.rect = new Rect( 0.0f, 0.0f, 1.0f, 1.0f );
		}
	}
}
