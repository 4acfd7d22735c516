/*
 * Floating score text that rises, fades and then destroys itself. It runs on scrTimeKeeper's
 * f_deltaTime, so it freezes while the game is paused. A template instance calls NewScoreFloater,
 * which clones its own GameObject, sets text and camera, and places the clone above the point;
 * each clone then runs its own Update. Fading starts after displayPad seconds, and the clone is
 * removed once displayLength has elapsed.
 */
using UnityEngine;

public class scrSpriteTextFloater : MonoBehaviour {

    public SpriteText sprite;
    public float displayLength = 1.0f;
    public float displayPad = 0.5f;
    public Color textColour = Color.white;
    public float fadeSpeed = 1.0f;

    protected float ticker;
    protected bool alive;
    
    private scrTimeKeeper sTK;

	// Use this for initialization
	void Awake () {
        // Awake also runs on every clone, so each copy starts its own timer and looks up its own
        // sprite and time keeper.
        ticker = 0.0f;
        alive = true;

        // The sprite field is overwritten with this object's own SpriteText, replacing any
        // inspector value.
        sprite = GetComponent<SpriteText>();
        sprite.color = textColour;

        sTK = FindObjectOfType(typeof(scrTimeKeeper)) as scrTimeKeeper;
	}
	
	// Update is called once per frame
	void Update () {
        if(alive) {
            ticker += sTK.f_deltaTime;
            
            sprite.transform.Translate(0, fadeSpeed * sTK.f_deltaTime, 0);

            if(ticker > displayPad) {
                Color fadeCol = sprite.renderer.material.color;
                // Alpha falls linearly from 1 at displayPad to 0 at displayLength. With defaults
                // 0.5 and 1.0, at ticker 0.75 alpha is 1 - 0.25/0.5 = 0.5.
                fadeCol.a = 1 - (ticker - displayPad) / (displayLength - displayPad);
                sprite.renderer.material.color = fadeCol;
            }

            if(ticker > displayLength) {
                // The sprite is deactivated and deleted before its GameObject is destroyed.
                sprite.gameObject.active = false;
                sprite.Delete();
                Destroy(gameObject);
            }
        }
	}

    public void NewScoreFloater(Vector3 pos, int pts, Camera facing) {
        GameObject floaterObject = Instantiate(gameObject) as GameObject;
        scrSpriteTextFloater floater = floaterObject.GetComponent<scrSpriteTextFloater>();
        floater.sprite.Text = FormatScore(pts);
        floater.sprite.renderCamera = facing;
        // The clone is lifted between 2 and 3 units above pos, at random, so successive floaters
        // overlap less.
        floaterObject.transform.position = pos + new Vector3(0, 2.0f + Random.value * 1.0f, 0);
        // Points the text's forward axis along the line from the camera to the point.
        floaterObject.transform.forward = pos - facing.transform.position;
        floaterObject.active = true;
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
