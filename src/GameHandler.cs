using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The puzzle scene's owner, and the game's lookup of localised texts.
/// </summary>
public class GameHandler : MonoBehaviour
{
    public static GameHandler Instance;

    public BrickSpawner brickSpawner;
    public BasePuzzleHandler puzzleHandler;

    /// <summary>
    /// A level not from the player's level chain (its picture uses the custom camera).
    /// </summary>
    public bool customLevel;

    /// <summary>
    /// A device that never synced its balances (the puzzle opened first) starts from none and
    /// takes them from the server.
    /// </summary>
    void Awake()
    {
        Instance = this;
        if (!PlayerPrefs.HasKey("COINS") && MetaGameCurrency.instance != null)
        {
            PlayerPrefs.SetString("COINS", "0");
            PlayerPrefs.SetString("STARS", "0");
            MetaGameCurrency.instance.Sync(null, true);
        }
    }

    /// <summary>
    /// The term's text in the current language.
    /// </summary>
    public static string Get(string term)
    {
        return MetaGameManager.GetI2Term(term);
    }

    public static List<string> Geti2Category(string category)
    {
        return MetaGameManager.Geti2Category(category);
    }

    /// <summary>
    /// The language the player picked on the main menu, made current by changeLanguage.
    /// </summary>
    public string changeToLanguage;

    public void changeLanguage()
    {
        I2.Loc.LocalizationManager.CurrentLanguage = changeToLanguage;
    }

    /// <summary>
    /// Saved level progress holds the old language's words, which the new language's levels no
    /// longer fit.
    /// </summary>
    public void ClearProgress()
    {
        BasePuzzleHandler.ClearAllProgress();
    }

    /// <summary>
    /// The level being played.
    /// </summary>
    public ImageInformation activeImageInformation
    {
        get
        {
            // Outside the puzzle: the level fetched last, or the level information's defaults.
            if (puzzleHandler == null)
                return WwwManager.Instance != null && WwwManager.Instance.levelBuffer.Count > 0 ? WwwManager.Instance.levelBuffer[WwwManager.Instance.levelBuffer.Count - 1] : new ImageInformation();
            return puzzleHandler.imageInformation;
        }
    }

    public long Coins
    {
        get
        {
            return MetaGameCurrency.instance != null ? MetaGameCurrency.instance.Coins : long.Parse(PlayerPrefs.GetString("COINS", "0"));
        }
        set
        {
            if (MetaGameCurrency.instance != null)
            {
                MetaGameCurrency.instance.Coins = value;
            }
            else
            {
                PlayerPrefs.SetString("COINS", value + string.Empty);
            }
        }
    }

    public long Score
    {
        get
        {
            return long.Parse(PlayerPrefs.GetString("SCORE", "0"));
        }
        set
        {
            PlayerPrefs.SetString("SCORE", value + string.Empty);
        }
    }

    /// <summary>
    /// The puzzle tutorial's step; -1 once it is done or skipped.
    /// </summary>
    public int onboardingStep
    {
        get
        {
            return PlayerPrefs.GetInt("ONBOARDING_STEP", 0);
        }
        set
        {
            PlayerPrefs.SetInt("ONBOARDING_STEP", value);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Fades the level's answer rows and letter bricks in, once the picture has been shown.
    /// </summary>
    public void ShowAnswersAndBricks()
    {
        if (puzzleHandler == null)
        {
            return;
        }
        puzzleHandler.answerSpawner.FadeInActive(0.5f, null);
        brickSpawner.FadeInActive(0.5f, null);
    }

    public void AddCoins(int amount)
    {
        AddCoins(amount, 1f, 1.2f);
    }

    /// <summary>
    /// Counts the coin display of whichever scene is open up by the amount.
    /// </summary>
    public void AddCoins(long amount, float addTime, float delay)
    {
        if (PuzzleUIHandler.Instance != null)
        {
            PuzzleUIHandler.Instance.AddCoins(amount, addTime, delay);
        }
        else if (UIHandler.Instance != null)
        {
            UIHandler.Instance.AddCoins(amount, addTime, delay);
        }
    }

    /// <summary>
    /// The main menu's event entry, shown while an event runs.
    /// </summary>
    public GameObject eventEntry;

    /// <summary>
    /// The event popup the entry opens on the popup canvas.
    /// </summary>
    public EventHandler eventPopupPrefab;

    /// <summary>
    /// Set when leaving for the main menu from an event level: the menu opens the event again.
    /// </summary>
    public static bool AUTO_OPEN_EVENT = false;

    private MainMenuResult mainMenuInfo;

    /// <summary>
    /// When the running event ends, by the device clock.
    /// </summary>
    public System.DateTime EventEndDate { get; private set; }

    public string EventTimeLeft
    {
        get
        {
            return WordMemoriesBackend.GetTimeLeftString(EventEndDate);
        }
    }

    /// <summary>
    /// Only the main menu's GameHandler has an event entry to fill.
    /// </summary>
    void Start()
    {
        if (eventEntry != null)
        {
            LoadMainMenu();
        }
    }

    /// <summary>
    /// Asks what the main menu shows; a running event keeps its end date and shows its entry.
    /// </summary>
    public void LoadMainMenu()
    {
        // The menu's counters show the server's balances.
        if (MetaGameCurrency.instance != null)
        {
            MetaGameCurrency.instance.Sync(null, true);
        }
        WordMemoriesBackend.GetMainMenuInfo((MainMenuResult menu) =>
        {
            bool reopenEvent = AUTO_OPEN_EVENT;
            AUTO_OPEN_EVENT = false;
            mainMenuInfo = menu;
            if (menu == null || !menu.EventActive)
            {
                return;
            }
            EventEndDate = menu.EventEnds;
            eventEntry.SetActive(true);
            if (reopenEvent)
            {
                OpenEvent();
            }
        });
    }

    /// <summary>
    /// The event entry's button: fetches the event's details and opens its popup with them.
    /// </summary>
    public void OpenEvent()
    {
        LoadingHandler.instance.Show(false, false, true);
        WordMemoriesBackend.GetEventDetails(mainMenuInfo.EventId, (EventResult er) =>
        {
            if (er == null)
            {
                LoadingHandler.instance.Hide();
                return;
            }
            EventHandler popup = Instantiate(eventPopupPrefab, PopupHandler.Instance.transform);
            popup.gameObject.SetActive(true);
            popup.SetEvent(er);
        });
    }

    /// <summary>
    /// The main menu's room collection.
    /// </summary>
    public RoomPopup roomPopup;

    /// <summary>
    /// The room collection entry: the collection opens on the player's level (its room and
    /// painting), with the rooms' items.
    /// </summary>
    public void OpenRooms()
    {
        WwwManager.Instance.GetLevel((ImageInformation info) =>
        {
            StartCoroutine(openRooms());
        });
    }

    /// <summary>
    /// Once the collection is open, what was earned since it was last shown is revealed.
    /// </summary>
    System.Collections.IEnumerator openRooms()
    {
        yield return roomPopup.initialize(true);
        yield return roomPopup.showEarned();
    }
}
