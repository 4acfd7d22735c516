/*
 * Toggles a controller connection from a button press. A press either starts controller mode or
 * ends the session and flips the label, and further presses are ignored for the next 30 frames.
 */
using UnityEngine;

public class ControllerActivation : MonoBehaviour
{
		protected bool isConnected;
		protected int debounce;
	
		public GKManager gkm;
		public UIButton ezguiBtn;
	
		// Use this for initialization
		void Start ()
		{
				
		}
	
		// Update is called once per frame
		void Update ()
		{
				if (debounce > 0)
						debounce--;
		}
	
		//------------
		void DoBtnPress ()
		{
				if (debounce == 0) {
						debounce = 30;
						if (isConnected) {
								ezguiBtn.Text = "Connect";		
								gkm.InvalidateSession ();
						} else {
								ezguiBtn.Text = "Disconnect";			
								gkm.BeController ();
						}
		
						isConnected = !isConnected;
				}
		}
}
