using UnityEngine;

/**
 * Class for managing the levels of the game
 *
 * This script allows the following functionality:
 * (1) Load a new level
 * (2) Reset an existing level
 * (3) Load the last played level
 *
 * It also checks for the end of a running game and
 * hands over the final scores.
 **/

public class scrGameManager : MonoBehaviour
{
    // the serialized class that tells where the level should be loaded from
    public GameLevelData gameLevelToLoad;
    // the default class if nothing is available from player prefs
    public GameLevelData defaultGameLevelToLoad;
    // the time keeper, that starts/stops Unity game-time
    protected scrTimeKeeper sTK;
    // the game setup, that records unlocks, scores...
    protected scrGameSetup sGS;
    // the async game level manager
    protected scrGameLevelAsyncManager sGLAM;
    // the current team layout that will be created
    protected scrGameLevelLayout currLevelLayout;
    // the current root of the team layout
    protected GameObject currLevelLayoutGo;
    // the flag that indicates that the game is configured
    protected bool initialized;
    // if in the title screen in replay mode
    protected bool inReplay;
    // if the game is playing, then check for a win/lose
    protected bool inGame;
    // wait until the level has successfully loaded
    protected bool waitForLevelLoad;
    // track particle effect managers so we can stop/restart them too
    protected scrParticleEffectManager[] peManagers;
    public string levelToLoad;
    // set in Start, Update does nothing without it
    protected bool started;
    // added to wait for cache asset managers to cache streaming assets
    protected float stime;

    // these are stored in PlayerPrefs on start to override the
    // device detection
    public bool overrideNonTegra;
    public bool overrideTegra2;
    public bool overrideTegra3;

    // added to block until caching of assets is competed
    public GameObject blockingScreen;

    // frames to wait after loading a level before continuing
    protected int waitTicks = 2;

    public GameObject GetCurrentLevelRoot()
    {
        return currLevelLayoutGo;
    }
    public scrGameLevelLayout GetCurrentLevelLayout()
    {
        return currLevelLayout;
    }
    public bool IsInReplay()
    {
        return inReplay;
    }

    // Use this for initialization
    void Start()
    {
        
        Debug.Log("GameManager Start 1");
        
        stime = Time.time;
        
        sTK = (FindObjectOfType(typeof(scrTimeKeeper)) as scrTimeKeeper);
        sGS = (FindObjectOfType(typeof(scrGameSetup)) as scrGameSetup);
        sGLAM = sTK.GetComponent<scrGameLevelAsyncManager>();
        
        currLevelLayout = null;
        currLevelLayoutGo = null;
        peManagers = FindObjectsOfType(typeof(scrParticleEffectManager)) as scrParticleEffectManager[];

        started = true;
        
        if (Application.platform == RuntimePlatform.IPhonePlayer &&
            iCloudBinding.isiCloudAvailable()) {
            // record the device name and synchronize the iCloud key store.
            iCloudBinding.setString(SystemInfo.deviceName, "lastPlayedDevice");
            Debug.Log("Unity: synchronizing iCloud");
            iCloudBinding.synchronize();     
        }
        	
        Debug.Log("GameManager Start 2");
		
		// nvidia splash screen
		string gpu = SystemInfo.graphicsDeviceName;
		bool isTegra = gpu.ToLower().Contains("tegra");
		if(RuntimePlatform.Android == Application.platform && isTegra)
		{
			EtceteraAndroid.playMovie("nvidia-splash.mp4", 0, false, EtceteraAndroid.ScalingMode.Fill, true);
		}
		
		Debug.Log("GameManager Start 3");
		
		// store the settings into Player prefs
		PlayerPrefs.SetInt("overrideNonTegra", (overrideNonTegra ? 1 : 0));
        PlayerPrefs.SetInt("overrideTegra2", (overrideTegra2 ? 1 : 0));
        PlayerPrefs.SetInt("overrideTegra3", (overrideTegra3 ? 1 : 0));
    }

    // Update is called once per frame
    void Update()
    {
        // This guard only stops Update until Start has run.
        if (!started)
        {
            return;
        }
        /* We must wait until the asset caching is complete, the value of
         * stime is set when the game starts, so we give it 0.15 seconds, but we
         * also check for the asset manager to say its done caching.
         */
        if (!initialized)
        {
            
            // Wait 0.15 seconds
            if (Time.time < (stime+0.15f))
            {
                return;
            }
            // Wait for asset manager to cache all assets
            if (!scrCacheStreamingSceneAssetBundle.areAssetsCached)
            {
                return;
            }
            
            Debug.Log("GameManager Init in Update");
            
            initialized = true;
            if (blockingScreen != null)
            {
                blockingScreen.SetActiveRecursively(true);
            }
            LoadLastLevel();
        }
        // Application.LoadLevel finishes on a later frame, so objects in the new scene are only
        // searched for after the countdown; with waitTicks at 2, activation follows three Update
        // calls later.
        if (waitForLevelLoad)
        {
            if (waitTicks <= 0)
            {
                waitForLevelLoad = false;
                ContinueLoadNewLevel();
            }
            waitTicks--;
        }
        else if (inGame && sTK.b_gameOver)
        {
            currLevelLayout.CalcFinalScore(gameLevelToLoad);
            sGS.EndLevel();
            inGame=false;
        }
    }

