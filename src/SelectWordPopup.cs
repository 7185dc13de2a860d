/*
 * Fills a popup with one instantiated word item per string, each parented under one transform at
 * zero position and unit scale, and grows the scroll content by 50 units per word. OnDisable
 * destroys the created items; the next CreateWords clears the list and builds a fresh set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class SelectWordPopup : MonoBehaviour
{

    public GameObject wordPrefab;

    public RectTransform content;
    public RectTransform parent;

    private List<GameObject> words = new List<GameObject>();

    private void OnDisable()
    {
        for (int i = 0; i < words.Count; i++)
        {
            Destroy(words[i]);
        }
    }

    public void CreateWords(params string[] words)
    {
        this.words.Clear();
        // Runs from the last index down, so items are created and appended in reverse order while
        // each keeps its original index through SetIndex; for three words the indices are 2, 1, 0.
        for (int i = words.Length - 1; i >= 0; i--)
        {
            GameObject wordObject = Instantiate(wordPrefab);
            wordObject.transform.parent = parent;
            wordObject.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            wordObject.transform.localScale = new Vector3(1f, 1f, 1f);
            wordObject.GetComponent<WordItem>().SetIndex(i);
            wordObject.SetActive(true);
            this.words.Add(wordObject);
        }
        Vector2 vector = content.sizeDelta;
        // words here is the parameter, so three strings make the content 150 units tall.
        vector.y = 50 * words.Length;
        content.sizeDelta = vector;
    }

}
