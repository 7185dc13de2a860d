/*
 * Plays coin reward animations from one scene-wide instance. Each overload family fills in
 * defaults (8 batches, simul coins per batch, spawnSpeed pause) and starts a coroutine that clones
 * a coin prefab batch by batch under coinParent. The plain AddCoins path also shows a "+amount"
 * text that fades in, grows and fades out; the album path points each coin's AddedCoinNew target
 * at a given position; the 3D path only spawns coins.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AddCoinVisual : MonoBehaviour
{
    public GameObject addedCoin;
    public GameObject addedCoin3D;
    public GameObject addedCoinAlbum;
    public Transform coinParent;
    public TextMeshPro CoinsAmount;
    public float addTime;
    public Transform startPos;
    public Transform endPos;

    public static AddCoinVisual instance = null;
    public float spawnSpeed = .1f;
    public int simul = 2;
    /// <summary>
    /// The first instance becomes the shared one; later ones destroy their own GameObject, and the
    /// amount text starts hidden.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != null)
        {
            Destroy(gameObject);
        }
        CoinsAmount.gameObject.SetActive(false);
    }

    public void AddCoins(int realAmount)
    {
        AddCoins(realAmount, 8, simul, spawnSpeed);
    }

    public void AddCoins(int realAmount, int amount)
    {
        AddCoins(realAmount, amount, simul, spawnSpeed);
    }

    public void AddCoins(int realAmount, int amount, int simultaneously)
    {
        AddCoins(realAmount, amount, simultaneously, spawnSpeed);
    }

    /// <summary>
    /// realAmount only sets the text; amount and simultaneously set how many coins fly, amount *
    /// simultaneously in all, so the defaults give 8 * 2 = 16.
    /// </summary>
    public void AddCoins(int realAmount, int amount, int simultaneously, float spawnRate)
    {
        CoinsAmount.text = "+" + realAmount.ToString();
        StartCoroutine(addCoins(amount, simultaneously, spawnRate));
    }

    private IEnumerator addCoins(int amount, int simultaneously, float spawnSpeed)
    {
        StartCoroutine(AnimateAmountText());
        // Each outer pass spawns one batch and then yields Yielders.Get(spawnSpeed), so with
        // defaults the last batch starts after seven pauses of 0.1.
        for (int i = 0; i < amount; i++)
        {
            for (int j = 0; j < simultaneously; j++)
            {
                GameObject obj = Instantiate(addedCoin, new Vector3(0, 0, -45), Quaternion.identity);
                // SetParent keeps world position by default, so coins stay at the spawn point
                // while joining coinParent.
                obj.transform.SetParent(coinParent);
                obj.SetActive(true);
            }
            yield return Yielders.Get(spawnSpeed);
        }
    }

    /// <summary>
    /// Hides the text, waits 0.4 s, fades it in over 0.4 s while scaling 1 to 1.2 over 1 s, then
    /// after that second fades it out over 0.4 s.
    /// </summary>
    public IEnumerator AnimateAmountText()
    {
        CoinsAmount.gameObject.SetActive(false);
        yield return Yielders.Get(0.4f);
        CoinsAmount.alpha = 0;
        CoinsAmount.gameObject.SetActive(true);
        CoinsAmount.GetComponent<AlphaScript>().Animate(0, 1, 0.4f);
        CoinsAmount.transform.localScale = new Vector3(1, 1, 1);
        LeanTween.scale(CoinsAmount.gameObject, new Vector3(1.2f, 1.2f, 1.2f), 1f);
        yield return Yielders.Get(1f);
        CoinsAmount.GetComponent<AlphaScript>().Animate(1, 0, 0.4f);
    }

    public void AddCoinsAlbum(Vector3 pos)
    {
        AddCoinsAlbum(pos, 8, simul, spawnSpeed);
    }

    public void AddCoinsAlbum(Vector3 pos, int amount)
    {
        AddCoinsAlbum(pos, amount, simul, spawnSpeed);
    }

    public void AddCoinsAlbum(Vector3 pos, int amount, int simultaneously)
    {
        AddCoinsAlbum(pos, amount, simultaneously, spawnSpeed);
    }

    public void AddCoinsAlbum(Vector3 pos, int amount, int simultaneously, float spawnRate)
    {
        StartCoroutine(addCoinsAlbum(pos, amount, simultaneously, spawnRate));
    }

    private IEnumerator addCoinsAlbum(Vector3 pos, int amount, int simultaneously, float spawnSpeed)
    {
        for (int i = 0; i < amount; i++)
        {
            for (int j = 0; j < simultaneously; j++)
            {
                GameObject obj = Instantiate(addedCoinAlbum, new Vector3(0, 0, 0.1f), Quaternion.identity);
                obj.transform.SetParent(coinParent);
                obj.SetActive(true);

                // Each clone's target is moved to pos in local space, which sets where that coin
                // heads.
                obj.GetComponent<AddedCoinNew>().target.localPosition = pos;
            }
            yield return Yielders.Get(spawnSpeed);
        }
    }

    public void AddCoins3D()
    {
        AddCoins3D(8, simul, spawnSpeed);
    }

    public void AddCoins3D(int amount)
    {
        AddCoins3D(amount, simul, spawnSpeed);
    }

    public void AddCoins3D(int amount, int simultaneously)
    {
        AddCoins3D(amount, simultaneously, spawnSpeed);
    }

    public void AddCoins3D(int amount, int simultaneously, float spawnRate)
    {
        StartCoroutine(addCoins3D(amount, simultaneously, spawnRate));
    }

    private IEnumerator addCoins3D(int amount, int simultaneously, float spawnSpeed)
    {
        for (int i = 0; i < amount; i++)
        {
            for (int j = 0; j < simultaneously; j++)
            {
                GameObject obj = Instantiate(addedCoin3D, new Vector3(0, 0, 2), Quaternion.identity);
                obj.transform.SetParent(coinParent);
                obj.SetActive(true);
            }
            yield return Yielders.Get(spawnSpeed);
        }
    }
}
