/*
 * AudioHandler is a single audio object kept across scene loads. Sound effects play as one-shots
 * on effectsSource, so several can overlap. Each effect has its own Play method; a missing clip or
 * source is simply skipped. Music cross-fades between musicSource and roomMusicSource in one
 * coroutine at a time. Saved volumes are pushed into the mixer on Start and again each time a
 * volume is set.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Plays the game's sound effects and music across scenes. The effects and music volumes are kept in
/// dB in PlayerPrefs and pushed into the mixer's exposed EffectsVolume and MusicVolume.
/// </summary>
public class AudioHandler : MonoBehaviour
{
    /// <summary>
    /// Instance is set by the first AudioHandler to run Awake and stays until that object is
    /// destroyed.
    /// </summary>
    public static AudioHandler Instance;

    public AudioMixer audioMixer;
    public AudioSource effectsSource;
    public AudioSource musicSource;
    public AudioSource roomMusicSource;
    public float musicFadeTime = 1f;

    public AudioClip achievementProgressSound;
    public AudioClip coinGetSound;
    public AudioClip centerMenuOpenSound;
    public AudioClip centerMenuCloseSound;
    public AudioClip levelCompleteSound;
    public AudioClip letterSound;
    public AudioClip letterBoxClosedSound;
    public AudioClip talkSlideInSound;
    public AudioClip talkSlideOutSound;
    public AudioClip rewardSound;
    public AudioClip extraWordFoundSound;
    public AudioClip roomUnlockSound;
    public AudioClip zoomInSound;
    public AudioClip zoomOutSound;
    public AudioClip lightSound;
    public AudioClip newPaintingSound;

    private Coroutine musicFadeRoutine;

    void Awake()
    {
        // A second copy, such as one built into a scene loaded on its own while the house's copy
        // persists, destroys itself. The earlier instance is kept.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        // The mixer holds no saved state, so the stored volumes are applied once the object
        // starts.
        RefreshMixers();
    }

    /// <summary>
    /// -80 dB is muted.
    /// </summary>
    public float EffectsVolume
    {
        get
        {
            // With nothing saved, effects play at 0 dB (unchanged level) and music at -5 dB.
            return PlayerPrefs.GetFloat("EffectsVolume", 0f);
        }
        set
        {
            // The value is saved and applied to the mixer at once, so the next session starts at
            // the same level.
            PlayerPrefs.SetFloat("EffectsVolume", value);
            PlayerPrefs.Save();
            audioMixer.SetFloat("EffectsVolume", value);
        }
    }

    public float MusicVolume
    {
        get
        {
            return PlayerPrefs.GetFloat("MusicVolume", -5f);
        }
        set
        {
            PlayerPrefs.SetFloat("MusicVolume", value);
            PlayerPrefs.Save();
            audioMixer.SetFloat("MusicVolume", value);
        }
    }

    public void RefreshMixers()
    {
        audioMixer.SetFloat("EffectsVolume", EffectsVolume);
        audioMixer.SetFloat("MusicVolume", MusicVolume);
    }

    /// <summary>
    /// Cross-fades from the house music to the room collection's music, or back.
    /// </summary>
    public void FadeRoomMusic(bool roomMusic)
    {
        // A fade still running is stopped first, so two coroutines never fight over the same
        // volumes. The new fade starts from whatever volumes the old one left.
        if (musicFadeRoutine != null)
            StopCoroutine(musicFadeRoutine);
        musicFadeRoutine = StartCoroutine(fadeRoomMusic(roomMusic));
    }

    IEnumerator fadeRoomMusic(bool roomMusic)
    {
        AudioSource fadeIn = roomMusic ? roomMusicSource : musicSource;
        AudioSource fadeOut = roomMusic ? musicSource : roomMusicSource;

        // A source that is already playing is not restarted; it fades up from its current volume.
        if (!fadeIn.isPlaying)
        {
            fadeIn.volume = 0f;
            fadeIn.Play();
        }

        float inFrom = fadeIn.volume;
        float outFrom = fadeOut.volume;
        // t grows by deltaTime / musicFadeTime each frame, so with musicFadeTime 1 at 60 fps the
        // fade takes about 60 frames. A musicFadeTime of 0 makes the step infinite, so the loop
        // ends after its first frame.
        for (float t = 0; t < 1f; t += Time.deltaTime / musicFadeTime)
        {
            fadeIn.volume = Mathf.Lerp(inFrom, 1f, t);
            fadeOut.volume = Mathf.Lerp(outFrom, 0f, t);
            yield return null;
        }

        // The loop stops before t reaches 1, so the final volumes are set exactly here before the
        // faded-out source is stopped.
        fadeIn.volume = 1f;
        fadeOut.volume = 0f;
        fadeOut.Stop();
        musicFadeRoutine = null;
    }

    public void PlayNewSound(AudioClip clip)
    {
        Play(clip);
    }

    public void PlayNewSound(AudioClip clip, float volume, float delay)
    {
        // A delay of 0 or less plays the clip at once.
        if (delay > 0f)
            StartCoroutine(playDelayed(clip, volume, delay));
        else
            Play(clip, volume);
    }

    IEnumerator playDelayed(AudioClip clip, float volume, float delay)
    {
        yield return Yielders.Get(delay);
        Play(clip, volume);
    }

    void Play(AudioClip clip, float volume = 1f)
    {
        // PlayOneShot lets a new clip overlap any clip still playing on the same source.
        if (clip != null && effectsSource != null)
            effectsSource.PlayOneShot(clip, volume);
    }

    public void PlayTalkSlideInSound()
    {
        Play(talkSlideInSound);
    }

    public void PlayTalkSlideInSound(float delay)
    {
        PlayNewSound(talkSlideInSound, 1f, delay);
    }

    public void PlayTalkSlideOutSound() { Play(talkSlideOutSound); }
    public void PlayAchievementProgressSound() { Play(achievementProgressSound); }
    public void PlayCoinGetSound() { Play(coinGetSound); }
    public void PlayCenterMenuOpenSound() { Play(centerMenuOpenSound); }
    public void PlayCenterMenuCloseSound() { Play(centerMenuCloseSound); }
    public void PlayLevelCompleteSound() { Play(levelCompleteSound); }
    public void PlayLetterSound() { Play(letterSound); }
    public void PlayLetterBoxClosed() { Play(letterBoxClosedSound); }
    public void PlayRewardSound() { Play(rewardSound); }
    public void PlayExtraWordFound() { Play(extraWordFoundSound); }
    public void PlayRoomUnlockSound() { Play(roomUnlockSound); }
    public void PlayZoomInSound() { Play(zoomInSound); }
    public void PlayZoomOutSound() { Play(zoomOutSound); }
    public void PlayLightSound() { Play(lightSound); }
    public void PlayNewPaintingSound() { Play(newPaintingSound); }
}
