/*
 * Holds the settings for one task as plain serializable data with no logic of its own. The fields
 * fall into feature groups, and most groups open with a boolean switch. The fields that follow a
 * switch carry ConditionalHide with that switch's name. Unity's Space, Header and Tooltip
 * attributes lay the groups out in the inspector. A few groups nest a second switch, so a field
 * can depend on a flag that itself depends on another.
 */
using Flow;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

/// <summary>
/// This in an individual task Emma should complete.
/// Add different variations to customise the task.
/// </summary>
[System.Serializable]
public class WorldEmmaTask
{
    /// <summary>
    /// The initializer gives fresh instances, including new entries added in the inspector, this
    /// placeholder name instead of an empty one.
    /// </summary>
    public string taskName = "Task name";
    
    /// <summary>
    /// Public fields are serialized by Unity. HideInInspector only keeps this one off the
    /// inspector, so it still saves and loads with the object and starts false.
    /// </summary>
    [HideInInspector] public bool completed;

    [Space(15)] 
    public bool completeTaskAfterTime;
    /// <summary>
    /// ConditionalHide gets the controlling field's name as a plain string. Renaming a switch means
    /// updating every attribute that spells it, or the link is lost without a compiler error.
    /// </summary>
    [ConditionalHide("completeTaskAfterTime", true)] 
    [Tooltip("This task will complete after said time")]
    public float completeTaskAfterTimeValue;
   
    [Space(15)] 
    public bool WalkToThisObject;
  
    [Space(15)] public bool EnableWalking;
    /// <summary>
    /// Animator triggers are looked up by name, so this default of "Walk" has to match a trigger on
    /// the character's Animator exactly, including case.
    /// </summary>
    [ConditionalHide("EnableWalking", true)]
    [Tooltip("Animator trigger (Default is 'Walk'")]
    public string walkTrigger = "Walk";
    
    [ConditionalHide("EnableWalking", true), Tooltip("Emma will walk towards this target transform")]
    public Transform[] walkToTransforms;
    
    [ConditionalHide("EnableWalking", true), Tooltip("If Emma should just pick a random point to walk to")]
    public bool walkToRandom;
    
    [ConditionalHide("EnableWalking", true), Tooltip("If Emma should just pick a random point to walk to")]
    public bool walkToRandomInSameRoom;
    
    /// <summary>
    /// This flag sits under EnableWalking with the other walk options, so it only appears when
    /// walking is switched on.
    /// </summary>
    [ConditionalHide("EnableWalking", true)]
    public bool SetPositionDirectly;

    [Space(15)] public bool EnableCameraMotions;
    [ConditionalHide("EnableCameraMotions", true)]
    public bool CameraMotionFollowEmma;
    [ConditionalHide("EnableCameraMotions", true)]
    public bool AffectCameraSpeed;

    /// <summary>
    /// This speed depends on AffectCameraSpeed, not directly on EnableCameraMotions. It is a
    /// second-level switch and defaults to 1.0.
    /// </summary>
    [ConditionalHide("AffectCameraSpeed", true)]
    public float CameraSpeed = 1.0f;

    [ConditionalHide("EnableCameraMotions", true),]
    public Transform CameraMotionMoveToTransform;

    [Space(15)] public bool CameraShouldZoom;

    /// <summary>
    /// GoToDefaultZoom, GoToFocusZoom and ZoomAmount are separate fields. Nothing in this class
    /// stops both zoom flags from being set alongside a custom amount.
    /// </summary>
    [ConditionalHide("CameraShouldZoom", true)]
    public bool GoToDefaultZoom;

    [ConditionalHide("CameraShouldZoom", true)]
    public bool GoToFocusZoom;

    /// <summary>
    /// Defaults to 60.
    /// </summary>
    [ConditionalHide("CameraShouldZoom", true)]
    public float ZoomAmount = 60;

    [Space(15)]
    public bool EnableSoundEffect;

    [ConditionalHide("EnableSoundEffect", true)]
    public AudioSource SoundEffectSource;

    [ConditionalHide("EnableSoundEffect", true)]
    public float SoundEffectDelay;
    
    [ConditionalHide("EnableSoundEffect", true)]
    public float ClipPlayTime;

    /// <summary>
    /// Starts at 1 so a newly added task has one loop set.
    /// </summary>
    [ConditionalHide("EnableSoundEffect", true)]
    public int SoundEffectLoops = 1;

    [ConditionalHide("EnableSoundEffect", true)]
    public bool StopWhenTaskStops;

    [ConditionalHide("EnableSoundEffect", true)]
    public EmmaSound UseEmmaSound;

    [ConditionalHide("EnableSoundEffect", true)]
    public StorySound UseStorySound;
    
