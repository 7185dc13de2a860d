using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The LoadingScene's curtain between the house and the puzzle. The first part covers the screen,
/// the second shows the loading quote and keeps the curtain through the scene change, the third
/// opens it again. Each part calls back when it has played.
/// </summary>
public class LoadingHandler : MonoBehaviour
{
    public static LoadingHandler instance;

    public CanvasGroup curtain;
    public GameObject background;
    public GameObject quote;
    public GameObject spinner;

    public float animationTime = 0.5f;

    private Coroutine fadeRoutine;

    /// <summary>
    /// A curtain kept from an earlier scene change stays; the LoadingScene loaded again removes
    /// itself.
    /// </summary>
    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        Hide();
    }

    void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    /// <summary>
    /// Covers the screen at once, e.g. while waiting on the server.
    /// </summary>
    public void Show(bool showQuote, bool showBackground, bool showSpinner)
    {
        StopFade();
        SetParts(showQuote, showBackground, showSpinner);
        curtain.alpha = 1f;
        curtain.blocksRaycasts = true;
    }

    public void Hide()
    {
        StopFade();
        SetParts(false, false, false);
        curtain.alpha = 0f;
        curtain.blocksRaycasts = false;
    }

    public void PlayFirstAnimation(Action done)
    {
        SetParts(false, true, false);
        Fade(1f, done);
    }

    /// <summary>
    /// The callback loads the next scene, so the curtain is kept through the load.
    /// </summary>
    public void PlaySecondAnimation(Action done)
    {
        DontDestroyOnLoad(gameObject);
        SetParts(true, true, true);
        Fade(1f, done);
    }

    public void PlayFirstAndSecondAnimation(Action done)
    {
        PlayFirstAnimation(() => PlaySecondAnimation(done));
    }

    public void PlayThirdAnimation(Action done)
    {
        Fade(0f, done);
    }

    /// <summary>
    /// Opens the curtain again after the first part, when the player does not go on.
    /// </summary>
    public void CancelAnimation(Action done)
    {
        Fade(0f, done);
    }

    void SetParts(bool showQuote, bool showBackground, bool showSpinner)
    {
        if (quote != null)
            quote.SetActive(showQuote);
        if (background != null)
            background.SetActive(showBackground);
        if (spinner != null)
            spinner.SetActive(showSpinner);
    }

    void StopFade()
    {
        if (fadeRoutine != null)
            StopCoroutine(fadeRoutine);
        fadeRoutine = null;
    }

    void Fade(float to, Action done)
    {
        StopFade();
        fadeRoutine = StartCoroutine(fade(to, done));
    }

    IEnumerator fade(float to, Action done)
    {
        float from = curtain.alpha;
        curtain.blocksRaycasts = true;

        for (float t = 0; t < animationTime; t += Time.deltaTime)
        {
            curtain.alpha = Mathf.Lerp(from, to, t / animationTime);
            yield return null;
        }

        curtain.alpha = to;
        curtain.blocksRaycasts = to > 0f;
        fadeRoutine = null;

        if (done != null)
            done();
    }
}
