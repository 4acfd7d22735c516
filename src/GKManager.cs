using UnityEngine;

/// <summary>
/// Opens and closes the device link's session: a controller joins the host's session, the host opens
/// it to new controllers.
/// </summary>
public class GKManager : MonoBehaviour {
	public string sessionId = "controllers";
	
	public void BeController() {
		GameKitBinding.startSession(sessionId, false);
	}
	
	public void GetNewControllers() {
		GameKitBinding.startSession(sessionId, true);
	}
	
	public void InvalidateSession() {
		GameKitBinding.invalidateSession();
	}
}
