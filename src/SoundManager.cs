/*
 * Plays sounds through SoundKit by loading AudioClips from category folders under Resources, at
 * the session's sound or music volume.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
	public static void PlaySound(string strSound)
	{
		string soundPath = string.Format("Audio/GameSoundEffects/{0}", strSound);
		PlaySoundWithPath(soundPath);
	}

	public static void PlayTrumpWord(string strSound)
	{
		string soundPath = string.Format("Audio/TrumpWords/{0}", strSound);
		PlaySoundWithPath(soundPath);
	}

	private static void PlaySoundWithPath(string soundPath)
	{
		// Any exception from loading or playing is logged rather than thrown.
		try {
			AudioClip	clip = Resources.Load(soundPath) as AudioClip;
			SoundKit.instance.playOneShot(clip, Singleton<PlayerSession>.Instance.Info.soundVolume);
		} catch (System.Exception ex) {
			Debug.Log ("Load Sound Error: " + soundPath + " Exception:" + ex);
		}
	}

	public static void PlayRandomTrumpWord(params string[] sounds)
	{
		// The int form of Random.Range excludes its max, so any element can be chosen. An empty
		// array makes sounds[0] throw outside the try.
		int soundIndex = Random.Range(0, sounds.Length);
		PlayTrumpWord(sounds[soundIndex]);
	}

	public static void PlayRandomSound(params string[] sounds)
	{
		int soundIndex = Random.Range(0, sounds.Length);
		PlaySound(sounds[soundIndex]);
	}

	public static void PlayMusic(string musicStr)
	{
		// Only the first call picks a track. Later calls resume the existing background sound if
		// it has stopped and ignore musicStr.
		if(SoundKit.instance.backgroundSound == null)
		{
			string musicPath = string.Format("Audio/GameMusics/{0}", musicStr);
			AudioClip	clip = Resources.Load(musicPath) as AudioClip;
			SoundKit.instance.playBackgroundMusic(clip, Singleton<PlayerSession>.Instance.Info.musicVolume, true);
		}
		else
		{
			if(!SoundKit.instance.backgroundSound.audioSource.isPlaying)
			{
				SoundKit.instance.backgroundSound.audioSource.Play();
			}
		}
	}
}
