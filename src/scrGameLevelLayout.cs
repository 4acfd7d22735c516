using UnityEngine;
using System.Collections.Generic;

/**
 * Class for showing a level layout.  Each level layout is defined as a
 * set of teams (towers).
 *
 * It allows for:
 * - common: parts that are common across all levels
 * - modules: parts that are cloned into this level when it is activated
 *
 * This class also sets the game cameras, initializes the level,
 * detects the end of the level and collects the final scores.
 **/

public class scrGameLevelLayout : MonoBehaviour
{
    /*
     * The tower definition for this level
     */
    public scrTowerBehaviour[] teams;
    /*
     * Common props for all towers
     */
    public GameObject[] common;
    /*
     * Modules to clone into the level
     */
    public GameObject[] modules;
    public Camera[] cameras;
    public Transform[] pauseTargets;
    /*
     * Set the sky for this level
     */
    public Material skyBoxMaterial;

    protected scrGameSetup sGS;
    protected scrTimeKeeper sTK;

    protected bool isAlive = false;

    protected Interaction_Patrol[] units;
    protected List<GameObject> moduleClones = new List<GameObject>();

    // Use this for initialization
    void Start()
    {
        sTK = FindObjectOfType(typeof(scrTimeKeeper)) as scrTimeKeeper;
        if (skyBoxMaterial != null)
        {
            RenderSettings.skybox = skyBoxMaterial;
        }
    }

    // Update is called once per frame
    void Update()
    {
        /*
         * Once a team has finished, all units dance, all the camera
         * controllers are ended and the time keeper ends the game.
         */
        if (isAlive && sTK.GetGameTime() > 0 && !scrGameLevelAsyncManager.IsAsyncActive())
        {
            foreach (scrTowerBehaviour tower in teams)
            {
                if (tower.CheckForFinish())
                {
                    units = gameObject.GetComponentsInChildren<Interaction_Patrol>();
                    foreach (Interaction_Patrol mech in units)
                    {
                        mech.Dance(-1f);
                    }

                    foreach (scrTowerBehaviour team in teams)
                    {
                        if (team.control != null)
                        {
                            team.control.EndControl();
                        }
                    }
                    isAlive = false;
                    sTK.EndGame();
                    break;
                }
            }
        }
    }

    public void CalcFinalScore(GameLevelData gameData)
    {
        string[] name = new string[teams.Length];
        int[] score = new int[teams.Length];
        float[] acc = new float[teams.Length];
        int[] accbonus = new int[teams.Length];
        int[] timebonus = new int[teams.Length];
        int[] starcount = new int[teams.Length];
        int count = 0;
        // Teams marked cannotWin are skipped, so only the first count entries of each array are
        // filled and the rest stay at defaults.
        foreach (scrTowerBehaviour team in teams)
        {
            if (!team.cannotWin)
            {
                name[count] = team.playerNameString;
                score[count] = team.GetScore();
                acc[count] = team.GetAccuracy();
                accbonus[count] = team.GetAccBonus();
                timebonus[count] = team.GetTimeBonus();
                starcount[count] = team.GetStarCount();
                count++;
            }
        }
        // sGS is assigned in Activate, so this must only run after the layout has been activated.
        sGS.DoScores(count, name, score, acc, accbonus, timebonus, starcount, gameData);
    }

    public void DoEndGame()
    {
    }

    public void Activate(GameLevelData gld)
    {
        foreach(GameObject go in common)
        {
            go.SetActiveRecursively(true);
        }
        /* for each module, instantiate a clone, set it to be a child
         * of this level definition object and activate it */
        foreach (GameObject clone in moduleClones)
        {
            // Reactivating an existing layout replaces the clones of the last Activate.
            Destroy(clone);
        }
        moduleClones.Clear();
        foreach (GameObject module in modules)
        {
            GameObject newModuleInstance = Instantiate(module) as GameObject;
            newModuleInstance.transform.parent = gameObject.transform;
            newModuleInstance.SetActiveRecursively(true);
            moduleClones.Add(newModuleInstance);
        }

        scrOrbitCameraController orbitcam = (FindObjectOfType(typeof(scrOrbitCameraController)) as scrOrbitCameraController);
        orbitcam.SetGameCameras(cameras, pauseTargets);
        
        /* turn off all the previously enabled teams */
        foreach (scrTowerBehaviour team in teams)
        {
            // All teams are turned off before re-initializing so that a reset starts from a clean
            // state.
            team.gameObject.SetActiveRecursively(false);
        }
        
        // -1 marks a team whose layout is picked at random; the array is filled only when no
        // earlier choice was stored, so a replay keeps its layouts.
        if (gld.chosenRandomLayouts == null || gld.chosenRandomLayouts.Length == 0)
        {
            // create a new random array is there was no previous match
            gld.chosenRandomLayouts = new int[teams.Length];
            for (int i=0;i<teams.Length;i++) gld.chosenRandomLayouts[i]=-1;
        }
        
        // initialize the game by iterating through each of the teams
        int count = 0;
        bool hasPlayers = false;
        foreach (scrTowerBehaviour team in teams)
        {
            team.gameObject.active = true;
            // count is the team's index, which matches its slot in chosenRandomLayouts.
            team.Init(gld, count);
            if (team.control != null)
            {
                hasPlayers = true;
            }
            if (scrGameLevelAsyncManager.IsAsyncActive())
            {
                team.asyncManager = sTK.gameObject.GetComponent<scrGameLevelAsyncManager>();
            }
            count++;
        }
        isAlive = true;
        
        // check the goldweapons toggle for the gold versions of the weapons
        sGS = FindObjectOfType(typeof(scrGameSetup)) as scrGameSetup;
        if (PlayerPrefs.GetInt(sGS.GetCurrentCampaignID()+".goldweapons", 0) == 1)
        {
            scrGoldWeaponMaterialSwapper[] wswaps = gameObject.GetComponentsInChildren<scrGoldWeaponMaterialSwapper>(true);
            foreach(scrGoldWeaponMaterialSwapper swap in wswaps)
            {
                swap.Swap();
            }
        }
        if (!hasPlayers)
        {
            // no team has a controller, so remove the loading screen here
            sGS.RemoveLoadingScreen();
        }
    }

    public void Deactivate()
    {
        isAlive = false;
        foreach (scrTowerBehaviour team in teams)
        {
            team.gameObject.SetActiveRecursively(false);
        }
    }
}
