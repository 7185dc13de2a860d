/*
 * Runs the evening, night and night-to-day transitions as timed coroutine chains on a shared night
 * overlay. SetDayState picks a transition, and the fade coroutines turn the overlay on, start its
 * NightObject fades and call the callback after their waits. ShownDayTime holds the latest
 * requested state and is set when a transition starts, not when it ends.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class NightAndDayController : MonoBehaviour
{
    // Create singleton instance
    public static NightAndDayController Instance;

    public DayOrNight ShownDayTime;

    public GameObject NightOverlay;

    public GameObject SunsetObject;
    public GameObject SunriseObject;

    public float maxAlphaValueNight;

    public ParticleSystem SunriseSleepingParticles;

    public bool RunningDayShift;

    // ==========================================================

    public void Awake()
    {
        Instance = this;

        // The sun objects start hidden; the sunrise and sunset coroutines show them only while
        // they slide.
        SunsetObject.SetActive(false);
        SunriseObject.SetActive(false);
    }

    // for testing ONLY
    private void Update()
    {
        // F, G, H and J request Day, Evening, Night and NightToDay; Day has no branch in
        // SetDayState, so F does nothing.
        if (Input.GetKeyDown(KeyCode.F))
        {
            SetDayState(DayOrNight.Day, () => { });
        }
        if (Input.GetKeyDown(KeyCode.G))
        {
            SetDayState(DayOrNight.Evening, () => { });
        }
        if (Input.GetKeyDown(KeyCode.H))
        {
            SetDayState(DayOrNight.Night, () => { });
        }
        if (Input.GetKeyDown(KeyCode.J))
        {
            SetDayState(DayOrNight.NightToDay, () => { });
        }
    }

    public void SetDayState(DayOrNight state, Action callback = null, bool withCameraMotions = false)
    {
        // Only Evening, Night and NightToDay have branches; any other state does nothing and never
        // calls callback.
        if (state == DayOrNight.Evening)
        {
            MakeEvening(callback);
        }
        else if (state == DayOrNight.Night)
        {
            MakeNight(() => callback?.Invoke(), withCameraMotions);
        }
        else if (state == DayOrNight.NightToDay)
        {
            RunningDayShift = true;
            // Night fades in, then the day transition runs with a 5 s sleep phase instead of 2.8
            // s. The requested waits add up to 0.4 + 1.2 + 5 + 0.4 + 1.0 = 8 s, and
            // RunningDayShift stays true until the final callback.
            MakeNight(() => MakeDay(() => { RunningDayShift = false; callback?.Invoke(); }, withCameraMotions, 5f), withCameraMotions);
        }
    }

    public void MakeDay(Action callback = null, bool withCameraMotions = false, float fadeOutNightTime = 2.8f)
    {
        // With the overlay inactive there is nothing to fade, so the callback runs at once without
        // camera motion.
        if (NightOverlay.activeInHierarchy)
        {
            StartCoroutine(fadeOutNight(() =>
            {
                bool moveDone = false;
                bool zoomDone = false;
                if (withCameraMotions)
                {
                    // Zoom and move run side by side over 1 s each; the two flags let whichever
                    // completion handler runs second call the callback, after both.
                    HouseWorldCamera.instance.movement.Zoom(HouseWorldCamera.instance.movement.focusZoom, () =>
                    {
                        zoomDone = true;
                        if (moveDone)
                        {
                            callback?.Invoke();
                        }
                    }, 1f);
                    HouseWorldCamera.instance.movement.MoveToPoint(HouseHandler.instance.worldEmma.transform.position, () =>
                    {
                        moveDone = true;
                        if (zoomDone)
                        {
                            callback?.Invoke();
                        }
                    }, 1f);
                }
                else
                {
                    callback?.Invoke();
                }
            }, fadeOutNightTime));
        }
        else
        {
            callback?.Invoke();
        }

        ShownDayTime = DayOrNight.Day;
    }

    public void MakeEvening(Action callback = null)
    {
        // A repeated evening request skips the fade and calls back at once.
        if (ShownDayTime != DayOrNight.Evening)
        {
            StartCoroutine(fadeInEvening(callback));
            ShownDayTime = DayOrNight.Evening;
        }
        else
        {
            callback?.Invoke();
        }
    }

    public void MakeNight(Action callback = null, bool withCameraMotions = false, float nightFreeze = 0)
    {
        // There is no ShownDayTime check here, so a repeated request fades night in again.
        StartCoroutine(fadeInNight(callback, nightFreeze));
        ShownDayTime = DayOrNight.Night;

        if (withCameraMotions)
        {
            // The camera motions are started but not awaited; the callback follows only the fade
            // timing.
            HouseWorldCamera.instance.movement.Zoom(140, null, 2f);
            HouseWorldCamera.instance.movement.MoveToPoint(Vector3.zero, null, 2f);
        }
    }

    private IEnumerator fadeInNight(Action callback = null, float nightFreeze = 0)
    {
        NightOverlay.SetActive(true);
        float timeToNight = 1.2f;
        yield return Yielders.Get(.4f);
        NightOverlay.GetComponent<NightObject>().MakeNight(timeToNight);
        // The same timeToNight goes to the fade and to this wait, so the callback comes after the
        // fade plus nightFreeze.
        yield return Yielders.Get(timeToNight);
        yield return Yielders.Get(nightFreeze);
        if (callback != null)
        {
            callback();
        }
    }

    private IEnumerator fadeInEvening(Action callback = null)
    {
        NightOverlay.SetActive(true);
        yield return Yielders.Get(.4f);
        float fadeTime = 1.2f;
        NightOverlay.GetComponent<NightObject>().MakeEvening(fadeTime);
        yield return Yielders.Get(fadeTime);
        if (callback != null)
        {
            callback();
        }
    }

    private IEnumerator fadeOutNight(Action callback, float fadeOutNightTime = 2.8f)
    {
        AudioSource sleepingSource = SunriseSleepingParticles.GetComponentInChildren<AudioSource>();
        if (sleepingSource != null)
        {
            sleepingSource.enabled = false;
        }
        SunriseSleepingParticles.gameObject.SetActive(true);
        SunriseSleepingParticles.Play();
        yield return Yielders.Get(fadeOutNightTime);
        SunriseSleepingParticles.Stop();
        // The sunrise slides in its own coroutine while this one goes on; 0.4 s later the overlay
        // starts a 1.4 s fade to day.
        StartCoroutine(SunriseAnimation());
        yield return Yielders.Get(.4f);
        NightOverlay.GetComponent<NightObject>().MakeDay(1.4f);
        yield return Yielders.Get(1.0f);
        // Called 1.0 s into the 1.4 s overlay fade, so that fade is still finishing.
        callback();
        SunriseSleepingParticles.gameObject.SetActive(false);
        yield return null;
    }


    private IEnumerator SunriseAnimation()
    {
        SunriseObject.GetComponent<UnityEngine.UI.Image>().color = new Color(255, 255, 255, 1);
        SunriseObject.SetActive(true);
        // The object is activated first because Animate only sets alpha on an inactive object; the
        // fade lasts 1.8 s, the slide 2.4 s.
        SunriseObject.GetComponent<AlphaScript>().Animate(1f, 0f, 1.8f);
        float startTime = Time.time;
        float sunriseTime = 2.4f;
        Vector3 startPosition = new Vector3(184, SunriseObject.transform.position.y, SunriseObject.transform.localPosition.z);
        Vector3 endPosition = new Vector3(-106.4f, SunriseObject.transform.position.y, SunriseObject.transform.localPosition.z);
        SunriseObject.transform.localPosition = startPosition;
        while (Time.time < startTime + sunriseTime)
        {
            // Local x runs from 184 to -106.4; at 1.2 s it is 184 - 290.4 * 0.5 = 38.8.
            SunriseObject.transform.localPosition = Vector3.Lerp(startPosition, endPosition, (Time.time - startTime) / sunriseTime);
            yield return null;
        }
        SunriseObject.SetActive(false);
    }

    private IEnumerator SunsetAnimation()
    {
        SunsetObject.SetActive(true);
        float startTime = Time.time;
        float sunsetTime = 1.8f;
        Vector3 startPosition = new Vector3(-225, SunsetObject.transform.position.y, SunsetObject.transform.localPosition.z);
        Vector3 endPosition = new Vector3(-81, SunsetObject.transform.position.y, SunsetObject.transform.localPosition.z);
        SunsetObject.transform.localPosition = startPosition;
        while (Time.time < startTime + sunsetTime)
        {
            // Local x runs from -225 to -81 over 1.8 s; at 0.9 s it is -153.
            SunsetObject.transform.localPosition = Vector3.Lerp(startPosition, endPosition, (Time.time - startTime) / sunsetTime);
            yield return null;
        }
        SunsetObject.SetActive(false);
    }
}
