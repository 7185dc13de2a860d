/*
 * Shows one variant of a room object and hides its sibling variants. On enable it loads every
 * HouseRoomObjectPrefab on the same GameObject and sets prefabReady once all have reported;
 * activateVariant waits for that flag, applies the texture and object swaps, then fades out and
 * deactivates siblings, whose OnDisable destroys their instances. Static coroutines squash sprites
 * tagged "BounceObject" to 90% scale and restore them from a pose saved per GameObject, with
 * playingAnim guarding against overlapping bounces. The static playFirstAnimation flag is shared
 * with the prefab loader, which can turn it off.
 */
using IsoTools;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Rest pose of a bouncing sprite, recorded by bounceDown and restored by bounceUp.
/// </summary>
public class SavedBouncingObject
{
    public Vector3 SavedScale;
    public Vector3 SavedPos;
}

public class HouseRoomObjectVariant : MonoBehaviour
{
    public bool textureSwap;
    [ConditionalHide("textureSwap", true)]
    public Material targetMaterial;
    [ConditionalHide("textureSwap", true)]
    public Texture targetTexture;

    public bool useSpecificSprite;
    [ConditionalHide("useSpecificSprite", true)]
    public SpriteRenderer specificSprite;
    [ConditionalHide("useSpecificSprite", true)]
    public string specificSpriteName;

    public bool objectSwap;
    [ConditionalHide("objectSwap", true)]
    public GameObject[] SpecifiedGameObjects;

    [HideInInspector]
    public HouseRoomObjectRelative relative;

    [HideInInspector]
    public HouseRoomObject hro;

    public bool usefading;
    [ConditionalHide("usefading", true)]
    public float FadingSpeed = 0.4f;
    public bool inactivateOther = true;
    public int cost = 5;
    public int exclusiveCost = 50;
    public static bool playFirstAnimation = false;

    private HouseRoomObjectPrefab[] prefabs = new HouseRoomObjectPrefab[0];
    public bool playingAnim;
    public bool prefabReady;
    [HideInInspector]
    public bool hasSpine;

    
    // Bounce stuff
    static Vector3 savedPos = new Vector3();
    static Vector3 savedScale = new Vector3();
    /// <summary>
    /// Keyed by the sprite's GameObject; only the first pose recorded for an object is kept, so a
    /// bounceDown started mid-squash cannot replace the rest pose with a squashed one.
    /// </summary>
    static Dictionary<GameObject, SavedBouncingObject> bouncingObjects = new Dictionary<GameObject, SavedBouncingObject>();

    /// <summary>
    /// Unity runs Awake before the first OnEnable, so prefabs is filled before OnEnable reads it.
    /// </summary>
    void Awake()
    {
        prefabs = GetComponents<HouseRoomObjectPrefab>();
        hro = GetComponentInParent<HouseRoomObject>();
    }
    
    public void OnEnable()
    {
        // With no prefab components prefabReady is not set here; activateVariant handles that case
        // itself.
        if (prefabs.Length > 0)
        {
            // The closures share this counter, so prefabReady turns true only when the last Load
            // reports: with three prefabs it goes 3, 2, 1, 0.
            int amount = prefabs.Length;
            foreach (HouseRoomObjectPrefab prefab in prefabs)
            {
                prefab.Load(() =>
                {
                    amount--;
                    if (amount == 0)
                    {
                        prefabReady = true;
                    }
                });
            }
        }
       
    }

    /// <summary>
    /// Instances are destroyed on every disable and loaded again on the next enable.
    /// </summary>
    public void OnDisable()
    {
        if (prefabs.Length > 0)
        {
            foreach (HouseRoomObjectPrefab prefab in prefabs)
            {
                prefab.Unload();
            }
        }
    }

    public void ClearMemory()
    {
        if (prefabs.Length > 0)
        {
            foreach (HouseRoomObjectPrefab prefab in prefabs)
            {
                prefab.ClearMemory();
            }
        }
    }

    /// <summary>
    /// Ignored while a bounce runs. With relative set, only its own SpriteRenderer is squashed, and
    /// only when tagged "BounceObject"; otherwise every tagged sprite under this object is. Each
    /// finished squash clears playingAnim, so the flag drops as soon as any one ends.
    /// </summary>
    public void StartBounce()
    {
       if(playingAnim)
       {
           return;
       }
        if (relative != null)
        {
            SpriteRenderer rend = relative.GetComponent<SpriteRenderer>();
            if (rend == null || rend.tag != "BounceObject")
            {
                playingAnim = false;
                return;
            }

            playingAnim = true;
            StartCoroutine(bounceDown(rend, () =>
            {
                playingAnim = false;
            }));
        }
        else
        {
			List<SpriteRenderer> spriteRends = BounceObjects(this.gameObject);


			if (spriteRends.Count > 0) {
				playingAnim = true;
			}
            foreach (SpriteRenderer rend in spriteRends)
            {
                StartCoroutine(bounceDown(rend, () =>
                {
                    playingAnim = false;
                }));
            }
        }
    }

