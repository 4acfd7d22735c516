using UnityEngine;

public class ControllerStartup : MonoBehaviour
{
		public GKManager gkm;
	
		// Use this for initialization
		void Start ()
		{					
				// Joins as a controller at start, with no user action.
				gkm.BeController ();
		}
	
		// Update is called once per frame
		void Update ()
		{
		
		}
}
