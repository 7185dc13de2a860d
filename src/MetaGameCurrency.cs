/*
 * Keeps the player's coins, stars, total stars and current level, and fills them from the backend.
 * Coins and stars are also saved in PlayerPrefs as decimal strings, and their getters read them
 * back from there rather than from the fields. The Coins and Stars setters refresh the on-screen
 * texts. They prefer the puzzle UI when it exists and otherwise use the house UI. TotalStars and
 * CurrentLevel live only in memory.
 */
using System;
using TMPro;
using UnityEngine;

public class MetaGameCurrency : MonoBehaviour {

    public static MetaGameCurrency instance = null;

    private long stars;
    private long coins;
    private long totalStars;
    private long currentLevel;

    /// <summary>
    /// With updateUI false the synced Coins and Stars are stored without touching the texts.
    /// </summary>
    public void Sync(Action onSynced, bool updateUI = false) {
        WordMemoriesBackend.GetUserMetaGameCurrency((umgc) => {

            // The callback can arrive after this component has been destroyed; Unity's overloaded
            // null check then skips the whole update, and onSynced is not called.
            if (this != null) {

                if (updateUI) {
                    // Going through the setters saves the values and also rewrites the UI texts,
                    // so one of the two UI handlers must exist at this point.
                    Coins = umgc.Coins;
                    Stars = umgc.Stars;
                    TotalStars = umgc.TotalStars;
                    CurrentLevel = umgc.CurrentLevel;
                } else {
                    coins = umgc.Coins;
                    stars = umgc.Stars;
                    totalStars = umgc.TotalStars;
                    currentLevel = umgc.CurrentLevel;
                    PlayerPrefs.SetString("COINS", coins + string.Empty);
                    PlayerPrefs.SetString("STARS", stars + string.Empty);

                }

                if(onSynced != null) {
                    onSynced();
                }
            }
        });

    }

    public long Stars {
        get {
            // Nothing stored yet reads as none.
            return Int64.Parse(PlayerPrefs.GetString("STARS", "0"));
        }
        set {

            stars = value;
            PlayerPrefs.SetString("STARS", stars + string.Empty);
            // Without a puzzle UI, UIHandler.Instance must exist, or setting the value fails after
            // it has already been saved.
            if (PuzzleUIHandler.Instance != null) {
                PuzzleUIHandler.Instance.starsText.text = string.Empty + stars;
            } else {
                UIHandler.Instance.starsText.text = string.Empty + stars;
            }
        }
    }
    public long Coins {
        get {
            return Int64.Parse(PlayerPrefs.GetString("COINS", "0"));
        }
        set {
            coins = value;
            PlayerPrefs.SetString("COINS", coins + string.Empty);
            if (PuzzleUIHandler.Instance != null) {
                PuzzleUIHandler.Instance.coinsText.text = string.Empty + coins;

                // After each coin change, every BoosterButton in the scene is refreshed, but only
                // while the puzzle UI is present.
                BoosterButton[] boosters = FindObjectsOfType<BoosterButton>();
                foreach(BoosterButton booster in boosters) {
                    booster.RefreshInteractable();
                }
            } else {
                UIHandler.Instance.coinsText.text = string.Empty + coins;
            }
        }
    }
    public long TotalStars {
        get {
            return totalStars;
        }
        set {
            totalStars = value;
        }
    }

    public long CurrentLevel {
        get {
            return currentLevel;
        }
        set {
            currentLevel = value;
        }
    }
}
