using UnityEngine;

/// <summary>
/// Both collisions and trigger entries with objects carrying the configured tag take a free effect
/// from the pool, activate it at that object's position, trigger it, and play the chosen sound when
/// one is assigned.
/// </summary>
public class scrWaterSplashCreator : MonoBehaviour {
	
	public scrParticleEffectManager waterSplashEffect;
	public string tagString;
	
	public scrAudioMute sfx;
	public int sfxIndex;

	void OnCollisionEnter( Collision other ) {
		HandleContact( other.gameObject );
	}
	
	void OnTriggerEnter( Collider other ) {
		HandleContact( other.gameObject );
	}
	
	void HandleContact( GameObject other ) 
	{
		if ( other.tag == tagString ) {
			scrParticleEffect effect = waterSplashEffect.GetFreeEffect();
			effect.gameObject.active = true;
			
			effect.targetPos = other.transform.position;
			effect.TriggerEffect( other );
			
			if ( sfx != null ) {
				sfx.PlaySFX( sfxIndex );
			}
		}
	}
}
