using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using IsoTools;
using PolyNav;
using UnityEngine;

public class HouseRoomObject : MonoBehaviour
{
  /// <summary>
  /// Each value, cast to int, is a child index: Default is 0 and THIRD is 3.
  /// </summary>
  public enum Type
  {
    Default,
    FIRST,
    SECOND,
    THIRD
  }

  public HouseRoom ParentHouseRoom;
  public bool ForceEmmaStartPosition;
  /// <summary>
  /// When non-empty, MoveEmmaToObject fires this trigger instead of the look-direction triggers.
  /// </summary>
  [ConditionalHide("ForceEmmaStartPosition", true)] public string EmmasDefaultIdle;
  public string ItemId;
  public DayOrNight DayTimeWhenActive;
  public Transform CustomObjectPosition;
  public Transform CustomLookAtPosition;
  public LookDirections CustomLookDirection;
  public bool shouldUnlockRoom;
  [ConditionalHide("shouldUnlockRoom", true)] public bool unlockWithAnimation = true;
  [ConditionalHide("shouldUnlockRoom", true)] public HouseRoom roomToUnlock;
  public HouseRoomObject.Type SelectedType;
  public bool showSelectionPopup;
  [ConditionalHide("showSelectionPopup", true)] public GameObject objectType1;
  [ConditionalHide("showSelectionPopup", true)] public GameObject objectType2;
  [ConditionalHide("showSelectionPopup", true)] public GameObject objectType3;
  public GameObject[] extraObjectTypes;
  [Tooltip("If true it instantly switches type when spending star. If false you have to manually do it.")]
  public bool autoSwitchTypeFromTodo = true;
  public bool enterType;
  /// <summary>
  /// The type passed both to item.Complete and to switchToType on the enterType path of SpendStar.
  /// </summary>
  [ConditionalHide("enterType", true)] public int selectType;
  public bool useSpecificZoomObject;
  [ConditionalHide("useSpecificZoomObject", true)] public GameObject specificZoomObject;
  public bool showObjectsOnlyWhenActive;
  [ConditionalHide("showObjectsOnlyWhenActive", true)] public GameObject[] activeObjects;
  public bool ShouldBounce = true;
  public bool seenFirstAnimation;
  public bool dummyObject;
  public bool useWhenIdleWalking =  true;
  public bool isI2Category;
  /// <summary>
  /// For dummy objects, Click reads this as a term key, or as a category name when isI2Category is
  /// set.
  /// </summary>
  [ConditionalHide("dummyObject", true),]public string specificI2Text = string.Empty;

  void Awake()
  {
    HideActiveObjects();
    var defaultGo = transform.Find("Default");
    if (defaultGo != null)
      defaultGo.gameObject.SetActive(false);
    if (objectType1 != null)
      objectType1.SetActive(false);
    if (objectType2 != null)
      objectType2.SetActive(false);
    if (objectType3 != null)
      objectType3.SetActive(false);
  }

  public void SetUpDefault()
  {
    // Dummy objects have no variants, so every variant-switching method returns early for them.
    if (dummyObject)
      return;

    Transform defaultGO = transform.Find("Default");
    if (defaultGO != null)
    {
      HouseRoomObjectVariant variant = defaultGO.GetComponent<HouseRoomObjectVariant>();
      if (variant != null)
      {
        variant.gameObject.SetActive(true);
        StartCoroutine(variant.activateVariant(0));
      }
    }
  }

  public void SwitchToTypeThroughTaskChain(int type)
  {
    if (dummyObject)
      return;
    // switchToType also rebuilds the map when it finishes, because fromManager defaults to false,
    // so the map is generated both here and after activation.
    StartCoroutine(switchToType(type, 1));

    if(PolyNav2D.current != null)
      PolyNav2D.current.GenerateMap();
  }

