using System;
using UnityEngine;

/**
 * Container class for storing a Level Definition
 *
 * Serialize and Deserialize must stay in step with each other, if
 * variables are added to this class be sure to update the code for that
 **/

[System.Serializable]
public class GameLevelData
{
    // scene to load for this level
    public string sceneToLoad;
    // the name of the level layout object to enable in the scene
    public string levelToEnable;

    // name of the level to show to user when selecting level
    public string levelName;
    // the description of the objective of the game
    public string objectiveString;

    // how much ammo each team is given
    public int startAmmo;
    // does the level have anything that needs to be destroyed
    public bool destroyTower;

    // does the level have anything that needs to be captured
    public bool destroyFlags;
    // does the level have units that need to be eliminated
    public bool destroyUnits;

    // the number of points given for each successful confrontation
    public int scorePoints;

    // the maximum time allotted to complete the level
    public float timeLimit;

    public string destroyPrefix;

    // for levels where misc. objects need to be blown up
    public string destroyMiscName;
    public int destroyMiscCount;

    // the values selected for each team in the race selection screen
    public string[] raceSelections;

    // the chosen layout for each team, -1 means pick one at random
    public int[] chosenRandomLayouts;

    // is the level locked?
    public bool locked;
    // is this a versus game?
    public bool versus;

    // level goals and descriptions
    public string[] descriptionStrings;
    public float timeGoal;
    public float accuracyGoal;
    public int scoreGoal;
    public bool timeGoalLessThan = true;
    public string levelGcId;

    /// <summary>
    /// The arrays start out null, so Serialize cannot be called until they have been assigned.
    /// </summary>
    private GameLevelData()
    {
        raceSelections = null;
        chosenRandomLayouts = null;
    }

    // serialization helper functions
    private string b2s(bool v) { return (v ? "1" : "0"); }
    /// <summary>
    /// Any text other than "1" reads as false.
    /// </summary>
    private bool s2b(string v) { return (v == "1"); }

    /// <summary>
    /// Floats are stored as whole thousandths, so 12.3456 becomes "12346" and reads back as 12.346;
    /// precision beyond three decimals is lost.
    /// </summary>
    private string f2s(float v) { return ""+Mathf.RoundToInt(1000f * v); }
    private float s2f(string v) { return float.Parse(v) * 0.001f; }

    private string i2s(int v) { return ""+v; }
    private int s2i(string v) { return int.Parse(v); }

    public string Serialize()
    {
        string s = string.Empty;
        string comma = ",";
        s += sceneToLoad+comma+levelToEnable+comma+levelName+comma+objectiveString+comma;
        s += i2s(startAmmo)+comma+b2s(destroyTower)+comma+b2s(destroyFlags)+comma+b2s(destroyUnits)+comma;
        // destroyPrefix, the goal fields, locked, versus and levelGcId are not written, so after a
        // round trip they keep whatever the object held before.
        s += i2s(scorePoints)+comma+f2s(timeLimit)+comma+destroyMiscName+comma+i2s(destroyMiscCount);
        // The counts are written ahead of the arrays so Deserialize knows how many fields to read;
        // this assumes neither array is null, and no value may contain a comma.
        s += comma+raceSelections.Length;
        foreach(string r in raceSelections)
        {
            s += comma+r;
        }
        s += comma+chosenRandomLayouts.Length;
        foreach(int r in chosenRandomLayouts)
        {
            s += comma+r;
        }
	    return s;
    }

    /// <summary>
    /// Fields are read in exactly the order Serialize writes them; a short or malformed string
    /// throws on indexing or parsing.
    /// </summary>
    public void Deserialize(string s)
    {
        int idx = 0;
        // Split keeps empty fields, so an empty name still takes up its own slot and the indices
        // stay aligned with Serialize.
        string[] data = s.Split(',');

        sceneToLoad         = data[idx++];
        levelToEnable       = data[idx++];
        levelName           = data[idx++];
        objectiveString     = data[idx++];
        startAmmo           = s2i(data[idx++]);
        destroyTower        = s2b(data[idx++]);
        destroyFlags        = s2b(data[idx++]);
        destroyUnits        = s2b(data[idx++]);
        scorePoints         = s2i(data[idx++]);
        timeLimit           = s2f(data[idx++]);
        destroyMiscName     = data[idx++];
        destroyMiscCount    = s2i(data[idx++]);
        raceSelections      = new string[s2i(data[idx++])];
        for(int ri=0;ri<raceSelections.Length;ri++)
        {
            raceSelections[ri] = data[idx+ri];
        }
        // The race entries were read relative to idx, so idx is advanced past them here before the
        // layout count is read.
        idx += raceSelections.Length;
        chosenRandomLayouts = new int[s2i(data[idx++])];
        for(int cl=0;cl<chosenRandomLayouts.Length;cl++)
        {
            chosenRandomLayouts[cl] = s2i(data[idx+cl]);
        }
    }
}
