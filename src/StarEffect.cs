/*
 * Spawns a burst of star objects under this effect and gives each one its target, a staggered
 * delay and callbacks. The shorter Move overloads fill in defaults (one star, 1.5 travel time,
 * start at starTransformPosition) and pass everything on to the full version, which hangs the
 * caller's completion callback on the last star only.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class StarEffect : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the most recently awakened StarEffect is the one reachable here.
    /// </summary>
    public static StarEffect instance = null;

    public Transform starPosition;
    public Transform starTransformPosition;
    public GameObject starObject;

    void Awake()
    {
        instance = this;
    }

    public void Move(Vector3 to, Action onComplete, Action onCreatedStar = null)
    {
        Move(to, 1, onComplete, onCreatedStar);
    }

    public void Move(Vector3 to, int amount, Action onComplete, Action onCreatedStar = null)
    {
        Move(to, amount, 1.5f, onComplete, onCreatedStar);
    }

    public void Move(Vector3 to, int amount, float travelTime, Action onComplete, Action onCreatedStar = null)
    {
        Vector3 from = starTransformPosition.position;
        Move(from, to, amount, travelTime, onComplete, onCreatedStar);
    }

    public void Move(Vector3 from, Vector3 to, int amount, float travelTime, Action onComplete, Action onCreatedStar)
    {
        GameObject[] allStars = new GameObject[amount];

        GetComponent<AudioSource>().Play();

        // Both ends take this effect's own z, so the stars stay in its plane whatever depth the
        // caller passes.
        from.z = transform.position.z;
        to.z = transform.position.z;

        for (int i = 0; i < allStars.Length; i++)
        {
            GameObject createdStar = CreateStar();
            // Delays step by 0.2 s: with amount 4 the stars wait 0, 0.2, 0.4 and 0.6 s before
            // flying.
            createdStar.GetComponent<StarEffectObject>().delay = (float)i / 5;
            createdStar.SetActive(true);
            createdStar.transform.position = from;
            createdStar.GetComponent<StarEffectObject>().targetTransform.position = to;
            createdStar.GetComponent<StarEffectObject>().onCreated = onCreatedStar;
            allStars[i] = createdStar;
        }

        // amount must be at least 1; the last star starts last, so it carries onComplete.
        allStars[amount - 1].GetComponent<StarEffectObject>().onComplete = delegate { if (onComplete != null) onComplete(); };
    }

    public GameObject CreateStar()
    {
        GameObject star = (GameObject)Instantiate(starObject);
        star.transform.parent = transform;
        star.transform.localScale = Vector3.one;
        star.transform.localPosition = Vector3.zero;
        return star;
    }
}
