/*
 * Holds end-of-game counters, mostly in four-slot arrays, and copies them into labels when
 * UpdateStatStrings is called. Nothing here refreshes the labels automatically. The int fields are
 * public and are only read here.
 */
using UnityEngine;

public class scrStatistics : MonoBehaviour {
    
    public SpriteText maxMultiplier;

    public SpriteText blown;
    public SpriteText squashed;
    public SpriteText scared;
    public SpriteText tranced;
    public SpriteText blueM;
    public SpriteText pinkM;
    public SpriteText purpleM;
    public SpriteText orangeM;
    public SpriteText totalM;
    public SpriteText singleR;
    public SpriteText doubleR;
    public SpriteText tripleR;
    public SpriteText quadR;
    public SpriteText flickHighscore;

    public int i_maxMultiplier;
    /// <summary>
    /// UpdateStatStrings reads indexes 0 to 3 of each array, so every array needs at least four
    /// entries.
    /// </summary>
    public int[] i_bonusCount = new int[4];
    public int[] i_bonusMax = new int[4];
    public int[] i_monsterCount = new int[4];
    public int[] i_rainbowCount = new int[4];
    public int i_flickHighscore;

	// Use this for initialization
	void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {
        
	}

    public void UpdateStatStrings() {
        // The multiplier gets a leading x, so 4 shows as "x4".
        maxMultiplier.Text = "x" + i_maxMultiplier;

        // Each bonus label shows the count over the maximum for the same slot, e.g. 3 and 5 give
        // "3/5".
        blown.Text = string.Empty + i_bonusCount[0] + "/" + i_bonusMax[0];
        squashed.Text = string.Empty + i_bonusCount[1] + "/" + i_bonusMax[1];
        scared.Text = string.Empty + i_bonusCount[2] + "/" + i_bonusMax[2];
        tranced.Text = string.Empty + i_bonusCount[3] + "/" + i_bonusMax[3];

        // Monster slots do not follow label order: slot 2 feeds blue, 0 pink, 1 purple and 3
        // orange. Keep this mapping if the labels are rearranged.
        blueM.Text = string.Empty + i_monsterCount[2];
        pinkM.Text = string.Empty + i_monsterCount[0];
        purpleM.Text = string.Empty + i_monsterCount[1];
        orangeM.Text = string.Empty + i_monsterCount[3];
        // The total is the sum of all four monster slots.
        totalM.Text = string.Empty + (i_monsterCount[0] + i_monsterCount[1] + i_monsterCount[2] + i_monsterCount[3]);

        // Rainbow slots 0 to 3 map in order to single, double, triple and quad.
        singleR.Text = string.Empty + i_rainbowCount[0];
        doubleR.Text = string.Empty + i_rainbowCount[1];
        tripleR.Text = string.Empty + i_rainbowCount[2];
        quadR.Text = string.Empty + i_rainbowCount[3];

        flickHighscore.Text = string.Empty + i_flickHighscore;
    }
}