  public IEnumerator switchToType(int type, int clearMemory, bool shouldBounce = false, bool withFading = true, bool fromManager = false)
  {
    if (dummyObject)
      yield break;
    
    var intType = type;
    // SelectedType is updated before the child is looked up, so it changes even when the variant
    // script turns out to be missing.
    SelectedType = (Type) intType;
    var child = transform.GetChild(intType);
    var variant = child.GetComponent<HouseRoomObjectVariant>();
    if (variant == null)
    {
      Debug.LogError("Error on" + child.name + "Missing variant script", child);
      yield break;
    }
    if (child.gameObject.activeInHierarchy == true)
      variant.prefabReady = true;

    // With the shared first-animation flag set, a spine variant is switched off first, so the
    // SetActive(true) below enables it again from an inactive state.
    if (HouseRoomObjectVariant.playFirstAnimation && clearMemory == 1 && variant.hasSpine)
    {
      child.gameObject.SetActive(false);
      variant.prefabReady = false;
    }
    
    child.gameObject.SetActive(true);
    // Waits for the variant's activation coroutine to finish before fading in and bouncing.
    yield return variant.activateVariant(clearMemory, withFading, false);

    if(withFading && (child.gameObject.GetComponent<AlphaScript>() != null))
    {
      float duration = variant.FadingSpeed;
      child.gameObject.GetComponent<AlphaScript>().Animate(0, 1, duration);
    }

    // The bounce needs both the argument and this object's ShouldBounce, and it is skipped while
    // the variant plays an animation.
    if (shouldBounce && ShouldBounce && variant.playingAnim == false)
    {
      variant.Bounce();
    }

    // Callers passing fromManager true skip the iso reload and nav map rebuild here.
    if (!fromManager)
    {
      IsoWorld.GetWorld(0).Reload();
      PolyNav2D.current.GenerateMap(false);
    }
  }

  public void SwitchType()
  {
    if (dummyObject)
      return;
    var type = (int) SelectedType;
    // Cycles the index: FIRST (1) becomes 2, and THIRD (3) becomes 4, which wraps to Default (0).
    type++;
    if (type > 3)
      type = 0;

    SelectedType = (Type) type;
    // Unlike switchToType, this does no fading, bounce or map rebuild.
    transform.GetChild(type).GetComponent<HouseRoomObjectVariant>().ActivateVariant(0);
  }

  public HouseRoomObjectVariant ActiveVariant
  {
    get
    {
      var activeObject = transform.GetChild((int) SelectedType);
      if (activeObject == null)
        return null;
      return activeObject.GetComponent<HouseRoomObjectVariant>();
    }
  }

  public void SpendStar(UserMetaGameTodoItem item)
  {
    SpendStar(item, () => { });
  }

  public void SpendStar(UserMetaGameTodoItem item, Action completed)
  {
    if (dummyObject)
      return;

    MoveEmmaToObject();

    // The continuation runs after idle chains are stopped; with neither showSelectionPopup nor
    // enterType set, it does nothing and completed is not invoked.
    WorldEmmaTaskChain.CheckAndStopIdleChains(() =>
    {
      if (showSelectionPopup)
      {
        // completed fires before the popup opens; this popup offers only the three type objects,
        // not extraObjectTypes.
        completed();
        PopupHandler.Instance.ShowObjectTypePopup(this, item, new GameObject[] { objectType1, objectType2, objectType3 });
      }
      else if (enterType)
      {
        item.Complete(selectType, 0, (UserMetaGameCompleteTodoResultType callback) =>
        {
          HouseRoomObjectVariant.playFirstAnimation = true;
          var task = WorldEmmaTaskChain.GetTaskChain(item.TaskId, null);
          if (task != null)
          {
            task.Execute(HouseHandler.instance.worldEmma, null, null, PreOrPostTask.Post);
          }
          completed();
          if (autoSwitchTypeFromTodo)
          {
            StartCoroutine(switchToType(selectType, 0));
          }
        });
      }
    });
  }

  public void MoveEmmaToObject()
  {
    GameObject goToMoveTo = null;
    // CustomObjectPosition wins; otherwise the currently selected variant child is used.
    if (CustomObjectPosition != null)
      goToMoveTo = CustomObjectPosition.gameObject;
    else if (goToMoveTo == null)
      goToMoveTo = transform.GetChild((int) SelectedType).gameObject;

    var emma = HouseHandler.instance.worldEmma;
    emma.StopEmma();
    // Emma is placed directly at the spot, whereas WalkToThisObject walks her there.
    emma.SetEmmaPosition(goToMoveTo.transform.position);

    var lookDirection = transform.GetChild((int) SelectedType).gameObject;
    if (CustomLookAtPosition != null)
      lookDirection = CustomLookAtPosition.gameObject;
    emma.LookAt(lookDirection.transform.position);
    HouseHandler.instance.worldEmma.bodyAnimator.ResetTrigger("Walk");
    // Trigger priority: EmmasDefaultIdle, then LookDown, then LookUp, then Idle2.
    if (EmmasDefaultIdle != null && EmmasDefaultIdle != string.Empty)
    {
      HouseHandler.instance.worldEmma.SetSingleTrigger(EmmasDefaultIdle);
    }
    else if (CustomLookDirection == LookDirections.LookDown)
    {
      HouseHandler.instance.worldEmma.SetSingleTrigger("LookDown");
    }
    else if (CustomLookDirection == LookDirections.LookUp)
    {
      HouseHandler.instance.worldEmma.SetSingleTrigger("LookUp");
    }
    else
    {
      HouseHandler.instance.worldEmma.SetSingleTrigger("Idle2");
    }
  }

