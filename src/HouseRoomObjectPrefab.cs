/*
 * Loads named prefabs from the "assets/prefabs" asset bundle, places instances of them under a
 * parent and fades their sprites in, then destroys them again on unload. Load starts a coroutine
 * that fetches each name in turn through the static LoadPrefab, which can also count, in a map
 * shared by every instance, how many loaded names use each sprite texture. ClearMemory lowers
 * those counts for this component's names and releases a texture once its count reaches zero.
 * FadePrefab fades the sprites of every instance and reports completion through one callback, and
 * IsVisible tests an instance against the camera's view rectangle.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using AssetBundles;

public class HouseRoomObjectPrefab : MonoBehaviour
{
    public string[] prefabsToLoad;
    public Transform parent;
    public bool testMemoryStuff;

    /// <summary>
    /// Instances created by load; Unload and EditorUnload destroy them and empty the list.
    /// </summary>
    private List<GameObject> instantiatedPrefabs = new List<GameObject>();

    /// <summary>
    /// Shared by all instances and keyed by sprite texture, so prefabs whose first sprite uses the
    /// same texture add to one count: names "a" and "b" on one texture give uses 2, and clearing
    /// "a" leaves the texture loaded with uses 1.
    /// </summary>
    private static Dictionary<UnityEngine.Object, MemoryObject> memoryMap = new Dictionary<UnityEngine.Object, MemoryObject>();

    [Space(10)]
    public bool fade = true;
    [ConditionalHide("fade", true)]
    public float fadeTime = 0.2f;
    private bool lastIsVisibleValue = true;
    private List<Bounds> bounds = new List<Bounds>();

    /// <summary>
    /// Flattens both positions to z 0, grows a 1x1x1 box at the object's position to cover all its
    /// child sprites, and intersects it with the camera's view box. That box is 2*orthographicSize
    /// high and that times the screen aspect wide: orthographicSize 5 on a 1920x1080 screen gives
    /// about 17.8 by 10 around the camera. Each call also appends the object's box to bounds for
    /// the gizmo drawing.
    /// </summary>
    private bool IsVisible(GameObject go)
    {
        var retVal = false;

        var cameraPos = HouseWorldCamera.instance.transform.position;
        cameraPos.z = 0;
        var prefabPos = go.transform.position;
        prefabPos.z = 0;
        var sprites = go.GetComponentsInChildren<SpriteRenderer>();
        Bounds prefabBounds = new Bounds(prefabPos, Vector3.one);

        foreach (SpriteRenderer sr in sprites)
        {
            prefabBounds.Encapsulate(sr.bounds);
        }

        bounds.Add(prefabBounds);

        var cam = HouseWorldCamera.instance.cam;
        float height = cam.orthographicSize;
        float width = height * Screen.width / Screen.height;
        var cameraBounds = new Bounds(cameraPos, new Vector3(width * 2, height * 2, 1));

        retVal = prefabBounds.Intersects(cameraBounds);

        return retVal;
    }

    /// <summary>
    /// Draws each box recorded by IsVisible as a white wire cube while the object is selected in
    /// the editor.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        foreach (var item in bounds)
        {
            var boundA = item;
            var center = boundA.center;
            var size = boundA.size;
            Gizmos.color = Color.white;
            Gizmos.DrawWireCube(center, size);
        }
    }

    /// <summary>
    /// Returns at once; callback runs only after every name in prefabsToLoad has been tried,
    /// including names that failed to load.
    /// </summary>
    public void Load(System.Action callback)
    {
        StartCoroutine(load(callback));
    }

    private IEnumerator load(System.Action callback)
    {
        if (parent == null)
        {
            parent = this.transform;
        }
            HouseRoomObject hro = GetComponentInParent<HouseRoomObject>();
            int loadCount = prefabsToLoad.Length;
            for (int i = 0; i < loadCount; i++)
            {
                // Each yield waits for one load to finish, so prefabs are fetched one after
                // another and instantiated in array order; passing true counts their texture in
                // memoryMap.
                yield return LoadPrefab(prefabsToLoad[i], (prefab) =>
                {
                    GameObject prefabGameObject = (GameObject)GameObject.Instantiate(prefab, parent);
                    // The spine child survives only while the shared playFirstAnimation flag is on
                    // and the room object has not seen its first animation; otherwise the flag is
                    // turned off for everyone, the spine child is destroyed even if inactive, and
                    // hasSpine is set on the variant found from here upward.
                    if (hro.seenFirstAnimation || !HouseRoomObjectVariant.playFirstAnimation)
                    {
                        HouseRoomObjectVariant.playFirstAnimation = false;
                        var spine = prefabGameObject.GetComponentInChildren<SpineObject>(true);
                        if (spine != null)
                        {
                            GetComponentInParent<HouseRoomObjectVariant>().hasSpine = true;
                            GameObject.Destroy(spine.gameObject);
                        }
                    }

                    // Activated explicitly, so a prefab saved inactive still shows.
                    prefabGameObject.SetActive(true);
                    instantiatedPrefabs.Add(prefabGameObject);

                    if (fade)
                    {
                        var allSpriteRenderers = prefabGameObject.GetComponentsInChildren<SpriteRenderer>();
                        foreach (var curSpriteRenderer in allSpriteRenderers)
                        {
                            StartCoroutine(FadeSprite(curSpriteRenderer, 0f, 1f, null));
                        }
                    }

                    // Gives a relative marker on the instance's root a link back to the owning
                    // room object.
                    HouseRoomObjectRelative relative = prefabGameObject.GetComponent<HouseRoomObjectRelative>();
                    if (relative != null)
                    {
                        relative.HouseRoomObjectParent = hro;
                    }
                }, true);
            }

        callback();
    }

    /// <summary>
    /// With fading off, or nothing instantiated to fade, the callback still runs right away, so
    /// callers waiting on it are not left hanging.
    /// </summary>
    public void FadePrefab(float from, float to, System.Action callback = null)
    {
        if (!fade)
        {
            if (callback != null)
            {
                callback();
                return;
            }

            return;
        }

        var spriteRenderers = new List<SpriteRenderer>();
        foreach (var instantiatedObject in GetInstantiatedObjects())
        {
            // Every SpriteRenderer of each instance is faded, as load fades them all in. The
            // callback is tied to the last one, which fades over the same fadeTime as the rest.
            spriteRenderers.AddRange(instantiatedObject.GetComponentsInChildren<SpriteRenderer>());
        }

        if (spriteRenderers.Count == 0 && callback != null)
        {
            callback();
        }

        for (int i = 0; i < spriteRenderers.Count; i++)
        {
            if (i == spriteRenderers.Count - 1)
            {
                StartCoroutine(FadeSprite(spriteRenderers[i], from, to, callback));
            }
            else
            {
                StartCoroutine(FadeSprite(spriteRenderers[i], from, to, null));
            }

        }
    }

    /// <summary>
    /// Each frame sets alpha to Lerp(from, to, t) with t = elapsed/fadeTime clamped to 1, keeping
    /// the colour channels the renderer had at the start. With fadeTime 0.2 and 0.05 s frames t
    /// goes 0.25, 0.5, 0.75, 1, and the callback runs on the frame after alpha reaches to.
    /// </summary>
    public IEnumerator FadeSprite(SpriteRenderer spriteRenderer, float from, float to, System.Action callback)
    {
        Color colAlpha = spriteRenderer.color;
        colAlpha.a = from;
        float lerpTime = fadeTime;
        float currentLerp = 0f;
        float t = 0f;

        while (t < 1f)
        {
            currentLerp += Time.deltaTime;
            t = currentLerp / lerpTime;
            if (t > 1f)
            {
                t = 1f;
            }

            // set alpha val
            var val = Mathf.Lerp(from, to, t);
            colAlpha.a = val;
            spriteRenderer.color = colAlpha;
            yield return null;
        }

        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Waits for the bundle load, then hands the prefab asset itself, not an instance, to callback
    /// before resetting the operation. A missing asset only logs, and callback is then never
    /// called. With addToMap set, the texture of the first SpriteRenderer found in the prefab gets
    /// its count raised, or a new entry with uses 1; prefabs without a sprite are not counted.
    /// </summary>
    public static IEnumerator LoadPrefab(string name, System.Action<GameObject> callback, bool addToMap = false)
    {
        AssetBundleLoadAssetOperation loadAsset = AssetBundleManager.LoadAssetAsync("assets/prefabs", name, typeof(GameObject), true);
        yield return loadAsset;

        if (loadAsset != null)
        {
            GameObject objectPrefab = loadAsset.GetAsset<GameObject>();
            if (objectPrefab != null)
            {
                UnityEngine.Object spriteTexture = null;
                var firstSpriteRenderer = objectPrefab.GetComponentInChildren<SpriteRenderer>();
                if (firstSpriteRenderer != null && firstSpriteRenderer.sprite != null)
                {
                    spriteTexture = firstSpriteRenderer.sprite.texture;
                }
                if (addToMap && spriteTexture != null)
                {

                    if (!memoryMap.ContainsKey(spriteTexture))
                    {
                        MemoryObject newObject = new MemoryObject();
                        newObject.objectNames.Add(name);
                        newObject.uses = 1;
                        newObject.memoryObject = spriteTexture;
                        memoryMap.Add(spriteTexture, newObject);
                    }
                    else
                    {
                        memoryMap[spriteTexture].objectNames.Add(name);
                        memoryMap[spriteTexture].uses++;
                    }
                }

                callback(objectPrefab);

                loadAsset.Reset();
            }
            else
            {
                Debug.Log("No prefab asset with name: " + name);
            }
        }
        else
        {
            Debug.Log("No prefab asset with name: " + name);
            yield break;
        }
    }

    /// <summary>
    /// Loads only the first name, without counting it in memoryMap, and passes the asset itself;
    /// prefabsToLoad needs at least one entry.
    /// </summary>
    public IEnumerator GetPrefabObject(System.Action<GameObject> callback)
    {
        yield return LoadPrefab(prefabsToLoad[0], (go) =>
        {
            callback(go);
        });

    }

    /// <summary>
    /// Destroy removes the objects at the end of the frame; entries already destroyed compare equal
    /// to null and are skipped.
    /// </summary>
    public void Unload()
    {
        for (int i = 0; i < instantiatedPrefabs.Count; i++)
        {
            var gameObject = instantiatedPrefabs[i];
            if (gameObject != null)
            {
                GameObject.Destroy(gameObject);
            }
        }

        instantiatedPrefabs.Clear();
    }

    /// <summary>
    /// Like Unload, but DestroyImmediate removes the objects at once instead of at the end of the
    /// frame.
    /// </summary>
    public void EditorUnload()
    {
        for (int i = 0; i < instantiatedPrefabs.Count; i++)
        {
            var gameObject = instantiatedPrefabs[i];
            if (gameObject != null)
            {
                GameObject.DestroyImmediate(gameObject, false);
            }
        }

        instantiatedPrefabs.Clear();
    }

    /// <summary>
    /// For each entry, every name of this component that ContainsName reports lowers uses by one
    /// and drops that name; entries at zero or below have their texture released with
    /// Resources.UnloadAsset and leave the map.
    /// </summary>
    public void ClearMemory()
    {
        List<MemoryObject> toRemove = new List<MemoryObject>();
        foreach (MemoryObject obj in memoryMap.Values)
        {
            foreach (string curName in prefabsToLoad)
            {
                if (obj.ContainsName(curName))
                {
                    obj.uses--;
                    obj.objectNames.Remove(curName);
                    if (obj.uses <= 0)
                    {
                        toRemove.Add(obj);
                    }
                }
            }
        }

        // Removal happens only here because removing from memoryMap while enumerating its Values
        // would throw.
        foreach (MemoryObject removableObject in toRemove)
        {
            Resources.UnloadAsset(removableObject.memoryObject);
            memoryMap.Remove(removableObject.memoryObject);
        }

        toRemove.Clear();
    }

    public void MakeEditorActive()
    {
    }

    public void MakeEditorInActive()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns the live list, so later loads and unloads change what the caller holds.
    /// </summary>
    public List<GameObject> GetInstantiatedObjects()
    {
        return instantiatedPrefabs;
    }

    /// <summary>
    /// Unity calls this when the component is added or reset in the inspector. It names the single
    /// prefab from the room's first letter, the room object's name and this object's name plus
    /// "_0", lowercased: room "Kitchen", object "Table", this object "Wood" give "k_table_wood_0".
    /// The room name must not be empty; without a room object the entry stays null.
    /// </summary>
    public void Reset()
    {
        parent = this.transform;
        HouseRoomObject hro = GetComponentInParent<HouseRoomObject>();
        prefabsToLoad = new string[1];
        if (hro != null)
        {
            string nameChange = hro.ParentHouseRoom.name.Substring(0, 1) + "_";
            nameChange += hro.name + "_" + gameObject.name + "_" + "0";
            prefabsToLoad[0] = nameChange.ToLower();
        }
    }
}

/// <summary>
/// Set by load on an instance's root so the instance knows its room object.
/// </summary>
public class HouseRoomObjectRelative : MonoBehaviour
{
    public HouseRoomObject HouseRoomObjectParent;
}
