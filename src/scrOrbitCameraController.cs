using UnityEngine;

/// <summary>
/// The game camera. It takes the level's views, moves to the current one, and hands the match start and
/// the return to the intro over to the scene's intro cameras.
/// </summary>
public class scrOrbitCameraController : MonoBehaviour {
	public Camera gameCamera;
	
	protected Camera[] views = new Camera[0];
	protected int currView;
	protected scrCameraIntro cameraIntro;
	
	public void SetGameCameras(Camera[] cameras, Transform[] pauseTargets) {
		views = cameras;
		currView = 0;
	}
	
	/// <summary>
	/// Goes to the view of the given player's team.
	/// </summary>
	public void ChangeGameCamera(int index) {
		if (index >= 0 && index < views.Length) {
			currView = index;
			MoveToStartPosition();
		}
	}
	
	public void PreGameStart() {
		currView = 0;
		MoveToStartPosition();
	}
	
	public void MoveToStartPosition() {
		if (currView < views.Length) {
			gameCamera.transform.position = views[currView].transform.position;
			gameCamera.transform.forward = views[currView].transform.forward;
		}
	}
	
	public void RevertFocus() {
		MoveToStartPosition();
	}
	
	public void GameStart(bool versus) {
		Intro().GameStart(versus);
	}
	
	public void GoToIntroCameras() {
		Intro().GoToIntroCameras();
	}
	
	protected scrCameraIntro Intro() {
		if (cameraIntro == null) {
			cameraIntro = FindObjectOfType(typeof(scrCameraIntro)) as scrCameraIntro;
		}
		return cameraIntro;
	}
}