  public void LongClick(GameObject go)
  {
    var emma = HouseHandler.instance.worldEmma;
    string text = string.Empty;
    // Returns without feedback when the object is not clickable, has no content item, or uses
    // enterType.
    if (!IsClickable())
      return;

    var metaGameContent = MetaGameManager.instance.GetItem(ItemId);
    if (metaGameContent == null)
      return;
    List<string> randomTextList;

    if (enterType)
      return;

    var list = new List<GameObject>();
    list.Add(objectType1);
    list.Add(objectType2);
    list.Add(objectType3);
    foreach (var extra in extraObjectTypes)
    {
      list.Add(extra);
    }

    PopupHandler.Instance.ShowObjectTypePopup(this, null, list.ToArray());


    // Default uses PreTexts and any other type uses PostTexts; an empty list gets the standard
    // term added, so the random pick has at least one entry.
    if ((int)SelectedType == 0)
    {
      randomTextList = metaGameContent.PreTexts;
      if (randomTextList.Count < 1)
        randomTextList.Add(MetaGameManager.GetI2Term("StandardPreClickItemText"));
    }
    else
    {
      randomTextList = metaGameContent.PostTexts;
      if (randomTextList.Count < 1)
        randomTextList.Add(MetaGameManager.GetI2Term("StandardPostClickItemText"));
    }

    // The integer Range excludes its upper bound: with 3 texts, the index is 0, 1 or 2.
    var textIndex = UnityEngine.Random.Range(0, randomTextList.Count);
    text = randomTextList[textIndex];
    
    var chain = GetComponent<WorldEmmaTaskChain>();
    
    // The object's own idle chain takes precedence over a plain walk.
    if (chain != null && chain.IdleTasks.Count > 0)
    {
      chain.Execute(emma, () => { }, (WorldEmmaTask task) => { }, PreOrPostTask.Idle);
    }
    else
    {

      WalkToThisObject(() =>
      {
      }, go);
    }

    // The bubble appears immediately, not after the walk or chain finishes.
    CreateBubble(text);
  }

  /// <summary>
  /// The callback reports false when the object is not clickable, is blocked by a running chain, or
  /// has no content item; it reports true only after the chain or walk completes.
  /// </summary>
  public void Click(GameObject go, Action<bool> callback)
  {
    var emma = HouseHandler.instance.worldEmma;
    string text = string.Empty;
    if (!IsClickable())
    {
      callback(false);
      return;
    }
      
    
    CheckAndStopOtherTasks(canContinue =>
    {
      if (canContinue == false)
      {
        callback(false);
        return;
      }

      if (dummyObject)
      {
        if (specificI2Text != null && specificI2Text != string.Empty)
        {
          if (isI2Category)
          {
            var list = GameHandler.Geti2Category(specificI2Text);
            // Picks a random term key from the named category and resolves it.
            text = MetaGameManager.GetI2Term(list[UnityEngine.Random.Range(0, list.Count)]);
          }
          else
          {
            text = MetaGameManager.GetI2Term(specificI2Text);
          }
        }
        else
        {
          var list = GameHandler.Geti2Category("DummyHouseRoomObjects");
          text = MetaGameManager.GetI2Term(list[UnityEngine.Random.Range(0, list.Count)]);
        }
      }
      else
      {
        var metaGameContent = MetaGameManager.instance.GetItem(ItemId);
        if (metaGameContent == null)
        {
          callback(false);
          return;
        }
        
        List<string> randomTextList;

        if ((int)SelectedType == 0)
        {
          randomTextList = metaGameContent.PreTexts;
          if (randomTextList.Count < 1)
            randomTextList.Add(MetaGameManager.GetI2Term("StandardPreClickItemText"));
        }
        else
        {
          randomTextList = metaGameContent.PostTexts;
          if (randomTextList.Count < 1)
            randomTextList.Add(MetaGameManager.GetI2Term("StandardPostClickItemText"));
        }
        
        var textIndex = UnityEngine.Random.Range(0, randomTextList.Count);
        text = randomTextList[textIndex];
      }
      
      
      var chain = GetComponent<WorldEmmaTaskChain>();
      if (chain != null && chain.IdleTasks.Count > 0)
      {
        chain.Execute(emma, () =>
        {
          callback(true);
        }, (WorldEmmaTask task) => { }, PreOrPostTask.Idle);
      }
      else 
      {
        WalkToThisObject(() =>
        {
          callback(true);
        }, go);
      }
      
      CreateBubble(text);
    });
  }

