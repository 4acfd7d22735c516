/*
 * Waits begun seconds, then does its work once. On iPhone it optionally shows or hides the
 * activity spinner. It brings in each panel through its paired manager and runs every panel
 * control, then destroys its own GameObject so none of this repeats.
 */
using UnityEngine;

public class scrStartupAnimator : MonoBehaviour {

    public UIPanelManager[] bringin;
    public UIPanel[] panels;
    public scrPanelControl[] children;

    public bool showSpinner;
    public bool hideSpinner;

    public float begun = 3.0f;

	// Use this for initialization
	void Start () {
	        
	}
	
	// Update is called once per frame
	void Update () {
        if(begun <= 0) {
            if(Application.platform == RuntimePlatform.IPhonePlayer) {
                if(showSpinner) {
                    EtceteraBinding.showActivityView();
                }
                if(hideSpinner) {
                    EtceteraBinding.hideActivityView();
                }
            }

            // bringin[i] is paired with panels[i], so panels needs at least as many entries as
            // bringin.
            int i = 0;
            foreach(UIPanelManager manager in bringin) {
                manager.BringIn(panels[i]);
                i++;
            }

            foreach(scrPanelControl pc in children) {
                pc.DoPanelControl();
            }
            Destroy(gameObject);
        }
        else if(begun > 0) {
            begun -= Time.deltaTime;
        }
	}
}
