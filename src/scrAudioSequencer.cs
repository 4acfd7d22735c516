using UnityEngine;

/// <summary>
/// Plays the theme on the menus and the level music in a match, at the saved music volume.
/// </summary>
public class scrAudioSequencer : MonoBehaviour {
	public AudioClip themeMusic;
	public AudioClip levelMusic;
	
	protected AudioSource source;
	
	void Awake() {
		source = GetComponent<AudioSource>();
		if (source == null) {
			source = gameObject.AddComponent<AudioSource>();
		}
		source.loop = true;
		SetMasterVolume(PlayerPrefs.GetFloat("volumeMusic", 0.5f));
	}
	
	public void PlayLevelMusic() {
		source.clip = levelMusic;
		source.Play();
	}
	
	public void PlayThemeMusic() {
		source.clip = themeMusic;
		source.Play();
	}
	
	public void SetMasterVolume(float volume) {
		source.volume = volume;
	}
}
