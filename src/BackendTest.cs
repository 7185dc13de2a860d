using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class BackendTest : MonoBehaviour
{
    private static Action<OnboardingItems> onboardingCallback;

    /// <summary>
    /// Every message from every chain lands here in arrival order. Entries are never removed, so
    /// the list grows for the life of the component.
    /// </summary>
    private List<string> log = new List<string>();

    private void Start()
    {
        Log("Starting test");

        // Initialize runs before any other backend call, and every later request in this class is
        // issued after it, from inside the identifier callback.
        WordMemoriesBackend.Initialize();

        WordMemoriesBackend.GetUniqueIdentifier( (success, uid) =>
        {
            Log("Got UID: "+uid+", "+success);

            if (success)
            {
                Jallano.TrackEvent("app_started");

                // The onboarding result is discarded by an empty lambda, so only the request
                // itself is made here.
                WordMemoriesBackend.GetMetaGameOnboarding((_) => {});

                Log("Got UID: "+uid+", "+success);

                WordMemoriesBackend.CheckRegistration(success2 =>
                {
                    Log("Got CheckRegistration result: "+success2);
                    
                    // Only a successful registration check leads on; on failure the run stops
                    // after logging the error.
                    if (success2)
                    {
                        WordMemoriesBackend.LogActivity((success3, days, reward, rewards) =>
                        {
                            Log("Got LogActivity result: "+success3);

                            // Both branches start the same two coroutines, which run side by side.
                            // They differ only in maxLevels: 2 when a daily reward came back and 5
                            // when not.
                            if (success3)
                            {
                                Log("Show daily reward popup with days = " + days);

                                StartCoroutine(levelTest(0, 2)); 
                                StartCoroutine(metagamingTest()); 
                            }
                            else
                            {
                                Log("No daily reward received.");

                                StartCoroutine(levelTest(0, 5));
                                StartCoroutine(metagamingTest());
                            }
                        });
                    }
                    else
                    {
                        Log("Error CheckRegistration");
                    }
                });
            }
            else
            {
                Log("Error GetUniqueIdentifier");
            }
        });
    }

    public IEnumerator metagamingTest()
    {
        yield return Yielders.Get(0.1f);

        Log("Starting metagaming test...");

        StartCoroutine(metagamingCurrencyTest());
    }

    private IEnumerator metagamingCurrencyTest()
    {
        yield return Yielders.Get(0.1f);

        Log("Fetching metagaming currency...");

        WordMemoriesBackend.GetUserMetaGameCurrency(currency =>
        {
            if(currency !=  null)
            {
                Log("currency.Coins = "+currency.Coins);
                Log("currency.Stars = "+currency.Stars);
                Log("currency.TotalStars = " + currency.TotalStars);
                Log("currency.CurrentLevel = "+currency.CurrentLevel);
            }
            else
            {
                Log("Error: Could not fetch currency");
            }

            // The progress step starts whether or not currency arrived, so a null result does not
            // stop the chain.
            StartCoroutine(metagamingProgressTest());
        });
    }

    private IEnumerator metagamingProgressTest()
    {
        yield return Yielders.Get(0.1f);

        Log("Fetching metagaming progress...");

        WordMemoriesBackend.GetUserMetaGameProgress(progress =>
        {
            if(progress !=  null)
            {
                // An empty list logs a notice and the loop below then does nothing; a null list is
                // the error case.
                if (progress.Count == 0)
                {
                    Log("No progress found...");
                }

                foreach (var p in progress)
                {
                    Log("---");
                    Log("p.ItemId = " + p.ItemId);
                    Log("p.SelectedType = " + p.SelectedType);
                    Log("---");
                }
            }
            else
            {
                Log("Error: Could not fetch progress");
            }

            StartCoroutine(metagamingTodoTest());
        });
    }

    private IEnumerator metagamingTodoTest()
    {
        yield return Yielders.Get(0.1f);

        Log("Fetching metagaming todo list...");

        WordMemoriesBackend.GetUserMetaGameTodo(todo =>
        {
            if(todo !=  null)
            {
                foreach (var t in todo.Items)
                {
                    Log("---");
                    Log("ti.Id = " + t.Id);
                    Log("ti.ItemId = " + t.ItemId);
                    Log("ti.Name = " + t.Name);
                    Log("ti.NewDay = " + t.NewDay);
                    Log("ti.OrderNo = " + t.OrderNo);
                    Log("ti.StarsPrice = " + t.StarsPrice);

                    // Each incomplete item gets a Complete request inside the loop without waiting
                    // for its result. Several requests can therefore be outstanding at once, and
                    // their results can be logged after the loop finishes.
                    if (!t.Completed)
                    {
                        Log("Completing todo item...");
                        t.Complete(0, 0, res =>
                        {
                            Log("Complete results: " + res);
                        });
                    }

                    Log("---");
                }
            }
            else
            {
                Log("Error: Could not fetch todo");
            }
        });
    }

    /// <summary>
    /// Looks up the main menu info and, only when an event is active, loads its details and hands
    /// them to eventLevelTest. Nothing is logged when no event is active.
    /// </summary>
    private IEnumerator eventTest()
    {
        yield return Yielders.Get(0.1f);
        
        WordMemoriesBackend.GetMainMenuInfo(mmr =>
        {
            if(mmr.EventActive)
            {
                Log("\n\nFound active event with id " + mmr.EventId);
                Log("=============================");
                
                WordMemoriesBackend.GetEventDetails(mmr.EventId, er =>
                {
                    Log("Found active event "+er.EventName);
                    Log("Levels "+er.Levels.Count);

                    StartCoroutine(eventLevelTest(er));
                });
            }
        });
    }
    
    
    private IEnumerator eventLevelTest(EventResult er)
    {
        yield return Yielders.Get(0.1f);

        // The loop ends only once er.NextLevel is null. Each pass sends a save for the current
        // next level, then yields Yielders.Get(2f) before checking again, without waiting for the
        // save callback.
        while (er.NextLevel != null)
        {
            Log("Will solve level "+er.NextLevel.LevelOrder);

            WordMemoriesBackend.SaveEventLevelResults(er.NextLevel, 0, (res) =>
            {
                Log("Solved.");
            });
                
            yield return Yielders.Get(2f);
        }

        Log("Event completed!");

        yield return Yielders.Get(2f);

        // The two reward claims are checked separately, so either one can be claimed while the
        // other is already marked claimed.
        if (!er.EventRewardClaimed)
        {
            Log("Claiming event reward!");

            WordMemoriesBackend.ClaimEventReward(er.Id, (success, coins) =>
            {
                Log("Event reward claimed, coins now: "+coins);
            });

            yield return Yielders.Get(2f);
        }
        else
        {
            Log("Event reward already claimed");
        }

        if (!er.EventLinkRewardClaimed)
        {
            Log("Claiming event link reward!");

            WordMemoriesBackend.ClaimEventLinkReward(er.Id, (success, coins) =>
            {
                Log("Event link reward claimed, coins now: "+coins);
            });
        }
        else
        {
            Log("Event link reward already claimed");
        }


    }
    

    /// <summary>
    /// Recursive chain: each pass fetches the current level, saves a result for it and starts the
    /// next pass with levels + 1 until levels reaches maxLevels. With levelTest(0, 2), passes run
    /// for levels 0, 1 and 2, which makes three saves before currencyTest starts. The header is
    /// logged only on the first pass.
    /// </summary>
    private IEnumerator levelTest(int levels = 0, int maxLevels = 5)
    {
        yield return Yielders.Get(0.1f);

        if (levels == 0)
        {
            Log("\n\nStarting level test, will complete "+maxLevels+" levels");
            Log("=============================");
        }
        
        WordMemoriesBackend.GetCurrentLevel(level =>
        {
            if (level != null)
            {
                WordMemoriesBackend.SaveLevelResults(level.LevelId, 0, (_, lcr) =>
                {
                    // Each non-null word is reported to the achievements manager and flagged as
                    // the coin word only when its slot number matches CoinWord; for CoinWord 3,
                    // only Word3 is flagged.
                    if(level.Word1 != null) AchievementsManager.Instance.SolvedWord(level.Word1, level.CoinWord == 1);
                    if(level.Word2 != null) AchievementsManager.Instance.SolvedWord(level.Word2, level.CoinWord == 2);
                    if(level.Word3 != null) AchievementsManager.Instance.SolvedWord(level.Word3, level.CoinWord == 3);
                    if(level.Word4 != null) AchievementsManager.Instance.SolvedWord(level.Word4, level.CoinWord == 4);
                    if(level.Word5 != null) AchievementsManager.Instance.SolvedWord(level.Word5, level.CoinWord == 5);
                    
                    Log("CoinsGained: "+lcr.CoinsGained+", ScoreGained: "+lcr.ScoreGained+", Next level id: "+lcr.NextLevel.LevelId);

                    if (levels < maxLevels)
                    {
                        StartCoroutine(levelTest(levels + 1, maxLevels));
                    }
                    else
                    {
                        StartCoroutine(currencyTest());
                    }
                });
            }
            else
            {
                // When no current level comes back, the loop ends early and the chain moves
                // straight on to the currency test.
                StartCoroutine(currencyTest());
            }
        });
    }

    private IEnumerator currencyTest()
    {
        yield return Yielders.Get(0.1f);

        Log("\n\nStarting currency test.");
        Log("=============================");

        WordMemoriesBackend.GetUserCurrency( (success, ucr) =>
        {
            Log("Currency is now: "+ucr.Coins);
            
            Log("Adding 50 coins.");

            // Adding 50 and then -50 leaves the balance where it started, and each step logs the
            // balance the backend returns; for a start of 120, the logs read 120, 170, 120.
            WordMemoriesBackend.AddCoins(50, (success2, ucr2) =>
            {
               Log("Currency is now: "+ucr2.Coins);

               Log("Removing 50 coins.");

               WordMemoriesBackend.AddCoins(-50, (success3, ucr3) =>
               {
                   Log("Currency is now: "+ucr3.Coins);

                   StartCoroutine(localeTest());
               });
            });
        });
    }

    private IEnumerator localeTest()
    {
        yield return Yielders.Get(0.1f);

        Log("\n\nStarting locale test.");
        Log("=============================");

        // Locale 1 is set first and locale 2 second, so the run leaves locale 2 in place. shopTest
        // starts only after the second call answers.
        WordMemoriesBackend.SetLocale(1, success =>
        {
            Log("Locale ID set to 1: "+success);

            WordMemoriesBackend.SetLocale(2, success2 =>
            {
                Log("Locale ID set to 2: " + success2);

                StartCoroutine(shopTest());
            });
        });
    }

    private IEnumerator shopTest()
    {
        yield return Yielders.Get(0.1f);

        Log("\n\nStarting shop test.");
        Log("=============================");

        WordMemoriesBackend.GetShop( (success, sr) =>
        {
            foreach (var item in sr.Items)
            {
                Log(item.Name+" - "+item.CoinsText);
            }

            // The first listed item is the one bought, and the chain ends with this purchase.
            var anItem = sr.Items[0];

            Log("Purchasing "+anItem.Name);

            anItem.Purchase(success3 =>
            {
                Log("Purchasing results = "+success3);
            });
        });
    }

    /// <summary>
    /// Shared sink for all coroutines and callbacks. It only stores the text, and OnGUI displays
    /// it.
    /// </summary>
    public void Log(string logString)
    {
        log.Add(logString);
    }

    /// <summary>
    /// The full text is rebuilt from every entry on each GUI pass, so the cost grows with the log
    /// length.
    /// </summary>
    public void OnGUI()
    {
        string text = string.Empty;

        foreach (var item in log)
        {
            text += item + "\n";
        }

        // The text area fills the screen minus a 10-pixel margin on each side.
        GUI.TextArea(new Rect(10, 10, Screen.width - 20, Screen.height - 20), text);
    }
}
