using UnityEngine;

/**
 * A level selection button: holds the level definition, shows whether
 * the level is locked and shows the highscore and stars of the level
 **/

public class scrGameLevelData : MonoBehaviour
{
    public GameLevelData gameData;

    public SpriteText sptLevelName;
    
    // getting the game manager to load the level
    protected scrGameManager gameManager;

    // lock indicator
    public PackedSprite lockSprite;

    // the button to select this level
    public UIButton imageSprite;

    // the next level after this one
    public scrGameLevelData nextLevel;

    // showing the highscore of the level (see: GetHighscore() below)
    private SpriteText lblHighscore;
    private int hscore;
    private int stars;
    private PackedSprite[] sptStars = new PackedSprite[3];
    private PackedSprite[] sptStarsEmpty = new PackedSprite[3];

    // Use this for initialization
    void Start()
    {
        if (!gameData.versus)
        {
            lblHighscore = transform.Find("description/highscore").gameObject.GetComponent<SpriteText>();
            sptStars[0] = transform.Find("description/starSprite1").gameObject.GetComponent<PackedSprite>();
            sptStars[1] = transform.Find("description/starSprite2").gameObject.GetComponent<PackedSprite>();
            sptStars[2] = transform.Find("description/starSprite3").gameObject.GetComponent<PackedSprite>();
            sptStarsEmpty[0] = transform.Find("description/starSprite1Empty").gameObject.GetComponent<PackedSprite>();
            sptStarsEmpty[1] = transform.Find("description/starSprite2Empty").gameObject.GetComponent<PackedSprite>();
            sptStarsEmpty[2] = transform.Find("description/starSprite3empty").gameObject.GetComponent<PackedSprite>();
        }
    }

    void Update()
    {
    }

    public int GetHighscore()
    {
        return hscore;
    }
    public int GetStarCount()
    {
        return stars;
    }

    public void RetrieveScores()
    {
        // get the highscore for this level
        string highscorePrefix = gameData.sceneToLoad.GetHashCode() + "." + gameData.levelToEnable.GetHashCode();
        hscore = PlayerPrefs.GetInt(highscorePrefix + ".highscore0", 0);
        stars = PlayerPrefs.GetInt(highscorePrefix + ".stars0", 0);
    }

    private void UpdateScores()
    {
        RetrieveScores();
        // OnEnable can run before Start, so the labels may not have been looked up yet when scores
        // are first shown.
        if (lblHighscore == null)
        {
            lblHighscore = transform.Find("description/highscore").gameObject.GetComponent<SpriteText>();
            sptStars[0] = transform.Find("description/starSprite1").gameObject.GetComponent<PackedSprite>();
            sptStars[1] = transform.Find("description/starSprite2").gameObject.GetComponent<PackedSprite>();
            sptStars[2] = transform.Find("description/starSprite3").gameObject.GetComponent<PackedSprite>();
            sptStarsEmpty[0] = transform.Find("description/starSprite1Empty").gameObject.GetComponent<PackedSprite>();
            sptStarsEmpty[1] = transform.Find("description/starSprite2Empty").gameObject.GetComponent<PackedSprite>();
            sptStarsEmpty[2] = transform.Find("description/starSprite3empty").gameObject.GetComponent<PackedSprite>();
        }
        lblHighscore.Text = "Highscore: "+FormatScore(hscore);
        // Each star shows either filled or empty by scaling the other one to zero; a star count
        // above 3 shows all three filled.
        sptStars[0].transform.localScale = (stars >= 1) ? Vector3.one : Vector3.zero;
        sptStars[1].transform.localScale = (stars >= 2) ? Vector3.one : Vector3.zero;
        sptStars[2].transform.localScale = (stars >= 3) ? Vector3.one : Vector3.zero;
        sptStarsEmpty[0].transform.localScale = (stars < 1) ? Vector3.one : Vector3.zero;
        sptStarsEmpty[1].transform.localScale = (stars < 2) ? Vector3.one : Vector3.zero;
        sptStarsEmpty[2].transform.localScale = (stars < 3) ? Vector3.one : Vector3.zero;
    }

    // when this button is enabled, show whether the level is locked
    // and refresh the highscore
    void OnEnable()
    {
        // A null gameData takes the locked branch, yet the versus check below still dereferences
        // it.
        if (gameData != null && !gameData.locked)
        {
            lockSprite.transform.localScale = Vector3.zero;
            imageSprite.Color = new Color(1.0f,1.0f,1.0f);
        }
        else
        {
            // show locked image since this level is locked
            imageSprite.Color = new Color(0.5f,0.5f,0.5f);
        }
        // Versus levels have no highscore or star display, so it is neither looked up nor updated.
        if (!gameData.versus)
        {
            UpdateScores();
        }
    }

    // function to call when the button is clicked
    public void StartThisGame()
    {
        // The manager is looked up on every click rather than cached.
        gameManager = FindObjectOfType(typeof(scrGameManager)) as scrGameManager;	
        gameManager.gameLevelToLoad = gameData;		
        // gameLevelToLoad must be set before this call, because PlayAndLoadLevel loads and
        // serializes it.
        gameManager.PlayAndLoadLevel();		
    }
    // Converts "183456" to "183,456"
    private string FormatScore(int score)
    {
        // Zero is handled separately because the loop below would otherwise produce an empty
        // string.
        if (score == 0) return ("0");
        
        string outstr = string.Empty;
        // Negative scores skip the loop and come out as an empty string.
        while (score > 0)
        {
            // Groups below the top one are zero padded to three digits; for example 1005 gives "1"
            // and ",005", making "1,005".
            int group = score % 1000;
            if (score < 1000) {
                outstr = group + outstr;
            }
            else if (group < 10) {
                outstr = ",00" + group + outstr;
            }
            else if (group < 100) {
                outstr = ",0" + group + outstr;
            }
            else {
                outstr = "," + group + outstr;
            }
            score = score / 1000;
        }
        return(outstr);
    }
}