    /// <summary>
    /// Sets playingAnim without checking it, so the release runs even during another bounce.
    /// Sprites with no saved pose do not move, but their callbacks still clear the flag.
    /// </summary>
    public void EndBounce()
    {
		
        playingAnim = true;
        if (relative != null)
        {
            SpriteRenderer rend = relative.GetComponent<SpriteRenderer>();
            if (rend == null || rend.tag != "BounceObject")
            {
                playingAnim = false;
                return;
            }

            playingAnim = true;
            StartCoroutine(bounceUp(rend, () =>
            {
                playingAnim = false;
            }));
        }
        else
        {
			List<SpriteRenderer> spriteRends = BounceObjects(this.gameObject);

			// With nothing to bounce there is no up animation to clear the flag.
			playingAnim = spriteRends.Count > 0;
			foreach (SpriteRenderer rend in spriteRends)
			{
				StartCoroutine(bounceUp(rend, () =>
				{
                    playingAnim = false;
				}));
			}
        }
    }

    /// <summary>
    /// Squash and release in one go; unlike StartBounce it does not check playingAnim, and on the
    /// relative path it does not require the "BounceObject" tag.
    /// </summary>
    public void Bounce()
    {
        if (relative != null)
        {
            SpriteRenderer rend = relative.GetComponent<SpriteRenderer>();
            if (rend == null)
            {
                playingAnim = false;
                return;
            }

            playingAnim = true;
            StartCoroutine(bounce(rend, () =>
            {
                playingAnim = false;
            }));
        }
        else
        {
            List<SpriteRenderer> spriteRends = BounceObjects(this.gameObject);
			if (spriteRends.Count > 0) {
				playingAnim = true;
			}
            foreach (SpriteRenderer rend in spriteRends)
            {
                StartCoroutine(bounce(rend, () =>
                {
                    playingAnim = false;
                }));
            }
        }
    }

    // bounce stuff
	private void BounceAnim(GameObject go) {
        if(playingAnim)
        {
            return;
        }
        playingAnim = true;

        // Stretches Y to 1.2 times over 0.125 s and back once, with X doing the same after a 0.075
        // s delay; only the X tween's completion clears playingAnim.
        LeanTween.scaleY(go, go.transform.localScale.y * 1.2f, 0.125f).setLoopPingPong(1);
        LeanTween.scaleX(go, go.transform.localScale.x * 1.2f, 0.125f).setDelay(0.075f).setLoopPingPong(1).setOnComplete(() =>
        {
            playingAnim = false;
            
        });
    }

