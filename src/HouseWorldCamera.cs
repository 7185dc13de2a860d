/*
 * Turns left-button presses into taps and long presses on house room objects. Each frame Update
 * advances the press throttle and hold timer, bails out when clicks are disabled or the pointer is
 * over UI, fires a long press once the hold passes holdTime, and cancels a press whose pointer has
 * drifted too far. ClickDown and ClickUp resolve the target the same way, preferring a 2D path
 * sprite in front of an isometric hit, and share hro, delta, time and holding with Update and
 * CancelClick.
 */
using System.Collections.Generic;
using UnityEngine;
using IsoTools;
using UnityEngine.UI;
using IsoTools.Physics;

public class HouseWorldCamera : MonoBehaviour {

    private static IsoRaycastHit[] raycastBuffer = new IsoRaycastHit[16];
    [SerializeField]
    public HouseCameraMovement movement;
    [SerializeField]
    public HouseHandler handler;
    /// <summary>
    /// Set by each Awake, so the last camera to wake is the one reachable here.
    /// </summary>
    public static HouseWorldCamera instance = null;
    public void Awake() {
        instance = this;
    }
    [HideInInspector]
    public Camera cam;
    private int layerMask;
    private int fingerID = -1;


    /// <summary>
    /// A press is accepted only when count exceeds delay; count grows by frame time and resets on
    /// each accepted press, so accepted presses are at least one second apart.
    /// </summary>
    private float delay = 1f;
    private float count = 1f;
    /// <summary>
    /// Seconds a press must be held before Update fires a long press.
    /// </summary>
    private float holdTime = .75f;
    private float time;

    private bool holding;
    public static bool CAN_CLICK = true;

    //holding
    private HouseRoomObject hro;
    private GameObject holdObject;
    /// <summary>
    /// Sum, per frame, of the pointer's world distance from the press point; above 5 the press is
    /// cancelled, and above 2.5 a tap or long press is refused.
    /// </summary>
    private float delta;
    private Vector3 mousePos = Vector3.zero;
    private Vector3 initMousePos = Vector3.zero;


    private Coroutine clickDownRoutine;
    private Coroutine clickUpRoutine;
    private Vector2 screenSize = new Vector2(0, 0);

    private void Start() {
        cam = GetComponent<Camera>();
        layerMask = LayerMask.GetMask("Default");
        CAN_CLICK = true;


        screenSize.x = Screen.width;
        screenSize.y = Screen.height;
        // Screen.width and Screen.height address the top-right corner, so this holds that corner's
        // world position.
        screenSize = cam.ScreenToWorldPoint(screenSize);

        fingerID = 0;


    }

    private void Update() {

        count += Time.deltaTime;
        count = Mathf.Clamp(count, 0f, 2f);

        // hold time stuff
        if (holding) {
            time += Time.deltaTime;
        }


        // turn off input; due to popups
        if (!CAN_CLICK) {
            CancelClick();
            return;
        }


        // UI has priority
        if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(fingerID)) {
            CancelClick();
            return;
        }


        // check hold time
        if (time > holdTime) {
            // Long press: timing restarts and hro is cleared after LongClick, so the later drift
            // check and ClickUp leave it alone.
            holding = false;
            time = 0f;

            if (delta > 2.5f) {
                CancelClick();
                return;
            }

            if (hro != null) {
                HouseRoomObjectVariant relFix = hro.ActiveVariant;
                if (relFix != null) {
                    relFix.EndBounce();
                }
                hro.LongClick(holdObject);
                hro = null;
            }
        }


        //mouse moved; stop click
        if (hro != null) {
            Vector3 newPos = cam.ScreenToWorldPoint(Input.mousePosition);
            // Distance is measured from the press point, not the previous frame, so a pointer
            // resting 0.1 units away adds 0.1 every frame and cancels after just over 50 frames.
            float off = Vector3.Distance(newPos, initMousePos);

            delta += off;
            if (delta > 5f) {
                CancelClick();
                return;
            }
        } else {
            delta = 0f;
        }



