using UnityEngine;

/// <summary>
/// Shows the saved music and effects volumes on two sliders, and on each change saves the new value
/// and applies it to whichever audio controller was found.
/// </summary>
public class scrVolumeSlideControl : MonoBehaviour {

	public UISlider music;
	
	public UISlider sfx;
	
	protected scrAudioMute sfxController;
	
	protected scrAudioSequencer musicController;
	
	// Use this for initialization
	void Awake () {
		
		// Each controller is looked up once; when one is absent, its slider only saves the value.
		sfxController = FindObjectOfType(typeof(scrAudioMute)) as scrAudioMute;
		
		musicController = FindObjectOfType(typeof(scrAudioSequencer)) as scrAudioSequencer;
		
		music.Value = PlayerPrefs.GetFloat( "volumeMusic", 0.5f );
		// Both volumes default to 0.5 when nothing is saved, and defaultValue follows the loaded
		// value.
		sfx.Value = PlayerPrefs.GetFloat( "volumeSfx", 0.5f );
		
		music.defaultValue = music.Value;
		sfx.defaultValue = sfx.Value;
		
	}
	
	/// <summary>
	/// Reloads the saved values each time the sliders are shown again.
	/// </summary>
	void OnEnable() {
		music.Value = PlayerPrefs.GetFloat( "volumeMusic", 0.5f );
		sfx.Value = PlayerPrefs.GetFloat( "volumeSfx", 0.5f );
		
		music.defaultValue = music.Value;
		sfx.defaultValue = sfx.Value;
	}
	
	
	public void VolumeChangedMusic() {
		// uses music.Value
		PlayerPrefs.SetFloat( "volumeMusic", music.Value );
		if ( musicController != null ) {
			musicController.SetMasterVolume( music.Value );
		}
	}
	
	public void VolumeChangedSfx() {
		// uses sfx.Value
		PlayerPrefs.SetFloat( "volumeSfx", sfx.Value );
		if ( sfxController != null ) {
			sfxController.SetMasterVolume( sfx.Value );
		}
	}
}
