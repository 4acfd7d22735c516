/*
 * Drives one campaign entry in the menu and its score reporting. OnEnable works out whether the
 * campaign is unlocked, styles the lock sprite, button and buy text to match, and refreshes the
 * score labels. UpdateScores sums highscore and stars over all levels. It then either writes the
 * labels or, when asked, reports to Game Center and checks the gold weapon reward.
 */
using UnityEngine;

public class scrCampaignData : MonoBehaviour
{
	protected scrGameManager gameManager;
    public bool unlocked;
    public string iapPackName;
    public bool comingSoon;
    public string campaignGcID;
    public PackedSprite lockSprite;
    public UIButton button;
    public SpriteText buyText;
    public UIPanel pnlLevelSelect;
    public scrGameLevelData[] levels;

    private int hscore, stars;
    private SpriteText lblHighscore, lblStars;

	void Start()
	{
	}

	void Update()
	{
	}

    void OnEnable()
    {
        // A campaign with no pack name is unlocked; otherwise it is unlocked only when its
        // PlayerPrefs key holds 1.
        unlocked = (iapPackName == string.Empty || PlayerPrefs.GetInt(iapPackName, 0) == 1);
        if (unlocked)
        {
            lockSprite.transform.localScale = Vector3.zero;
            button.SetColor(Color.white);
            buyText.Text = string.Empty;
        }
        else
        {
            lockSprite.transform.localScale = Vector3.one;
            button.SetColor(Color.gray);
            if (comingSoon)
                buyText.Text = string.Empty;
            else
                buyText.Text = "Buy/n$0.99";
        }
        UpdateScores(false);
    }

    public void UpdateScores(bool gameCenterOnly)
    {
        hscore = 0;
        stars = 0;
        foreach (scrGameLevelData level in levels)
        {
            level.RetrieveScores();
            hscore += level.GetHighscore();
            stars += level.GetStarCount();
        }
        if (gameCenterOnly)
        {
            if (campaignGcID != string.Empty)
            {
                UpdateCampaignScore(hscore);

                // The division is done in floats, so 27 stars over 10 levels gives 100 × 27 / 30 =
                // 90 percent.
                UpdateStarAchievement(100f*(stars / (levels.Length * 3f)));
            }
        }
        else
        {
            if (lblHighscore == null)
            {
                // The labels are found by child path on the first label update and cached for
                // later calls.
                lblHighscore = transform.Find("description/highscore").gameObject.GetComponent<SpriteText>();
                lblStars = transform.Find("description/starCount").gameObject.GetComponent<SpriteText>();
            }
            lblHighscore.Text = "Highscore: " + FormatScore(hscore);
            lblStars.Text = stars + " of " + (levels.Length * 3);
        }
    }

    private void UpdateStarAchievement(float val)
    {
        // The PlayerPrefs flag makes the gold weapon celebration happen once per campaign id, at
        // 99 percent or more.
        if (val >= 99f && PlayerPrefs.GetInt(campaignGcID + ".goldweapons")==0)
        {
            PlayerPrefs.SetInt(campaignGcID + ".goldweapons", 1);
            //trigger the new weapon selection

            scrGameSetup setup = FindObjectOfType(typeof(scrGameSetup)) as scrGameSetup;
            setup.CelebrateGoldWeaponAchieved();
        }

        // Game Center reports are sent only on iPhone, with Game Center available and the player
        // signed in.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (GameCenterBinding.isGameCenterAvailable())
            {
                if (GameCenterBinding.isPlayerAuthenticated())
                {
                    GameCenterBinding.reportAchievement(campaignGcID + ".stars", val);
                }
            }
        }
    }

    private void UpdateCampaignScore(int score)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (GameCenterBinding.isGameCenterAvailable())
            {
                if (GameCenterBinding.isPlayerAuthenticated())
                {
                    GameCenterBinding.reportScore(score, campaignGcID);
                }
            }
        }
    }

    /// <summary>
    /// Builds the number in groups of three from the right, padding inner groups with zeros: 1005
    /// gives ",005" then "1", so "1,005", and 1234567 gives "1,234,567". A negative score skips the
    /// loop and yields an empty string.
    /// </summary>
    private string FormatScore(int score)
    {
        if (score == 0)
            return "0";

        string result = string.Empty;
        int split;
        while (score > 0)
        {
            split = score % 1000;
            if (score < 1000)
                result = split.ToString() + result;
            else if (split < 10)
                result = ",00" + split.ToString() + result;
            else if (split < 100)
                result = ",0" + split.ToString() + result;
            else
                result = "," + split.ToString() + result;


            score = score / 1000;
        }
        return result;
    }
}
