/*
 * Plays a splash sound on an object kept across scene loads, then destroys that object when the
 * sound stops. The getter truncates the stored float to int.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

public class FirstSplashSoundScript : MonoBehaviour
{
    public AudioMixer audioMixer;
    public AudioSource SplashSound;

    public int MusicVolume
    {
        get
        {
            return (int)PlayerPrefs.GetFloat("MusicVolume", -5f);
        }
        set
        {
            audioMixer.SetFloat("MusicVolume", value);
            PlayerPrefs.SetFloat("MusicVolume", value);
        }
    }
    void Awake()
    {
        DontDestroyOnLoad(this.gameObject);

    }

    void Start()
    {
        // Self-assignment runs the setter, pushing the saved volume, default -5, into the mixer.
        MusicVolume = MusicVolume;
        SplashSound.Play();
        StartCoroutine(waitForCompleteSound());
    }
    private IEnumerator waitForCompleteSound()
    {
        // Polled once per frame.
        while (SplashSound.isPlaying)
        {
            yield return null;
        }
        Destroy(gameObject);
    }
}
