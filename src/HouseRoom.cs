/*
 * Runs a room that starts locked and can be unlocked either instantly or through a timed sequence.
 * Awake puts up the locked visuals, and Start registers the room with HouseHandler and points each
 * child waypoint back at it. DoAnimateUnlock first brings the shared roof controller in line with
 * this room's RoofOn. When the lock, fade and particle objects are all assigned, it plays a lock
 * animation with camera focus, particles and sound, then fades out the locking parts. It hands
 * control back through the callback only after the camera returns to Emma; otherwise it unlocks at
 * once.
 */
using UnityEngine;
using System.Collections;
using System;
using PolyNav;
using IsoTools;

public class HouseRoom : MonoBehaviour
{
  /// <summary>
  /// Filled in Start from waypointsParent's children, so Waypoints() returns null if it is called
  /// before Start has run.
  /// </summary>
  private HouseRoomWaypoint[] waypoints;
	public GameObject[] parts;

  public bool UnlocksFromTaskChain;
  public bool Unlocked;
  public bool RoofOn;
  public ClickableStates ClickableWhen;

  public GameObject waypointsParent;
  public GameObject UnlockParent;
  public GameObject RoomRoofLock;
  public GameObject RoomRoofFade;
  public ParticleSystem RoomUnlockParticleSystem;
  public GameObject[] unlockedParts;
  /// <summary>
  /// Seconds used both for the alpha fade and for the delay before a faded part is deactivated, so
  /// the part disappears as its alpha reaches 0.
  /// </summary>
  float fadingTime = 0.8f;

  public void Awake()
  {
    // Runs before Start, so the locked-state parts are visible from the first frame.
    LockRoom();
  }

  void Start()
  {
    // The lock icon stays hidden until an animated unlock turns it on.
    if(RoomRoofLock != null) RoomRoofLock.SetActive(false);
    HouseHandler.instance.AddRoomToList(this);

    waypoints = waypointsParent.GetComponentsInChildren<HouseRoomWaypoint>();
    foreach(var waypoint in waypoints)
    {
      waypoint.room = this;
    }
  }

  public HouseRoomWaypoint[] Waypoints()
  {
    return waypoints;
  }

	public void UnlockRoomWithAnimation(Action callback)
	{
		StartCoroutine(DoAnimateUnlock(callback));
	}

  public IEnumerator DoAnimateUnlock(Action callback)
  {
    // ChangeRoof pushes this room's RoofOn to the shared controller, and the 0.2 s wait lets that
    // roof change begin before the camera moves.
    if(RoofOn != HouseRoofController.Instance.RoofOn)
    {
      ChangeRoof(true);
      yield return Yielders.Get(0.2f);
    }

    // The animated path needs all three objects; missing any one falls through to the instant
    // unlock below.
    if (RoomRoofLock != null && RoomRoofFade != null && RoomUnlockParticleSystem != null)
    {
      // An already unlocked room skips the lock animation but still fades, stops particles and
      // refocuses before calling back.
      if (!Unlocked)
      {
        RoomRoofLock.SetActive(true);
        HouseWorldCamera.instance.movement.FocusOnPoint(RoomRoofLock.transform.position, () => {},
          HouseWorldCamera.instance.movement.defaultZoom, 1.0f);
        RoomRoofLock.GetComponent<Animator>().SetTrigger("Unlock");
        yield return Yielders.Get(1.0f);
        RoomUnlockParticleSystem.Play();
        AudioHandler.Instance.PlayRoomUnlockSound();
        // Sequence: trigger, then 1 s, particles and sound, 3 s, fade, 1 s, then particles stop
        // and the camera returns.
        yield return Yielders.Get(3.0f);
      }

      UnlockRoom(true);

      yield return Yielders.Get(1.0f);
      RoomUnlockParticleSystem.Stop();
      HouseWorldCamera.instance.movement.FocusOnEmma(() => {
        callback();
      });
    }
    else
    {
      UnlockRoom();
      callback();
    }
  }

  public void UnlockRoom(bool withFading = false)
  {
    foreach(var go in unlockedParts)
    {
      // Parts without an AlphaScript are hidden at once even when fading is requested.
      if(withFading && go.GetComponent<AlphaScript>() != null)
      {
        var alpha = go.GetComponent<AlphaScript>();
        alpha.Animate(alpha.alpha, 0, fadingTime);
        StartCoroutine(SetInactiveAfterTime(go, fadingTime));
      }
      else
      {
        go.SetActive(false);
      }
    }

    if (RoomRoofFade != null)
    {
      AlphaScript RoomRoofFaderAlpha = RoomRoofFade.GetComponent<AlphaScript>();
      if (withFading)
      {
        RoomRoofFaderAlpha.Animate(RoomRoofFaderAlpha.alpha, 0, fadingTime);
      }
      else
      {
        RoomRoofFade.SetActive(false);
      }
    }

    // Set immediately, while any fades are still running.
    Unlocked = true;
  }

  public void LockRoom(bool withFading = false)
  {
    if (UnlockParent != null)
    {
      UnlockParent.SetActive(true);
    }

    foreach(var go in unlockedParts)
    {
      go.SetActive(true);
    }

    if (RoomRoofFade != null)
    {
      RoomRoofFade.SetActive(true);
    }
  }

  /// <summary>
  /// Shows or hides the global roof according to this room's RoofOn, not the controller's current
  /// state.
  /// </summary>
  public void ChangeRoof(bool withFading = false)
  {
    if (RoofOn)
    {
      HouseRoofController.Instance.ActivateRoof(withFading);
    }
    else
    {
      HouseRoofController.Instance.InactivateRoof(withFading);
    }
  }

  public IEnumerator SetInactiveAfterTime(GameObject item, float time)
  {
    yield return Yielders.Get(time);
    item.SetActive(false);
  }
}
