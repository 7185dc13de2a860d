using UnityEngine;

/// <summary>
/// Holds the last instance to run Awake as a global access point.
/// </summary>
public class HouseRoofController : MonoBehaviour
{
    public static HouseRoofController Instance;
    private bool roofOn;

    public GameObject RoofObject;
    float fadingTime = 0.3f;

    void Awake()
    {
        Instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        //by default roof is on
        RoofOn = true;
        //inactivate it
        InactivateRoof(false);
    }

    public bool RoofOn { 
        get
        { return roofOn; }
        // Changing the flag also toggles lamps under the roof and every child IsoBoxCollider, even
        // when the value is unchanged.
        set {
            roofOn = value;
            //lamps should be off, if roof is off
            if (NightObject.instance != null && NightObject.instance.Lamps != null)
            {
                NightLamp[] lamps = NightObject.instance.Lamps;
                foreach (NightLamp lamp in lamps)
                {
                    if (lamp.hideUnderRoof)
                    {
                        // Lamps marked hideUnderRoof are shown only while the roof is off.
                        lamp.gameObject.SetActive(roofOn ? false : true);
                    }
                }
            }
            IsoTools.Physics.IsoBoxCollider[] colliders = GetComponentsInChildren<IsoTools.Physics.IsoBoxCollider>();
            //colliders should be activated/deactivated, depending on, if we roof is on or not
            foreach (IsoTools.Physics.IsoBoxCollider coll in colliders) {
                coll.enabled = value;
            }
        } 
    }

    public void ActivateRoof(bool withFading = false)
    {
        // Does nothing if the roof is already on, so repeated calls do not replay fades.
        if (!RoofOn)
        {
            if (withFading)
            {
                RoofObject.SetActive(true);
                var wallAnim = RoofObject.GetComponent<AlphaScript>();
                print(wallAnim.alpha);
                RoofObject.GetComponent<AlphaScript>().Animate(0f, 1f, fadingTime);
            }
            else
            {
                RoofObject.SetActive(true);
            }

            RoofOn = true;

            //Ok, it also needs to activate the roof of unlocked rooms
            foreach (HouseRoom hr in HouseHandler.instance.Rooms) {
                // Only unlocked rooms have their parts shown again, as InactivateRoof hides only
                // theirs; a locked room's parts are showing already.
                if (!hr.Unlocked)
                    continue;
                foreach (GameObject part in hr.unlockedParts) {
                    if (withFading)
                    {
                        var wallAnim = part.GetComponent<AlphaScript>();
                        if (wallAnim != null)
                        {
                            part.SetActive(true);
                            part.GetComponent<AlphaScript>().Animate(0f, 1f, fadingTime);
                        }
                        else
                        {
                            part.SetActive(true);
                        }
                    }
                    else
                    {
                        part.SetActive(true);
                    }
                }
            }
        }
    }


    public void InactivateRoof(bool withFading = false)
    {
        if (RoofOn)
        {
            if (withFading)
            {
                // When fading, the roof object stays active and is only faded to transparent.
                RoofObject.GetComponent<AlphaScript>().Animate(1f, 0f, fadingTime);
            }
            else
            {
                RoofObject.SetActive(false);
            }


            RoofOn = false;
            //Also unlocked rooms ...
            foreach (HouseRoom hr in HouseHandler.instance.Rooms)
            {
                foreach (GameObject part in hr.unlockedParts)
                {
                    // Only unlocked rooms have their parts hidden, as activation shows only theirs.
                    if (hr.Unlocked)
                    {
                        if (withFading)
                        {
                            var wallAnim = part.GetComponent<AlphaScript>();
                            // Parts without an AlphaScript cannot fade and are deactivated
                            // straight away.
                            if (wallAnim != null)
                            {
                                part.GetComponent<AlphaScript>().Animate(1f, 0f, fadingTime);
                            }
                            else
                            {
                                part.SetActive(false);
                            }
                        }
                        else
                        {
                            part.SetActive(false);
                        }
                    }
                }
            }
        }
    }
}
