/*
 * Holds the meta-game onboarding items fetched from WordMemoriesBackend, plus a step counter
 * persisted in PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MetaGameOnboarding : MonoBehaviour
{
    public static MetaGameOnboarding instance = null;
    public List<OnboardingItem> items;

    public WorldEmmaTaskChain testStartTask;

	public bool postTask;

    /// <summary>
    /// Reads 0 until first set; each set is written to disk at once.
    /// </summary>
    public int OnboardingStep
    {
        get
        {
            return PlayerPrefs.GetInt("META_ONBOARDING_STEP", 0);
        }
        set
        {
            PlayerPrefs.SetInt("META_ONBOARDING_STEP", value);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Yield this before GetOnboardingItem, because items is replaced only when the backend
    /// callback runs, and the coroutine ends then.
    /// </summary>
    public IEnumerator InitiateOnboarding()
    {
        bool loading = true;

        WordMemoriesBackend.GetMetaGameOnboarding((OnboardingItems items) =>
        {
            this.items = items.Items;
            loading = false;
        });

        while(loading)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Linear search that returns the first item with that id, or null when none matches.
    /// </summary>
    public OnboardingItem GetOnboardingItem(string id)
    {
        foreach(OnboardingItem i in items)
        {
            if(i.OnboardingId == id)
            {
                return i;
            }
        }

        return null;
    }
}