  /// <summary>
  /// CustomObjectPosition overrides even an explicitly passed go; with neither, Emma walks to the
  /// selected variant child.
  /// </summary>
  public void WalkToThisObject(Action callback = null, GameObject go = null)
  {
    var emma = HouseHandler.instance.worldEmma;
    emma.SetSingleTrigger("Walk");
    if (CustomObjectPosition != null)
      go = CustomObjectPosition.gameObject;
    else if (go == null)
      go = transform.GetChild((int) SelectedType).gameObject;

    emma.MoveToPoint(go.transform.position, () =>
    {
      GameObject lookAtGo;
      if (CustomLookAtPosition != null)
        lookAtGo = CustomLookAtPosition.gameObject;
      else 
        lookAtGo = go;

      // Turns toward the sprite bounds center rather than the transform pivot.
      emma.SmoothLookAt(GetCenter(lookAtGo));
      
      // The caller's callback runs before the walk trigger is reset and the look trigger is set.
      if (callback != null)
        callback();
      HouseHandler.instance.worldEmma.bodyAnimator.ResetTrigger("Walk");
      if (CustomLookDirection == LookDirections.LookDown)
      {
        HouseHandler.instance.worldEmma.SetSingleTrigger("LookDown");
      }
      else if (CustomLookDirection == LookDirections.LookUp)
      {
        HouseHandler.instance.worldEmma.SetSingleTrigger("LookUp");
      }
      else
      {
        HouseHandler.instance.worldEmma.SetSingleTrigger("Idle2");
      }
    });
  }

  /// <summary>
  /// Reports true when no chain runs, or after an active idle chain is terminated. It reports false
  /// when a non-idle chain runs, or when this object's own chain is the one running.
  /// </summary>
  public void CheckAndStopOtherTasks(Action<bool> callback)
  {
    if (WorldEmmaTaskChain.IsRunningTaskchain())
    {
      if (WorldEmmaTaskChain.ActiveTaskChain != null && WorldEmmaTaskChain.ActiveTaskChain.IsIdleChain)
      {
        var currentActiveChain = GetComponent<WorldEmmaTaskChain>();
        if (currentActiveChain != null && currentActiveChain.IsRunning)
        {
          callback(false);
          return;
        }
        
        WorldEmmaTaskChain.ActiveTaskChain.TerminateChain(() =>
        {
          callback(true);
        });
      }
      else
      {
        callback(false);
      }
    }
    else
    {
      callback(true);
    }
  }

  public void CreateBubble(string text)
  {
    // The prefab is loaded and instantiated on each call and starts at zero scale before Show.
    GameObject bubble = (GameObject) Instantiate(Resources.Load("Prefabs/Emma/EmmaSpeechBubble"));
    bubble.transform.localScale = Vector3.zero;
    var bubbleScript = bubble.GetComponent<WorldSpeechBubble>();
    bubbleScript.SetProperties(text, HouseHandler.instance.worldEmma.gameObject, 7.0f, () => { });
    bubble.SetActive(true);
    bubbleScript.Show();
  }

  /// <summary>
  /// Uses the bounds center of the first SpriteRenderer found on go or its children, falling back
  /// to go's position.
  /// </summary>
  public Vector3 GetCenter(GameObject go)
  {
    Vector3 center = Vector3.zero;
    var sr = go.GetComponentInChildren<SpriteRenderer>();
    if (sr != null)
      center = sr.bounds.center;
    else
      center = go.transform.position;
    return center;
  }

  public void ShowActiveObjects()
  {
    foreach (var go in activeObjects)
    {
      go.SetActive(true);
    }
  }

  public void HideActiveObjects()
  {
    foreach (var go in activeObjects)
    {
      go.SetActive(false);
    }
  }

  /// <summary>
  /// A locked room is never clickable. For example, WhenRoofOn with the roof off returns false; any
  /// other ClickableWhen value only needs the room unlocked.
  /// </summary>
  public bool IsClickable()
  {
    if (!ParentHouseRoom.Unlocked)
      return false;
    
    if(ParentHouseRoom.ClickableWhen == ClickableStates.WhenRoofOn && !HouseRoofController.Instance.RoofOn)
      return false;
    
    if (ParentHouseRoom.ClickableWhen == ClickableStates.WhenRoofOff && HouseRoofController.Instance.RoofOn)
      return false;
    
    return true;
  }

  /// <summary>
  /// Starts one bounce coroutine per renderer returned for this whole object, independent of the
  /// selected variant.
  /// </summary>
  public void SimpleBounce()
  {
    var objects = HouseRoomObjectVariant.BounceObjects(gameObject);
    foreach (var spriteRenderer in objects)
    {
      StartCoroutine(HouseRoomObjectVariant.bounce(spriteRenderer));
    }
  }
}
