/*
 * Central game clock and pause controller. Update keeps a real-time clock from
 * realtimeSinceStartup. Unless paused, it also keeps a scaled clock and f_deltaTime, which scripts
 * such as the score floater read so they stop while paused. While a game is started and not over,
 * it accumulates f_gameTime and shows it on a label. Pause toggles Time.timeScale and the
 * pause-menu buttons, choosing them by async-match state. PreStartGame, StartGame and EndGame
 * drive game entry, timing and music. Several methods forward to a scrGameLevelAsyncManager on the
 * same object.
 */
using UnityEngine;

public class scrTimeKeeper : MonoBehaviour {
    public float f_time;
    public float f_deltaTime;
    public float f_realTime;
    public float f_realDeltaTime;

    public bool b_paused;
    public bool b_gameOver;
    public bool b_gameStarted;
    public bool b_inGame;

    private bool initialised;
    private float f_gameTime;
    private scrAudioSequencer sMusic;

    public SpriteText labelGameTime;
    public scrPanelControl spcPauseOn;
    public scrPanelControl spcPauseOff;
    public scrPanelControlSequencer pcsGameStart;
    public UIButton btnPause;
    public SpriteBase[] btnQuit;
    public SpriteBase[] btnRestart;
    public SpriteText[] btnQuitTxt;
    public SpriteText[] btnRestartTxt;
    public SpriteText lblPopupHeader;
    
    public SpriteBase[] btnAsync;
    public SpriteText[] btnAsyncTxt;
    public SpriteBase[] btnAsyncMatches;
    public SpriteText[] btnAsyncMatchesTxt;
    public SpriteBase[] btnAsyncResign;
    public SpriteText[] btnAsyncResignTxt;
    public SpriteBase[] btnAsyncRemove;
    public SpriteText[] btnAsyncRemoveTxt;
    public scrPanelControl[] pcsGamePauseDismiss;

    public bool b_autoStart;

    protected float pauseTicker;

    /// <summary>
    /// These forwarders fetch the scrGameLevelAsyncManager from this GameObject at call time and
    /// pass the request on.
    /// </summary>
    public void ReplayLastShot() {
        scrGameLevelAsyncManager asyncManager = gameObject.GetComponent<scrGameLevelAsyncManager>();
        asyncManager.ReplayLastShot();
    }
    
    public void ReplayAllShots() {
        scrGameLevelAsyncManager asyncManager = gameObject.GetComponent<scrGameLevelAsyncManager>();
        asyncManager.ReplayAllShots();
    }
    
    public void ResignAsyncGame() {
        scrGameLevelAsyncManager asyncManager = gameObject.GetComponent<scrGameLevelAsyncManager>();
        asyncManager.ResignAsyncGame();
    }
    
    public void ToggleReplayButtons() {
        scrGameLevelAsyncManager asyncManager = gameObject.GetComponent<scrGameLevelAsyncManager>();
        asyncManager.ToggleReplayButtons();
    }

    public void DebugNextTurn() {
        scrGameLevelAsyncManager asyncManager = gameObject.GetComponent<scrGameLevelAsyncManager>();
        asyncManager.DebugNextTurn();
    }
    
    public void RemoveCurrentMatch() {
        scrGameLevelAsyncManager asyncManager = gameObject.GetComponent<scrGameLevelAsyncManager>();
        asyncManager.RemoveCurrentMatchFromGC();
    }

	// Use this for initialization
	void Start () {
        // With b_autoStart off the clock starts paused, so f_deltaTime stays zero until StartGame
        // or Pause clears b_paused.
        b_paused = !b_autoStart;
        f_time = 0.0f;
        f_deltaTime = 0.0f;
        f_realTime = Time.realtimeSinceStartup;
        f_realDeltaTime = 0.0f;
        b_gameOver = false;
        b_gameStarted = false;
        initialised = false;
        f_gameTime = 0.0f;
        sMusic = FindObjectOfType(typeof(scrAudioSequencer)) as scrAudioSequencer;
        // Seeding pauseTicker with the start time means an unforced Pause within the first second
        // is ignored.
        pauseTicker = f_realTime;
	}

    /// <summary>
    /// Resets the clocks like Start and also clears b_inGame. It leaves b_gameStarted, pauseTicker
    /// and the music reference as they were.
    /// </summary>
    public void Restart() {
        b_paused = !b_autoStart;
        f_time = 0.0f;
        f_deltaTime = 0.0f;
        f_realTime = Time.realtimeSinceStartup;
        f_realDeltaTime = 0.0f;
        b_gameOver = false;
        initialised = false;
        f_gameTime = 0.0f;
        b_inGame = false;
    }

    /// <summary>
    /// When the app is suspended during a running, unpaused game, this forces a pause that bypasses
    /// the one-second throttle. If it is called again while already paused, the guard keeps the
    /// game paused.
    /// </summary>
    void OnApplicationPause() {
        if(b_gameStarted && !b_paused) {
            Pause(true);
            Debug.Log("home key pressed");
        }
    }

