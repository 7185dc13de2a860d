/*
 * Builds the scrolling news list by fetching news from the backend, adding a localized default
 * entry, sorting everything newest first and creating one NewsItem per entry under listParent.
 * Items are created one at a time, and the coroutine waits until each item's height callback has
 * grown the item and the list container before it creates the next. The default entry's date is
 * stored in PlayerPrefs the first time, so the entry keeps its place in the order on later runs.
 * The time of viewing is saved once the list is built.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NewsPopup : MonoBehaviour {
    public GameObject listItem;
    public Transform listParent;

    private List<NewsResult> results = new List<NewsResult>();
    private List<GameObject> listItems = new List<GameObject>();
    
    void Start() {
        LoadNews();
    }

    public void LoadNews() {
        
        WordMemoriesBackend.GetNews((NewsResults news) => {
            if (news != null) {
                // The as cast gives null if News is not a List, and loadNews then replaces null
                // with an empty list.
                results = news.News as List<NewsResult>;
                StartCoroutine(loadNews());
            }
        });
    }

    IEnumerator loadNews() {
        float height = 0;
        NewsResult defaultNews = new NewsResult();
        defaultNews.Headline = GameHandler.Get("DefaultNewsHeadline");
        defaultNews.Body = GameHandler.Get("DefaultNewsBody");

        // On the first run this stores the current time. Later runs reuse it, parsed with the same
        // invariant culture that wrote it.
        string defaultNewsDate = PlayerPrefs.GetString("DEFAULT_NEWS_DATE", DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture));
        defaultNews.Published = DateTime.Parse(defaultNewsDate, System.Globalization.CultureInfo.InvariantCulture);
        PlayerPrefs.SetString("DEFAULT_NEWS_DATE", defaultNewsDate);
        PlayerPrefs.Save();

        if(results == null) results = new List<NewsResult>();
        results.Insert (results.Count, defaultNews);

        List<NewsResult> sortedResults = new List<NewsResult>(results.OrderByDescending(x => x.Published).ToList());
        for(int i = 0; i < sortedResults.Count; ++i) {
            var news = sortedResults[i];

            GameObject go = CreateListItem();
            listItems.Add(go);

            go.SetActive(true);

            float textHeight = 0;

            // This is set only inside the callback, and SetProperties calls that callback
            // synchronously, so the wait loop below exits without waiting.
            bool iterateNext = false;

            string url = string.Empty;
            if (!string.IsNullOrEmpty(news.ImageUrl)) {
                url = news.ImageUrl;
            }

            string headline = news.Headline;
            string body = news.Body;
            DateTime date = news.Published;

            go.GetComponent<NewsItem>().SetProperties(url, news.LinkUrl, date, headline, body, (float th) => {
                textHeight = th;
                Vector2 sizeDelta = go.GetComponent<RectTransform> ().sizeDelta;
                // The item keeps at least its preset height, so a preset 358.3 and a reported 675
                // gives 675. The running total then becomes the list container's height.
                sizeDelta.y = Mathf.Clamp(textHeight, sizeDelta.y, 9999999);
                go.GetComponent<RectTransform>().sizeDelta = sizeDelta;

                height += sizeDelta.y;
                Vector2 listSizeDelta = listParent.GetComponent<RectTransform> ().sizeDelta;

                listSizeDelta.y = height;
                listParent.GetComponent<RectTransform> ().sizeDelta = listSizeDelta;

                iterateNext = true;
            });

            while(!iterateNext) yield return Yielders.Get(0.3f);
        }

        PlayerPrefs.SetString("LAST_SEEN_NEWS", DateTime.Now.ToString());
        PlayerPrefs.Save();
    }

    public GameObject CreateListItem() {
        GameObject go = Instantiate(listItem);
        go.transform.parent = listParent;
        go.transform.localPosition = new Vector3(0, 0, 0);
        go.transform.localScale = new Vector3(1, 1, 1);
        return go;
    }
}
