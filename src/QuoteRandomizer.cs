/*
 * Shows a quote on a TextMeshPro label each time the object is enabled, choosing a random index
 * that differs from the one shown last. Start seeds both fields with the same value so the next
 * enable must pick something else. Indices 0 to 15 map to the localized keys "Quote1" to "Quote16"
 * through GameHandler.Get, and index 16 sets a fixed literal instead.
 */
using UnityEngine;

public class QuoteRandomizer : MonoBehaviour
{
    public TMPro.TextMeshPro quoteText;
    private int randomNum;
    private int previousNum;

    private void Start()
    {
        // Random.Range with ints excludes its upper bound, so this gives 0 to 15, while OnEnable
        // draws from 0 to 16.
        randomNum = Random.Range(0, 16);
        previousNum = randomNum;
    }

    /// <summary>
    /// Unity runs OnEnable before Start on the first activation, when both fields are still 0, so
    /// the loop draws until it gets a nonzero index; Start then overwrites both fields.
    /// </summary>
    void OnEnable()
    {
        // Redraws until the index differs from the previous one; with 17 possible values this ends
        // quickly.
        while (randomNum == previousNum)
        {
            randomNum = Random.Range(0, 17);
        }

        // Remembered so that the next enable cannot repeat this quote.
        previousNum = randomNum;
        switch (randomNum)
        {
            case 0:
                quoteText.text = GameHandler.Get("Quote1");
                break;
            case 1:
                quoteText.text = GameHandler.Get("Quote2");
                break;
            case 2:
                quoteText.text = GameHandler.Get("Quote3");
                break;
            case 3:
                quoteText.text = GameHandler.Get("Quote4");
                break;
            case 4:
                quoteText.text = GameHandler.Get("Quote5");
                break;
            case 5:
                quoteText.text = GameHandler.Get("Quote6");
                break;
            case 6:
                quoteText.text = GameHandler.Get("Quote7");
                break;
            case 7:
                quoteText.text = GameHandler.Get("Quote8");
                break;
            case 8:
                quoteText.text = GameHandler.Get("Quote9");
                break;
            case 9:
                quoteText.text = GameHandler.Get("Quote10");
                break;
            case 10:
                quoteText.text = GameHandler.Get("Quote11");
                break;
            case 11:
                quoteText.text = GameHandler.Get("Quote12");
                break;
            case 12:
                quoteText.text = GameHandler.Get("Quote13");
                break;
            case 13:
                quoteText.text = GameHandler.Get("Quote14");
                break;
            case 14:
                quoteText.text = GameHandler.Get("Quote15");
                break;
            case 15:
                quoteText.text = GameHandler.Get("Quote16");
                break;
            case 16:
                quoteText.text = "~ Carpe diem ~";
                break;
            default:
                quoteText.text = GameHandler.Get("Quote1");
                break;
        }
    }
}
