/*
 * Eases a label toward a target score each frame and writes it with prefix, suffix and thousands
 * separators. SetScore only moves the target; Update does all the animation.
 */
using UnityEngine;

public class scrScoreScroller : MonoBehaviour {

    public SpriteText lblScore;
    public float incrementSpeed = 5.0f;
    public string prefix;
    public string suffix;

    protected float scoreTarget;
    protected float scoreCurrent;

	// Use this for initialization
	void Start () {
        scoreTarget = 0.0f;
        scoreCurrent = 0.0f;
	}
	
	// Update is called once per frame
	void Update () {
        if(scoreTarget != 0) {
            // SmoothStep clamps t to 0..1 and curves it, so each frame closes a small share of the
            // gap. At 60 fps and speed 5, t≈0.083 becomes ≈0.02, about 2% of the remaining
            // distance.
            scoreCurrent = Mathf.SmoothStep(scoreCurrent, scoreTarget, Time.deltaTime * incrementSpeed);
        }
        else {
            // A zero target snaps the display straight to zero instead of easing down.
            scoreCurrent = 0;
        }
        // Rounding up means a value of 99.2 on its way to 100 already shows 100.
        lblScore.Text = prefix + FormatScore(Mathf.CeilToInt(scoreCurrent)) + suffix;
	}

    public void SetScore(int score) {
        scoreTarget = score;
    }

    private string FormatScore(int score) {
        if (score == 0) {
            return "0";
        }

        string r = string.Empty;
        for (; score > 0; score /= 1000) {
            int c = score % 1000;
            if (score < 1000) {
                r = c + r;
                continue;
            }
            if (c < 10) {
                r = ",00" + c + r;
                continue;
            }
            if (c < 100) {
                r = ",0" + c + r;
                continue;
            }
            r = "," + c + r;
        }
        return r;

    }
}