    /// <summary>
    /// Each half lasts 0.08 s, and callback runs only after both.
    /// </summary>
    public static IEnumerator bounce(SpriteRenderer bounceObject, System.Action callback = null)
    {
        yield return bounceDown(bounceObject);
        yield return bounceUp(bounceObject);

        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Saves the current pose, then lerps to 90% scale over 0.08 s with t = elapsed/0.08 clamped to
    /// 1. startCallback runs before the first frame and callback after the last; a null sprite ends
    /// it without calling either.
    /// </summary>
    public static IEnumerator bounceDown(SpriteRenderer bounceObject, System.Action callback = null, System.Action startCallback = null)
    {
       
        if(bounceObject == null)
        {
            yield break;
        }
        
        Vector3 startPos = bounceObject.transform.localPosition;
        savedPos = startPos;
        Vector3 startScale = bounceObject.transform.localScale;
        savedScale = startScale;
        SavedBouncingObject bounceObjVectors = new SavedBouncingObject();
        bounceObjVectors.SavedPos = savedPos;
        bounceObjVectors.SavedScale = savedScale;

        if(!bouncingObjects.ContainsKey(bounceObject.gameObject))
        {
            bouncingObjects.Add(bounceObject.gameObject, bounceObjVectors);
        }

        var endPos = startPos;
        var endScale = startScale;
        // The pivot passed is the start position itself, so the end position equals the start and
        // only the scale changes, for example from (1,1,1) to (0.9,0.9,0.9).
        CalculateScale(startPos, startScale, startScale * 0.9f, bounceObject.transform.localPosition + new Vector3(0, 0, 0), out endPos, out endScale);

        float lerpTime = 0.08f;
        float currentLerpTime = 0f;
        if (startCallback != null)
        {
            startCallback();
        }
        bool animating = true;
        while (animating)
        {
            currentLerpTime += Time.deltaTime;
            if (currentLerpTime > lerpTime)
            {
                currentLerpTime = lerpTime;
            }

            var t = currentLerpTime / lerpTime;
            Vector3 pos = Vector3.Lerp(startPos, endPos, t);
            bounceObject.transform.localPosition = pos;

            Vector3 scale = Vector3.Lerp(startScale, endScale, t);
            bounceObject.transform.localScale = scale;

            if (t >= 1f)
            {
                animating = false;
            }
            yield return null;
        }

        if (callback != null)
        {
            callback();
        }

    }

    /// <summary>
    /// Lerps from the current pose back to the saved one over 0.08 s. Without a saved pose nothing
    /// moves but callback still runs; a null sprite ends it without calling it.
    /// </summary>
    public static IEnumerator bounceUp(SpriteRenderer bounceObject, System.Action callback = null)
    {
        if (bounceObject == null)
        {
            yield break;
        }

        if(bouncingObjects.ContainsKey(bounceObject.gameObject))
        {
			
            if (bounceObject == null)
            {
                yield break;
            }

            SavedBouncingObject svObject = bouncingObjects[bounceObject.gameObject];
            Vector3 startPos = bounceObject.transform.localPosition;
            Vector3 startScale = bounceObject.transform.localScale;
            
            var endPos = svObject.SavedPos;
            var endScale = svObject.SavedScale;

            float lerpTime = 0.08f;
            float currentLerpTime = 0f;

            bool animating = true;
            while (animating)
            {
                currentLerpTime += Time.deltaTime;
                if (currentLerpTime > lerpTime)
                {
                    currentLerpTime = lerpTime;
                }

                var t = currentLerpTime / lerpTime;
                Vector3 pos = Vector3.Lerp(startPos, endPos, t);
                bounceObject.transform.localPosition = pos;

                Vector3 scale = Vector3.Lerp(startScale, endScale, t);
                bounceObject.transform.localScale = scale;

                if (t >= 1f)
                {
                    animating = false;
                }
                yield return null;
            }
        }

        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Includes go itself and its active descendants.
    /// </summary>
    public static List<SpriteRenderer> BounceObjects(GameObject go)
    {
        List<SpriteRenderer> renderers = new List<SpriteRenderer>();
        var spriteRends = go.GetComponentsInChildren<SpriteRenderer>();
        foreach (var c in spriteRends)
        {
            if (c.tag == "BounceObject")
            {
                renderers.Add(c);
            }
        }

        return renderers;
    }

    /// <summary>
    /// Scales the offset of startPos from pivot by newScale.x / startScale.x, keeping the pivot
    /// fixed and taking its z from startPos so depth stays. For startPos (2,0,0), pivot (0,0,0) and
    /// x scale 1 to 0.9 the position becomes (1.8,0,0). startScale.x must not be zero.
    /// </summary>
    public static void CalculateScale(Vector3 startPos, Vector3 startScale, Vector3 newScale, Vector3 pivot, out Vector3 localPosition, out Vector3 scale)
    {
        pivot.z = startPos.z;

        var localPos = startPos;

        var worldPivotPos = pivot;


        var difference = localPos - worldPivotPos;
        var t = newScale.x / startScale.x;

        var result = difference * t;

        var resultWorldPos = worldPivotPos + result;


        scale = newScale;
        localPosition = resultWorldPos;
    }

    /// <summary>
    /// clearMemory 1 makes deactivated siblings release their textures; other values keep them.
    /// </summary>
    public void ActivateVariant(int clearMemory)
    {
        StartCoroutine(activateVariant(clearMemory));
    }

    public IEnumerator activateVariant(int clearMemory, bool fadingOn = true, bool firstAnimation = false)
    {
        // With nothing to load the variant counts as ready at once and the first-animation flag is
        // turned off, so the wait below cannot hang.
        if (prefabs == null || prefabs.Length == 0)
        {
            prefabReady = true;
            playFirstAnimation = false;
        }

        while (!prefabReady)
        {
            yield return null;
        }

        if (textureSwap)
        {
            targetMaterial.mainTexture = targetTexture;
        }

        if (objectSwap && SpecifiedGameObjects.Length > 0)
        {
            foreach(GameObject item in SpecifiedGameObjects)
            {
                if (usefading && fadingOn && item.GetComponent<AlphaScript>() != null)
                {
                    item.SetActive(true);
                    item.GetComponent<AlphaScript>().Animate(0f, 1, FadingSpeed);
                }
                else
                {
                    item.SetActive(true);
                }
            }
                     
        }

        // Every other child of the parent with a variant ends up inactive: siblings with specified
        // objects hide them, faded ones after FadingSpeed; siblings with an AlphaScript and fading
        // fade as a whole; the rest only fade their prefabs.
        if (inactivateOther)
        {
            foreach (Transform child in transform.parent)
            {
                if (child != this.transform)
                {
                    var hrov = child.GetComponent<HouseRoomObjectVariant>();
                   
                    if (hrov != null)
                    {
                       
                      
                       
                        if (hrov.SpecifiedGameObjects.Length > 0)
                        {
                            
                            if(fadingOn)
                            {
                                // The fade-out is awaited before the sibling is deactivated,
                                // because deactivation runs its OnDisable, which destroys the
                                // instances being faded.
                                yield return FadeOutPrefabs(hrov.prefabs, !hro.enterType);
                            }
                            
                            foreach(GameObject item in hrov.SpecifiedGameObjects)
                            {
                                if (hrov.usefading && fadingOn && item.GetComponent<AlphaScript>() != null)
                                {
                                    item.GetComponent<AlphaScript>().StopAllCoroutines();
                                    item.GetComponent<AlphaScript>().Animate(1f, 0, FadingSpeed);
                                    // The sibling's usefading decides whether to fade, but this
                                    // variant's FadingSpeed sets the time.
                                    StartCoroutine(SetInactiveAfterTime(item, FadingSpeed));
                                }
                                else
                                {
                                    item.SetActive(false);
                                }
                            }

                            if (clearMemory == 1)
                            {
                                hrov.ClearMemory();
                            }
                            hrov.gameObject.SetActive(false);
                        }
                        else if (hrov.usefading && fadingOn && hrov.GetComponent<AlphaScript>() != null)
                        {
                            hrov.GetComponent<AlphaScript>().StopAllCoroutines();
                            hrov.GetComponent<AlphaScript>().Animate(1f, 0, FadingSpeed);

                            if (clearMemory == 1)
                            {
                                hrov.ClearMemory();
                            }
                            // Hidden once faded, as the other branches hide it.
                            StartCoroutine(SetInactiveAfterTime(hrov.gameObject, FadingSpeed));
                        }
                        else
                        {
                            if (fadingOn)
                            {

                                yield return FadeOutPrefabs(hrov.prefabs, !hro.enterType);
                            }

                            if (clearMemory == 1)
                            {
                                hrov.ClearMemory();
                            }
                            hrov.gameObject.SetActive(false);
                        }
                    }
                }
            }
        }

        // Cleared so a later activation waits again until the prefabs report ready or the empty
        // case sets it.
        prefabReady = false;
    }

    /// <summary>
    /// Starts every prefab's fade at once, in order of fadeTime, and waits only on the callback of
    /// the last, which has the longest fadeTime. With simultaneous set, the flag is cleared right
    /// after starting, so the coroutine ends without waiting; an empty array also returns at once.
    /// </summary>
    public IEnumerator FadeOutPrefabs(HouseRoomObjectPrefab[] prefabArray, bool simultaneous)
    {
        var fading = false;
        var sortedPrefabs = new List<HouseRoomObjectPrefab>(prefabArray);
        sortedPrefabs = sortedPrefabs.OrderBy(x => x.fadeTime).ToList();

        for (int i = 0; i < sortedPrefabs.Count; i++)
        {
            if (i == sortedPrefabs.Count - 1)
            {
                if (simultaneous)
                {
                    fading = true;
                    sortedPrefabs[i].FadePrefab(1f, 0f, null);
                    fading = false;
                }
                else
                {
                    fading = true;
                    sortedPrefabs[i].FadePrefab(1f, 0f, () =>
                    {
                        fading = false;
                    });
                }
            }
            else
            {
                fading = true;
                sortedPrefabs[i].FadePrefab(1f, 0f);
            }
        }

        while (fading)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Deactivates item after yielding whatever Yielders.Get returns for time.
    /// </summary>
    public IEnumerator SetInactiveAfterTime(GameObject item, float time)
    {
        yield return Yielders.Get(time);
        item.SetActive(false);
    }
}
