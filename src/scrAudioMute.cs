/*
 * Plays indexed sound-effect clips through one AudioSource, reused from the object or added in
 * Awake, at the saved "volumeSfx" volume (0.5 when unset). Indexes outside sounds are ignored, and
 * a delayed play waits in a coroutine first.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Plays the game's sound effects by index, at the saved effects volume.
/// </summary>
public class scrAudioMute : MonoBehaviour {
	public AudioClip[] sounds;
	
	protected AudioSource source;
	
	void Awake() {
		source = GetComponent<AudioSource>();
		if (source == null) {
			source = gameObject.AddComponent<AudioSource>();
		}
		SetMasterVolume(PlayerPrefs.GetFloat("volumeSfx", 0.5f));
	}
	
	public void PlaySFX(int index) {
		if (index >= 0 && index < sounds.Length) {
			source.PlayOneShot(sounds[index], 1.0f);
		}
	}
	
	public void PlaySFXDelayed(int index, float delay) {
		StartCoroutine(DelayedSFX(index, delay));
	}
	
	IEnumerator DelayedSFX(int index, float delay) {
		yield return new WaitForSeconds(delay);
		PlaySFX(index);
	}
	
	public void SetMasterVolume(float volume) {
		source.volume = volume;
	}
}