    [Space(15)] public bool EnablePickup;
    [ConditionalHide("EnablePickup", true), Tooltip("Emma will pickup this object and place it in her hands")]
    public Transform objectToPickup;
    [ConditionalHide("EnablePickup", true)]
    [Tooltip("Animator trigger (Default is 'Pickup'")]
    public string pickupTrigger = "Pickup";
    /// <summary>
    /// The defaults of 0.5 and 1 match the values named in the tooltips. Keep both in step if
    /// either default changes.
    /// </summary>
    [ConditionalHide("EnablePickup", true)]
    [Tooltip("Added delay from when animation starts to when object is moved to hand (Default is '0.5')")]
    public float pickupAttachObjectDelay = 0.5f;
    [ConditionalHide("EnablePickup", true)]
    [Tooltip("Added delay for animation to complete (Default is '1')")]
    public float pickupAnimationTime = 1f;
    [ConditionalHide("EnablePickup", true), Tooltip("Position offset from the hand")]
    public Vector3 pickupPositionOffset;
    [ConditionalHide("EnablePickup", true), Tooltip("Rotation offset from the hand")]
    public Vector3 pickupRotationOffset;
    
    [Space(15)] public bool EnableCheckList;
    /// <summary>
    /// Defaults to 2, the amount of time the tooltip describes.
    /// </summary>
    [ConditionalHide("EnableCheckList", true), Tooltip("Amount of time Emma will look at the list")]
    public float checkListTime = 2f;
    
    [Space(15)] public bool EnableSpeechBubble;
    [ConditionalHide("EnableSpeechBubble", true), Tooltip("ID of onboarding/room object")]
    public string speechBubbleTextsID;
    [ConditionalHide("EnableSpeechBubble", true)]
    public float speechBubbleTime;
    [ConditionalHide("EnableSpeechBubble", true)]
    public bool isLocalization;
    [ConditionalHide("EnableSpeechBubble", true)] 
    public bool isLocalizationCategory;
    [ConditionalHide("EnableSpeechBubble", true)] 
    public bool houseRoomObjectSpeech;

    
    
    
    [Space(15),]
    public bool EnableOnscreenSpeech;
    [ConditionalHide("EnableOnscreenSpeech", true), Tooltip("ID of onboarding/room object")]
    public string onscreenSpeechTextsID;
    [ConditionalHide("EnableOnscreenSpeech", true)] public bool onscreenRightSide;
    [ConditionalHide("EnableOnscreenSpeech", true)] public Vector3 onscreenEmmaOffset;
    [ConditionalHide("EnableOnscreenSpeech", true)] public Vector3 onscreenDialogueOffset;
    [ConditionalHide("EnableOnscreenSpeech", true)] public bool onscreenOnboardingStory;
    [ConditionalHide("EnableOnscreenSpeech", true)] public bool onscreenPreStory;
    [ConditionalHide("EnableOnscreenSpeech", true)] public bool onscreenPostStory;
    [ConditionalHide("EnableOnscreenSpeech", true)] public bool onscreenPreText;
    [ConditionalHide("EnableOnscreenSpeech", true)] public bool onscreenPostText;
    [ConditionalHide("EnableOnscreenSpeech", true)] public bool onscreenOnlySelectedIndex;
    /// <summary>
    /// Both index fields hang off onscreenOnlySelectedIndex, which is itself under
    /// EnableOnscreenSpeech. Nothing here checks that the from index is not above the to index, or
    /// that either is non-negative.
    /// </summary>
    [ConditionalHide("onscreenOnlySelectedIndex", true)] public int onscreenFromIndex;
    [ConditionalHide("onscreenOnlySelectedIndex", true)] public int onscreenToIndex;

    [Space(15), ] public bool changeDayTime;
    /// <summary>
    /// Typed with the DayOrNight enum, so only its defined values can be chosen in the inspector.
    /// </summary>
    [ConditionalHide("changeDayTime", true)] public DayOrNight ChangeToTimeStatus;
    
    [Space(15), ] public bool EnableClickFinger;

    [ConditionalHide("EnableClickFinger", true)] public Transform clickFingerTarget;

    [ConditionalHide("EnableClickFinger", true)] public float FingerDelay;
    
    [Space(15)] public bool EnableSit;
    [ConditionalHide("EnableSit", true)]
    [Tooltip("Animator trigger (Default is 'Sit'")]
    public string sitTrigger = "Sit";
    [ConditionalHide("EnableSit", true), Tooltip("Emma will sit down on target transform")]
    public Transform objectToSitOn;
    /// <summary>
    /// The sit and stand timings default to 1, like pickupAnimationTime.
    /// </summary>
    [ConditionalHide("EnableSit", true)]
    [Tooltip("Added delay for animation to complete (Default is '1')")]
    public float sitAnimationTime = 1f;
    [ConditionalHide("EnableSit", true), Tooltip("Position offset from the target")]
    public Vector3 sitPositionOffset;
    [ConditionalHide("EnableSit", true), Tooltip("Rotation offset from the target")]
    public Vector3 sitRotationOffset;