        if (Input.GetMouseButtonDown(0)) {
            ClickDown();
        }
        if (Input.GetMouseButtonUp(0)) {
            ClickUp();
        }


    }

    /// <summary>
    /// Ends any bounce, drops the target and hides the hold indicator; holding and time are left as
    /// they are.
    /// </summary>
    public void CancelClick() {

        if (hro != null) {
            HouseRoomObjectVariant relFix = hro.ActiveVariant;
            if (relFix != null) {
                relFix.EndBounce();
            }
        }

        hro = null;
        delta = 0f;
        ClickLoader.Remove();
    }


    public void ClickDown() {

        if (Input.GetMouseButtonDown(0)) {
            // Presses are ignored while a non-idle task chain runs.
            if (WorldEmmaTaskChain.IsRunningTaskchain() && !WorldEmmaTaskChain.ActiveTaskChain.IsIdleChain) {
                return;
            }



            if (count > delay) {
                holding = true;
                count = 0f;

                SpriteRenderer pathRenderer = Raycast();


                initMousePos = cam.ScreenToWorldPoint(Input.mousePosition);
                IsoRaycastHit hit;

                HouseRoomObject newHro = null;
                if (IsoRaycast(out hit)) {
                    holdObject = hit.collider.gameObject;
                    newHro = FindHouseRoomObject(hit.collider.gameObject);
                    hro = newHro;
                }

                HouseRoomObjectRelative pathHRO = null;
                //check if SpriteRenderer exists where it is on top of Isometric.....
                //if mouse position is higher than Collider, do the path thing.
                if (pathRenderer != null) {
                    // The path sprite wins when nothing isometric was hit or it sits nearer the
                    // camera, that is at lower z, than the hit collider.
                    bool higher = true;
                    if (hit.collider != null) {
                        higher = pathRenderer.transform.position.z < hit.collider.transform.position.z;
                    }

                    if (higher) {
                        pathHRO = pathRenderer.GetComponent<HouseRoomObjectRelative>();
                        hro = pathHRO.HouseRoomObjectParent;

                        newHro = hro;
                        holdObject = hro.gameObject;
                    }

                }


                if (newHro == null) {
                    hro = null;
                    return;
                }


                HouseRoomObjectVariant variant = hro.ActiveVariant;



                if (pathHRO != null && variant != null) {
                    variant.relative = pathHRO;
                }

                if (variant != null) {
                    variant.StartBounce();
                }

                // Home items and enter-type objects get no long press; the hold indicator shows
                // only for clickable objects still in hold mode.
                if (newHro.SelectedType == HouseRoomObjectType.HOMEITEM) {
                    holding = false;
                }

                if (newHro.enterType) {
                    holding = false;
                }

                if (holding && newHro.IsClickable()) {
                    ClickLoader.Show(holdTime);
                }
            } else {
                hro = null;
            }

        }
    }

    /// <summary>
    /// Resolves the release target like ClickDown and taps it only if the press survived without a
    /// long press or cancel.
    /// </summary>
    public void ClickUp() {
        holding = false;
        ClickLoader.Remove();
        time = 0f;

        if (hro != null && Input.GetMouseButtonUp(0)) {


            SpriteRenderer pathRenderer = Raycast();
            IsoRaycastHit hit;

            HouseRoomObject newHro = null;

            GameObject holdThing = null;
            initMousePos = cam.ScreenToWorldPoint(Input.mousePosition);
            if (IsoRaycast(out hit)) {
                holdThing = hit.collider.gameObject;
                newHro = FindHouseRoomObject(hit.collider.gameObject);

                if (newHro == null) {
                    return;
                }
            }

            if (pathRenderer != null) {
                bool higher = true;
                if (hit.collider != null) {
                    higher = pathRenderer.transform.position.z < hit.collider.transform.position.z;
                }

                if (higher) {
                    HouseRoomObjectRelative newHLC = pathRenderer.GetComponent<HouseRoomObjectRelative>();
                    newHro = newHLC.HouseRoomObjectParent;
                }
            }




            if (newHro == null) {
                hro = null;
                return;
            }


            if (delta > 2.5f) {
                CancelClick();
                return;
            }


            // The tap fires only if the release resolves to an item with the same ItemId as the
            // press target, which hro still holds.
            if (newHro.ItemId == hro.ItemId) {
                // The result callback is empty, so the tap's outcome is not acted on here.
                newHro.Click(holdThing, (success) => {

                });
                HouseRoomObjectVariant variant = newHro.ActiveVariant;
                // Objects without an active variant get a one-off bounce instead.
                if (variant != null) {
                    variant.EndBounce();
                }
                else {
                    newHro.SimpleBounce();
                }
                hro = null;
            } else {
                hro = null;
            }
        }
    }
    /// <summary>
    /// Picks the nearest sprite among 2D colliders under the pointer: all overlaps are collected,
    /// those with a SpriteRenderer kept, and the lowest z wins; null when none qualifies.
    /// </summary>
    public SpriteRenderer Raycast() {





        Vector3 sp = Input.mousePosition;
        // ScreenToWorldPoint reads z as the distance in front of the camera used for the
        // conversion.
        sp.z = 5f;
        Vector2 mp = cam.ScreenToWorldPoint(sp);
        Collider2D[] cols = Physics2D.OverlapPointAll(mp);


        List<SpriteRenderer> spriteRenderers = new List<SpriteRenderer>();
        if (cols.Length > 0) {
            foreach (Collider2D col in cols) {
                SpriteRenderer sr = col.gameObject.GetComponent<SpriteRenderer>();
                if (sr != null) {
                    spriteRenderers.Add(sr);
                }

            }
        }

        float closest = 500f;
        SpriteRenderer holdR = null;
        foreach (SpriteRenderer sr in spriteRenderers) {

            if (sr.transform.position.z < closest) {
                closest = sr.transform.position.z;
                holdR = sr;
            }
        }


        return holdR;
    }

    /// <summary>
    /// Casts from the isometric camera through the mouse's isometric position in world 0, with no
    /// distance limit, on the default layers.
    /// </summary>
    public bool IsoRaycast(out IsoRaycastHit hit) {
        var world = IsoWorld.GetWorld(0);

        var isoMouse = world.MouseIsoPosition();
        var iso = world.RayFromIsoCameraToIsoPoint(isoMouse);
        if (IsoPhysics.Raycast(iso, out hit, Mathf.Infinity, UnityEngine.Physics.DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal)) {

            return true;
        }

        return false;
    }

    public Vector2 WorldScreenSize {
        get {
            return screenSize;
        }
    }

    /// <summary>
    /// Walks up from go through its parents and returns the first HouseRoomObject found, or null at
    /// the root, so a hit on any child collider resolves to its owning object.
    /// </summary>
    private HouseRoomObject FindHouseRoomObject(GameObject go) {
        HouseRoomObject hro = go.GetComponent<HouseRoomObject>();
        if (hro == null) {
            if (go.transform.parent == null) {
                return null;
            } else {
                return FindHouseRoomObject(go.transform.parent.gameObject);
            }
        } else {
            return hro;
        }
    }

}
