/*
 * Binds the sound and music sliders to volumes stored in PlayerPrefs, which default to 1 when
 * unset. Each slider change saves its normalized value and calls SetupVolumes, which copies both
 * stored values into the player session and applies them to SoundKit.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SettingsUIManager : MonoBehaviour
{
	private const string PREF_SOUND_VOLUME = "audio_volume";
	private const string PREF_MUSIC_VOLUME = "music_volume";

	public Slider sliderSound;
	public Slider sliderMusic;

	// Use this for initialization
	void Start()
	{
		sliderSound.normalizedValue = PlayerPrefs.GetFloat(PREF_SOUND_VOLUME, 1);
		// The listeners are added after the saved values are set, so loading the values in Start
		// does not write them straight back.
		sliderSound.onValueChanged.AddListener((a) => {
			OnSoundValueChanged();
		});

		sliderMusic.normalizedValue = PlayerPrefs.GetFloat(PREF_MUSIC_VOLUME, 1);
		sliderMusic.onValueChanged.AddListener((a) => {
			OnMusicValueChanged();
		});
	}

	// Update is called once per frame
	void Update()
	{
	
	}

	public static void SetupVolumes()
	{
		Singleton<PlayerSession>.Instance.Info.soundVolume = PlayerPrefs.GetFloat(PREF_SOUND_VOLUME, 1);
		SoundKit.instance.soundEffectVolume = Singleton<PlayerSession>.Instance.Info.soundVolume;

		Singleton<PlayerSession>.Instance.Info.musicVolume = PlayerPrefs.GetFloat(PREF_MUSIC_VOLUME, 1);
		// Music volume is applied only while background music exists, and otherwise it is kept in
		// the session only.
		if (SoundKit.instance.backgroundSound != null) {
			SoundKit.instance.backgroundSound.audioSource.volume = Singleton<PlayerSession>.Instance.Info.musicVolume;
		}
	}

	void OnSoundValueChanged()
	{
		PlayerPrefs.SetFloat(PREF_SOUND_VOLUME, sliderSound.normalizedValue);
		SetupVolumes();
	}

	void OnMusicValueChanged()
	{
		PlayerPrefs.SetFloat(PREF_MUSIC_VOLUME, sliderMusic.normalizedValue);
		SetupVolumes();
	}

	public void OnClickAccountDetails()
	{
		// The flag is set before the additive load of the user name scene.
		UserNameUIManager.displayedOnce = true;
		GameManager.OnClickLoadScene("UserNameScene", LoadSceneMode.Additive);
	}

	public void OnClickBack()
	{
		GameManager.OnClickLoadScene("LevelScene");
	}
}