    public void Pause() {
        Pause(false);
    }

    /// <summary>
    /// Toggles the pause state. Without doit, a call less than one second of f_realTime after the
    /// last toggle is ignored: after a toggle at 10.0, a tap at 10.6 is dropped and one at 11.2
    /// toggles. Forced toggles also reset pauseTicker.
    /// </summary>
    public void Pause(bool doit) {
        if(!doit) {
            if(f_realTime - pauseTicker < 1.0f) {
                return;
            }
        }
        pauseTicker = f_realTime;
        b_paused = !b_paused;
        if(b_paused == true) {
            Time.timeScale = 0.0f;
            // Zeroing f_deltaTime here means readers see zero even before the next Update runs.
            f_deltaTime = 0.0f;
            
            // Outside an async match, quit and restart are shown. Inside one, the in-game async
            // buttons are hidden. Quit and matches appear only when no shot is in progress. Resign
            // appears while the match is in progress, and remove appears otherwise.
            if(!scrGameLevelAsyncManager.IsAsyncActive()) {
                foreach(SpriteBase btn in btnQuit) {
                    btn.Hide(false);
                }
                foreach(SpriteText txt in btnQuitTxt) {
                    txt.Hide(false);
                }
                
                foreach(SpriteBase btn in btnRestart) {
                    btn.Hide(false);
                }
                foreach(SpriteText txt in btnRestartTxt) {
                    txt.Hide(false);
                }
            }
            else {
                foreach(SpriteBase btn in btnAsync) {
                    btn.Hide(true);
                }
                foreach(SpriteText txt in btnAsyncTxt) {
                    txt.Hide(true);
                }
                if(!scrGameLevelAsyncManager.IsShotInProgress()) {
                    foreach(SpriteBase btn in btnQuit) {
                        btn.Hide(false);
                    }
                    foreach(SpriteText txt in btnQuitTxt) {
                        txt.Hide(false);
                    }
                    foreach(SpriteBase btn in btnAsyncMatches) {
                        btn.Hide(false);
                    }
                    foreach(SpriteText txt in btnAsyncMatchesTxt) {
                        txt.Hide(false);
                    }
                }
                if(scrGameLevelAsyncManager.IsAsyncMatchInProgress()) {
                    foreach(SpriteBase btn in btnAsyncResign) {
                        btn.Hide(false);
                    }
                    foreach(SpriteText txt in btnAsyncResignTxt) {
                        txt.Hide(false);
                    }
                }
                else {
                    foreach(SpriteBase btn in btnAsyncRemove) {
                        btn.Hide(false);
                    }
                    foreach(SpriteText txt in btnAsyncRemoveTxt) {
                        txt.Hide(false);
                    }
                }
            }
            // The popup header is hidden while paused and shown again on resume.
            lblPopupHeader.Hide(true);

            // The dismiss panel controls run only when pausing, not when resuming.
            foreach(scrPanelControl pc in pcsGamePauseDismiss) {
                pc.DoPanelControl();
            }
        }
        else {
            // Resuming sets timeScale to exactly 1 and hides every pause button. In async mode it
            // shows the in-game async buttons again. f_deltaTime is refilled by the next Update.
            Time.timeScale = 1.0f;
            foreach(SpriteBase btn in btnQuit) {
                btn.Hide(true);
            }
            foreach(SpriteBase btn in btnRestart) {
                btn.Hide(true);
            }
            foreach(SpriteText txt in btnQuitTxt) {
                txt.Hide(true);
            }
            foreach(SpriteText txt in btnRestartTxt) {
                txt.Hide(true);
            }
            if(scrGameLevelAsyncManager.IsAsyncActive()) {
                foreach(SpriteBase btn in btnAsync) {
                    btn.Hide(false);
                }
                foreach(SpriteText txt in btnAsyncTxt) {
                    txt.Hide(false);
                }
                foreach(SpriteBase btn in btnAsyncResign) {
                    btn.Hide(true);
                }
                foreach(SpriteText txt in btnAsyncResignTxt) {
                    txt.Hide(true);
                }
                foreach(SpriteBase btn in btnAsyncMatches) {
                    btn.Hide(true);
                }
                foreach(SpriteText txt in btnAsyncMatchesTxt) {
                    txt.Hide(true);
                }
                foreach(SpriteBase btn in btnAsyncRemove) {
                    btn.Hide(true);
                }
                foreach(SpriteText txt in btnAsyncRemoveTxt) {
                    txt.Hide(true);
                }
            }
            lblPopupHeader.Hide(false);
        }
    }

    /// <summary>
    /// HideSprite and HideText only hide elements whose GameObject is active and leave inactive
    /// ones untouched.
    /// </summary>
    private void HideSprite(SpriteBase[] sprites) {
        foreach(SpriteBase sb in sprites) {
            if(sb.gameObject.active) {
                sb.Hide(true);
            }
        }
    }