    [Space(15)] public bool EnableRotation;
    [ConditionalHide("EnableRotation", true)]
    public GameObject RotateToObject;
    [ConditionalHide("EnableRotation", true)]
    public bool RotateAwayFrom;
    
    [Space(15), ] public bool EnableStand;
    [ConditionalHide("EnableStand", true)]
    [Tooltip("Animator trigger (Default is 'Stand'")]
    public string standTrigger = "Stand";
    [ConditionalHide("EnableStand", true)]
    [Tooltip("Added delay for animation to complete (Default is '1')")]
    public float standAnimationTime = 1f;
    
    [Space(15), ] public bool ShowTimePassEffect;
    
    [Space(15), ] public bool EnableSimpleAnimation;
    [ConditionalHide("EnableSimpleAnimation", true)]
    [Tooltip("Animator trigger")]
    public string simpleAnimationTrigger;
    /// <summary>
    /// Starts at 1, and no lower bound is enforced here, so zero or negative counts can be entered.
    /// </summary>
    [ConditionalHide("EnableSimpleAnimation", true)]
    [Tooltip("Animator trigger")]
    public int animationLoops = 1;
    [ConditionalHide("EnableSimpleAnimation", true)]
    [Tooltip("Animator trigger")]
    public float TimeBetweenAnimations;
    
    public bool ActivateEmmaItem;
    [ConditionalHide("ActivateEmmaItem", true)]
    [Tooltip("Animator trigger")]
    public GameObject EmmaItem;
    [ConditionalHide("ActivateEmmaItem", true)]
    [Tooltip("Animator trigger")]
    public bool KeepEmmaItemActiveAfterTask;
    
    
    /// <summary>
    /// Hidden and serialized like completed, so it starts false and is never set from the
    /// inspector.
    /// </summary>
    [HideInInspector] public bool ItemInactivatedFromAnimation;
    
    [Space(15), ] public bool EnableCharacterTask;
    
    [ConditionalHide("EnableCharacterTask", true)]
    public CharacterTask CharacterTask;

    [Space(15),]
    public bool EnableSetPlayerPref;
    [ConditionalHide("EnableSetPlayerPref", true)] public string playerPrefName;
    /// <summary>
    /// The value is kept as a string whatever its intended type. The three flags below mark how it
    /// is meant to be read, and nothing here stops more than one, or none, from being set.
    /// </summary>
    [ConditionalHide("EnableSetPlayerPref", true)] public string playerPrefValue;
    [ConditionalHide("EnableSetPlayerPref", true)] public bool playerPrefIsInteger;
    [ConditionalHide("EnableSetPlayerPref", true)] public bool playerPrefIsString;
    [ConditionalHide("EnableSetPlayerPref", true)] public bool playerPrefIsFloat;
    
    [Space(15), ] public bool EnableExecuteTaskChain;
    /// <summary>
    /// Initialised so the ID is never null on a fresh instance, even one created in code rather
    /// than deserialized.
    /// </summary>
    [ConditionalHide("EnableExecuteTaskChain", true), Tooltip("Task chain ID")] public string taskChainID = string.Empty;
    [ConditionalHide("EnableExecuteTaskChain", true), Tooltip("Checks for task on this object first before checking all gameobjects in scene")]
    public GameObject taskChainPrioObject;
    
    [Space(15), ] public bool EnableCompleteTodoListItem;
    /// <summary>
    /// A plain int with no range or enum behind it, so any number can be entered.
    /// </summary>
    [ConditionalHide("EnableCompleteTodoListItem", true)] public int completeTodoListItemType;
    [ConditionalHide("EnableCompleteTodoListItem", true)] public string completeTodoListItemID = string.Empty;
    
    [Space(15), ] public bool ShowRatePopup;
    
    /// <summary>
    /// Header prints a labelled heading above this group in the inspector, on top of the spacing
    /// added by Space.
    /// </summary>
    [Space(15), Header("Common actions")] public bool openTodoList;
    [ConditionalHide("openTodoList", true)] public bool ShouldHighlightTask;

    /// <summary>
    /// UnityEvent is serializable, so listeners can be wired up in the inspector. It has no
    /// ConditionalHide and is always visible.
    /// </summary>
    public UnityEvent taskEvent;
    
    [Space(15), Header("Delays")] [Tooltip("Job start delay")]
    public float startDelay;
    [Tooltip("Job end delay")]
    public float completeDelay;
}
