using UnityEngine;

/// <summary>
/// Plays soundEffect on Start. For looped sounds, only one object per tag and clip name plays it,
/// and another takes over on destroy.
/// </summary>
public class SoundEffectHandler : MonoBehaviour {
	[Header("SOUND")]
	[Tooltip("Sound effect to play with Object")]
	/* Sound effect to play with Object */
	public AudioClip soundEffect;

	/* if this Game Object is a looped sound */
	public bool isLoopSound;
	public bool isLoopSoundBeenPlayed;

	void Start() {
		PlaySound();
	}

	public void PlaySound()
	{
		bool shouldPlaySound = true;
		if (isLoopSound)
		{
			// The results include this object itself. Clips match by name, not by reference.
			GameObject[] otherSounds = GameObject.FindGameObjectsWithTag(this.tag);
			foreach (GameObject otherSound in otherSounds)
			{
				if (otherSound != null)
				{
					SoundEffectHandler effectHandler = otherSound.GetComponent<SoundEffectHandler>();
					if (effectHandler != null)
					{
						// There is another Object which has same sound effect
						if (effectHandler.soundEffect.name.CompareTo(soundEffect.name) == 0)
						{
							// an Object have the same sound effect and its sound effect has already been played
							if (effectHandler.isLoopSoundBeenPlayed)
							{
								shouldPlaySound = false;
								break;
							}
						}
					}
				}
			}
		}

		if (shouldPlaySound)
		{
			AddSoundToGameObject(this.gameObject);
		}
	}

	void OnDestroy() {
		// when this Object be destroied,
		// check if there is other Object uses the shared sound effect
		if (isLoopSoundBeenPlayed) {
			// Hand the loop to the first matching object not already playing.
			GameObject[] otherSounds = GameObject.FindGameObjectsWithTag(this.tag);
			foreach (GameObject otherSound in otherSounds) {
				if (otherSound != null) {
					SoundEffectHandler effectHandler = otherSound.GetComponent<SoundEffectHandler>();
					if (effectHandler != null) {
						// There is another Object which has same sound effect
						if (effectHandler.soundEffect.name.CompareTo(soundEffect.name) == 0) {
							// then we need to give the shared sound to this Object and
							// start play it again
							if (effectHandler.isLoopSoundBeenPlayed == false) {
								AddSoundToGameObject(otherSound);
								break;
							}
						}
					}
				}
			}
		}
	}

	private void AddSoundToGameObject(GameObject theObject) {
		AudioSource newSource = theObject.AddComponent<AudioSource>();
		newSource.clip = soundEffect;
		// A spatialBlend of 0 makes the sound 2D, so position does not affect it.
		newSource.spatialBlend = 0;
		newSource.volume = Singleton<PlayerSession>.Instance.Info.soundVolume;
		newSource.loop = isLoopSound;

		newSource.Play();
		// The target must have a SoundEffectHandler. The new source uses this handler's clip and
		// loop setting.
		theObject.GetComponent<SoundEffectHandler>().isLoopSoundBeenPlayed = true;
	}
}
