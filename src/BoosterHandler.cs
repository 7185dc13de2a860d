/*
 * Holds the scene's boosters and buttons. It finds boosters by boosterName, flashes the buttons
 * every ten seconds, and prices every button from one base value.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoosterHandler : MonoBehaviour
{

    public BoosterButton clueButton;
    public BoosterButton blickButton;
    public BoosterButton rocketsButton;
    public BoosterButton bombButton;
    public GameObject BoostersContainer;

    Booster[] boosters = new Booster[0];

    public static BoosterHandler instance = null;

    private float boosterCounter = 0;

    public BoosterButton[] btns;

    private long baseCost = 50;


    private void Awake()
    {
        boosters = BoostersContainer.GetComponentsInChildren<Booster>();

        // Each Awake overwrites the static instance, so the last handler to wake is the one other
        // code reaches.
        instance = this;
    }


    private void Update()
    {

        boosterCounter += Time.deltaTime;
        if (boosterCounter > 10)
        {
            // The counter is reset to zero rather than reduced by 10, so any overshoot past ten
            // seconds is dropped.
            boosterCounter = 0;
            FlashAll();
        }

    }

    public void FlashAll()
    {
        float offsetTime = 0;
        foreach (BoosterButton boosterButton in btns)
        {
            boosterButton.Flash(offsetTime);
            // Flashes are staggered by 0.1 s in btns order: 0, 0.1, 0.2 and so on.
            offsetTime += 0.1f;
        }
    }

    public void ShowBooster(string name)
    {
        Booster booster = GetBooster(name);
        if (booster != null)
        {
            booster.Show();
        }
    }

    public Booster GetBooster(string name)
    {
        foreach (Booster booster in boosters)
        {
            if (name == booster.boosterName)
            {
                return booster;
            }
        }
        return null;
    }

    public long BaseCost
    {
        get
        {
            return baseCost;
        }
        set
        {
            baseCost = value;

            // For example, a base of 50 gives 50, 150, 200 and 500; button costs change only
            // through this setter.
            clueButton.Cost = baseCost;
            blickButton.Cost = baseCost * 3;
            rocketsButton.Cost = baseCost * 4;
            bombButton.Cost = baseCost * 10;

        }
    }
}
