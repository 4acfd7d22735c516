/*
 * Cycles the intro cameras: each Animation in camClips plays for its clip length, then Update
 * switches from its camera to the next one, wrapping back to the first. GameStart stops the cycle
 * and hands over to the game camera and in-game UI. GoToIntroCameras restarts the cycle from the
 * first clip. DoFade does the switch: called with false it turns camera1 off and camera2 on, while
 * called with true it changes no camera.
 */
using UnityEngine;

public class scrCameraIntro : MonoBehaviour
{
    public Animation[] camClips;
    public bool progressNext;
    public Camera gameCamera;
    public GameObject[] myGameObjects;
    protected int currClip;
    protected float currFadeStart;

    #region ui states
    public UIPanelManager pnlManager;
    public UIPanel pnlInGame;
    public UIPanel pnlEndGame;
    public GameObject goSingle, goVersus1, goVersus2;
    public scrOrbitCameraController gameCameraController;
    public scrStreamSelector stream;
    bool inProgress;
    Camera camera1;
    Camera camera2;
    #endregion

    void Start()
    {
        progressNext = false;
        currClip = 0;
        // With an empty camClips the cycle never starts, because progressNext stays false.
        if (currClip < camClips.Length)
        {
            progressNext = true;
            camClips[currClip].gameObject.active = true;
            camClips[currClip].Play();
            currFadeStart = Time.time + camClips[currClip].clip.length;
        }
    }

    public void GameStart(bool versus)
    {
        stream.ReduceReflections();
        progressNext = false;
        gameCamera.gameObject.SetActiveRecursively(true);

        camera1 = camClips[currClip].camera;
        camera2 = gameCamera;
        gameCameraController.MoveToStartPosition();

        currFadeStart = Time.time + camClips[currClip].clip.length;
        DoFade( true );

        // Toggles each listed object: active ones are turned off and inactive ones on.
        foreach (GameObject go in myGameObjects)
            go.SetActiveRecursively(!go.active);

        pnlManager.BringIn(pnlInGame);

        if(versus)
        {
            goSingle.SetActiveRecursively(false);
            goVersus1.SetActiveRecursively(true);
            goVersus2.SetActiveRecursively(true);
        }
        else
        {
            goSingle.SetActiveRecursively(true);
            goVersus1.SetActiveRecursively(false);
            goVersus2.SetActiveRecursively(false);
        }
    }

    public void GameEnd()
    {
        pnlManager.BringIn(pnlEndGame);
    }

    public void GoToIntroCameras()
    {
        stream.NormalReflections();
        currClip = 0;
        if (currClip < camClips.Length)
        {
            progressNext = true;
            camClips[currClip].gameObject.active = true;
            camClips[currClip].Play();
            currFadeStart = Time.time + camClips[currClip].clip.length;
        }
        camera1 = gameCamera;
        camera2 = camClips[currClip].camera;
        DoFade(true);
    }

	void Update()
	{
        if (progressNext && Time.time > currFadeStart)
        {
            // camera1 takes the outgoing clip's camera before the index advances, and camera2
            // takes the incoming one. Example with three clips: when clip 2 ends the index becomes
            // 3 and wraps to 0, so camera 2 is turned off and camera 0 on. With a single clip both
            // are the same camera, which is turned off and then on again.
            camera1 = camClips[currClip].camera;
            currClip++;
            if (currClip < camClips.Length)
            {
                camClips[currClip].gameObject.active = true;
                camClips[currClip].Play();
                currFadeStart = Time.time + camClips[currClip].clip.length;
                camera2 = camClips[currClip].camera;
            }
            else
            {
                currClip = 0;
                if (currClip < camClips.Length)
                {
                    camClips[currClip].gameObject.active = true;
                    camClips[currClip].Play();
                    currFadeStart = Time.time + camClips[currClip].clip.length;
                    camera2 = camClips[currClip].camera;
                }
            }
            DoFade(false);
        }
	}

    private void DoFade(bool fade)
    {
        // The guard is always cleared before DoFade returns, so it never blocks a later call.
        if (inProgress)
            return;
        inProgress = true;
        if (fade)
        {
            inProgress = false;
        }
        else
        {
            camera1.active = false;
            camera2.active = true;
            inProgress = false;
        }
    }
}
