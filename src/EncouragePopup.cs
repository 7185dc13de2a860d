/*
 * Each enable shows the text MetaGameManager.GetI2Term returns for a random key from
 * GameHandler.Geti2Category("Encourage"), and DisablePopup hides the popup.
 */
using System;
using System.Net.Mime;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class EncouragePopup : MonoBehaviour
{
    public TextMeshProUGUI encourageText;
    private int randomNum;
    private int previousNum;

    void Awake()
    {
        randomNum = UnityEngine.Random.Range(0, 16);
        previousNum = randomNum;
    }
    void OnEnable()
    {
        List<string> keys = GameHandler.Geti2Category("Encourage");
        // Integer Random.Range excludes its upper bound, so the index runs from 0 to keys.Count -
        // 1.
        string encourageKey = MetaGameManager.GetI2Term(keys[UnityEngine.Random.Range(0, keys.Count)]);
        encourageText.text = encourageKey;
    }

    public void DisablePopup()
    {
        gameObject.SetActive(false);
    }
}