    /* To load a new level, we must deactivate the particle effect managers,
     * load the new level, then after a few frames activate the game level,
     * check to see if we need to load gore or not, then reset the timer
     * and start the game.
     */
    public void LoadNewLevel()
    {
        Debug.Log("Loading new level: "+gameLevelToLoad.sceneToLoad);
        
        if (sGS == null || sTK == null)
        {
            sGS = FindObjectOfType(typeof(scrGameSetup)) as scrGameSetup;
            sTK = FindObjectOfType(typeof(scrTimeKeeper)) as scrTimeKeeper;
        }

        // destroy particle effects associated with the game
        peManagers = FindObjectsOfType(typeof(scrParticleEffectManager)) as scrParticleEffectManager[];
        foreach(scrParticleEffectManager peManager in peManagers){
            peManager.DeactivateAll();
        }
        scrGroundSplatter[] groundsplatters = FindObjectsOfType(typeof(scrGroundSplatter)) as scrGroundSplatter[];
        foreach(scrGroundSplatter splatter in groundsplatters)
        {
            Destroy(splatter.gameObject);
        }
        
        currLevelLayoutGo = null;
        currLevelLayout = null;
        Application.LoadLevel(gameLevelToLoad.sceneToLoad);
        waitForLevelLoad=true;
        waitTicks=2;
    }

    private void ContinueLoadNewLevel()
    {
        sGS = FindObjectOfType(typeof(scrGameSetup)) as scrGameSetup;
        sTK = FindObjectOfType(typeof(scrTimeKeeper)) as scrTimeKeeper;

        currLevelLayoutGo = GameObject.Find(gameLevelToLoad.levelToEnable);
        // If no object with the layout name exists, currLevelLayout stays null and the later async
        // setup and score collection receive null.
        if (currLevelLayoutGo != null)
        {
            currLevelLayout = currLevelLayoutGo.GetComponent(typeof(scrGameLevelLayout)) as scrGameLevelLayout;
            currLevelLayout.Activate(gameLevelToLoad);
        }

        scrGoreSwapper[] swappers = FindObjectsOfType(typeof(scrGoreSwapper)) as scrGoreSwapper[];
        foreach (scrGoreSwapper swapper in swappers)
        {
            swapper.TestGore();
        }
        
        sTK.Restart();
        // Replays on the title screen load and restart the timer but never start a scored level.
        if (inGame && !inReplay)
        {
            // set up the async layout before PreStartGame
            if (scrGameLevelAsyncManager.IsAsyncActive())
            {
                sGLAM.SetupAsyncGameLayout(currLevelLayout);
            }
            sTK.PreStartGame();
            sGS.StartLevel();
        }
    }

    public void ResetCurrentLevel()
    {
        // destroy particle effects associated with the game
        peManagers = FindObjectsOfType(typeof(scrParticleEffectManager)) as scrParticleEffectManager[];
        foreach (scrParticleEffectManager peManager in peManagers)
        {
            peManager.DeactivateAll();
        }
        scrGroundSplatter[] groundsplatters = FindObjectsOfType(typeof(scrGroundSplatter)) as scrGroundSplatter[];
        foreach (scrGroundSplatter splatter in groundsplatters)
        {
            Destroy(splatter.gameObject);
        }
        
        // This reuses the layout that is already loaded and does not reload the scene, so the
        // layout must have been found during an earlier load.
        currLevelLayout.Activate(gameLevelToLoad);

        scrGoreSwapper[] swappers = FindObjectsOfType(typeof(scrGoreSwapper)) as scrGoreSwapper[];
        foreach (scrGoreSwapper swapper in swappers)
        {
            swapper.TestGore();
        }
        
        sTK.Restart();
        // set up the async layout before PreStartGame
        if (scrGameLevelAsyncManager.IsAsyncActive())
        {
            sGLAM.SetupAsyncGameLayout(currLevelLayout);
        }
        sTK.PreStartGame();
        sTK.StartGame();
    }

    public void LoadLastLevel()
    {
        Debug.Log("Load last level");
        string serLevel = PlayerPrefs.GetString("lastPlayedGameLevel", string.Empty);
        int gameVersion = PlayerPrefs.GetInt("gameVersion", 0);
        // A saved level is used only when the stored version number matches; anything else clears
        // it and falls back to the default level.
        if (serLevel != string.Empty && gameVersion == 170)
        {
            // The saved level is read into the current gameLevelToLoad object, so fields that are
            // not serialized keep their values from that object.
            gameLevelToLoad.Deserialize(serLevel);
            inReplay=true;
            inGame=false;
            LoadNewLevel();
        }
        else
        {
            PlayerPrefs.SetString("lastPlayedGameLevel", string.Empty);
            PlayerPrefs.SetInt("gameVersion", 170);
            // This shares the default object rather than copying it, so later changes to
            // gameLevelToLoad also change defaultGameLevelToLoad.
            gameLevelToLoad = defaultGameLevelToLoad;
            inReplay=true;
            inGame=false;
            LoadNewLevel();
        }
    }

    public void PlayAndLoadLevel()
    {
        inReplay=false;
        inGame=true;
        LoadNewLevel();
        
        // record this level in playerpref incase the user quits the game
        // before completion, so the game can be recovered later
        string serLevel = gameLevelToLoad.Serialize();
        PlayerPrefs.SetString("lastPlayedGameLevel",serLevel);
    }
}
