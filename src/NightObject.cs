/*
 * Fades the scene's night lighting: a night fade sprite, an evening fade sprite and every
 * NightLamp's sprites. MakeDay, MakeNight and MakeEvening each start one fadeAlpha coroutine per
 * sprite over the same time, and each fade jumps to its start value first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NightObject : MonoBehaviour
{
    public SpriteRenderer nightFade;
    public SpriteRenderer eveningFade;

    NightLamp[] nightLamps;

    public float nightAlpha = 0.9f;
    public float eveningAlpha = 0.7f;

    public NightLamp[] Lamps
    {
        get { return nightLamps; }
    }

    public static NightObject instance = null;

    // Use this for initialization
    void Awake()
    {
        // FindObjectsOfType returns only active objects, so lamps inactive now or created later
        // are never faded.
        nightLamps = GameObject.FindObjectsOfType<NightLamp>();
        instance = this;
    }

    public void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.T))
        {
            MakeDay(1f);
        }
        if (Input.GetKeyDown(KeyCode.Y))
        {
            MakeNight(1f);
        }
        if (Input.GetKeyDown(KeyCode.U))
        {
            MakeEvening(1f);
        }
    }

    public void MakeDay(float time)
    {
        foreach (NightLamp lamp in nightLamps)
        {
            // From 0 to 0, so the glow is held at zero.
            StartCoroutine(fadeAlpha(lamp.glow, 0f, 0f, time));
        }
        StartCoroutine(fadeAlpha(nightFade, nightAlpha, 0f, time));
    }

    public void MakeNight(float time)
    {
        foreach (NightLamp lamp in nightLamps)
        {
            StartCoroutine(fadeAlpha(lamp.glow, lamp.glowAlpha, 0f, time));
            StartCoroutine(fadeAlpha(lamp.fade, eveningAlpha, 0f, time));
        }
        StartCoroutine(fadeAlpha(nightFade, 0f, nightAlpha, time));
        StartCoroutine(fadeAlpha(eveningFade, eveningAlpha, 0f, time));
    }

    public void MakeEvening(float time)
    {
        foreach (NightLamp lamp in nightLamps)
        {
            StartCoroutine(fadeAlpha(lamp.fade, 0f, eveningAlpha, time));
            StartCoroutine(fadeAlpha(lamp.glow, 0f, lamp.glowAlpha, time));
        }
        StartCoroutine(fadeAlpha(eveningFade, 0f, eveningAlpha, time));
    }

    private IEnumerator fadeAlpha(SpriteRenderer sr, float from, float to, float time)
    {
        float currentTime = 0f;
        float lerpTime = time;
        float alpha = from;
        float t = 0;

        // Read once, so only alpha changes and red, green and blue keep their starting values.
        Color c = sr.color;

        while (t < 1)
        {
            currentTime += Time.deltaTime;
            if (currentTime > lerpTime)
            {
                currentTime = lerpTime;
            }
            // Clamping makes the last step land on `to`: with time 1.2 and 0.5 s frames, t goes
            // 0.42, 0.83, then 1, and the loop ends.
            t = currentTime / lerpTime;
            alpha = Mathf.Lerp(from, to, t);
            c.a = alpha;
            sr.color = c;

            if (t > 1) { t = 1; }
            yield return null;
        }
    }
}