    private void HideText(SpriteText[] texts) {
        foreach(SpriteText st in texts) {
            if(st.gameObject.active) {
                st.Hide(true);
            }
        }
    }

    /// <summary>
    /// Applies the same hiding as PreStartGame but does not enter the game or start music.
    /// </summary>
    public void PreSetMenus() {
        HideSprite(btnQuit);
        HideSprite(btnRestart);
        HideText(btnQuitTxt);
        HideText(btnRestartTxt);
        
        HideSprite(btnAsync);
        HideText(btnAsyncTxt);
        HideSprite(btnAsyncResign);
        HideText(btnAsyncResignTxt);
        HideSprite(btnAsyncMatches);
        HideText(btnAsyncMatchesTxt);
        HideSprite(btnAsyncRemove);
        HideText(btnAsyncRemoveTxt);
    }
    
    public void PreStartGame() {
        HideSprite(btnQuit);
        HideSprite(btnRestart);
        HideText(btnQuitTxt);
        HideText(btnRestartTxt);
        
        HideSprite(btnAsync);
        HideText(btnAsyncTxt);
        HideSprite(btnAsyncResign);
        HideText(btnAsyncResignTxt);
        HideSprite(btnAsyncMatches);
        HideText(btnAsyncMatchesTxt);
        HideSprite(btnAsyncRemove);
        HideText(btnAsyncRemoveTxt);
        
        // Marks the game as entered. Level music plays only if Start found a sequencer.
        b_inGame = true;
        if(sMusic != null) {
            sMusic.PlayLevelMusic();
        }
    }

    public void StartGame() {
        b_gameStarted = true;
        b_gameOver = false;
        f_gameTime = 0.0f;
        // Until the next Update refills it, readers see a 0.001 step rather than zero.
        f_deltaTime = 0.001f;
        b_paused = false;
    }

    public void EndGame() {
        b_gameStarted = false;
        b_gameOver = true;
        if(sMusic != null) {
            sMusic.PlayThemeMusic();
        }
    }

    public int GetGameTime() {
        // Returns hundredths of a second, truncated: 12.345 s gives 1234.
        return (int)(f_gameTime * 100);
    }

    public float GetGameTimeF() {
        return f_gameTime;
    }

    /// <summary>
    /// With tm fixed at zero, only the seconds branch runs. It gives whole seconds plus one
    /// truncated tenth, e.g. 75.38 becomes "75.3s".
    /// </summary>
    public string FormatTime(float t) {
        string r = string.Empty;
        int ts;
        int tf;
        int tm = 0;
        if(tm > 0) {
            ts = Mathf.FloorToInt(t - tm * 60);
            tf = Mathf.FloorToInt((t - ts - tm * 60) * 10);
            r = string.Format("{0:D}m {1:D}.{2:D}s", tm, ts, tf);
        }
        else {
            ts = Mathf.FloorToInt(t);
            tf = Mathf.FloorToInt((t - ts) * 10);
            r = string.Format("{0:D}.{1:D}s", ts, tf);
        }
        return r;
    }

    /// <summary>
    /// Same as FormatTime but drops the tenth, e.g. 75.38 becomes "75s".
    /// </summary>
    public string FormatTimeShort(float t) {
        string r = string.Empty;
        int ts;
        int tf;
        int tm = 0;
        if(tm > 0) {
            ts = Mathf.FloorToInt(t - tm * 60);
            tf = Mathf.FloorToInt((t - ts - tm * 60) * 10);
            r = string.Format("{0:D}m {1:D}.{2:D}s", tm, ts, tf);
        }
        else {
            ts = Mathf.FloorToInt(t);
            tf = Mathf.FloorToInt((t - ts) * 10);
            r = string.Format("{0:D}s", ts);
        }
        return r;
    }
 
	// Update is called once per frame
	void Update () {
        if(!initialised) {
            initialised = true;
        }

        // The real delta comes from realtimeSinceStartup, so it keeps advancing while timeScale is
        // 0. The capture item's idle spin relies on this.
        f_realDeltaTime = Time.realtimeSinceStartup - f_realTime;
        f_realTime = Time.realtimeSinceStartup;

	    if(!b_paused) {
            f_time += Time.deltaTime;
            f_deltaTime = Time.deltaTime;
            if(b_gameStarted && !b_gameOver) {
                // Dividing by timeScale turns the scaled step back into real seconds: at timeScale
                // 0.5, a deltaTime of 0.008 adds 0.016.
                f_gameTime += Time.deltaTime / Time.timeScale;
            }
            if(labelGameTime != null) {
                labelGameTime.Text = FormatTime(f_gameTime);
            }
        }
        else {
            f_deltaTime = 0.0f;
        }
	}
}
