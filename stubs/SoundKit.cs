// Stands in for SoundKit (sound effect and music player): plays through the engine's AudioSource.
using System;
using UnityEngine;

public class SoundKit : MonoBehaviour
{
    public class SKSound
    {
        public AudioSource audioSource;
    }

    private static SoundKit _instance;

    public float soundEffectVolume = 1f;
    public SKSound backgroundSound;

    private AudioSource effectSource;

    public static SoundKit instance {
        get {
            if (_instance == null) {
                GameObject obj = new GameObject("SoundKit");
                DontDestroyOnLoad(obj);
                _instance = obj.AddComponent<SoundKit>();
                _instance.effectSource = obj.AddComponent<AudioSource>();
            }
            return _instance;
        }
    }

    public void playOneShot(AudioClip clip, float volume)
    {
        if (clip == null) {
            throw new ArgumentNullException("clip");
        }
        effectSource.PlayOneShot(clip, volume);
    }

    public void playBackgroundMusic(AudioClip clip, float volume, bool loop)
    {
        if (backgroundSound == null) {
            backgroundSound = new SKSound();
            backgroundSound.audioSource = gameObject.AddComponent<AudioSource>();
        }
        AudioSource source = backgroundSound.audioSource;
        source.clip = clip;
        source.volume = volume;
        source.loop = loop;
        source.Play();
    }
}
