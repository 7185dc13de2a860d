using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays the level's letters out as pooled bricks in a circle, builds a word from a swipe over them,
/// and on release fills the matching answer row, logs a bonus word, or shakes the word away.
/// </summary>
public class BrickSpawner : MonoBehaviour
{
    public BasePuzzleHandler handler;
    public GameObject letterBrick;

    public int bufferSize = 20;
    public float radius = 1.6f;

    // Where the word being swiped is spelled out, in local space above the circle.
    public Vector3 previewPosition = new Vector3(0, 2.6f, -1);
    public float previewSpacing = 0.6f;
    public float previewScale = 0.6f;

    public LineRenderer line;

    // The first bonus word's tutorial, shown once.
    public FirstExtraWord firstExtraWord;

    public List<GameObject> activePool = new List<GameObject>();
    public int completeOrder;
    public bool isShuffling;

    List<GameObject> pool = new List<GameObject>();
    List<BrickLetter> selected = new List<BrickLetter>();
    List<BrickLetter> preview = new List<BrickLetter>();
    List<(int index, char letter, string word)> savedClues = new List<(int, char, string)>();
    List<string> foundExtraWords = new List<string>();

    Transform lineCollider;
    Vector3 pointer;
    bool selecting;
    bool sendingExtraWord;
    bool extraWordProgressLoaded;

    void Awake()
    {
        // The pointer's trigger: bricks it enters call MovedOver (BrickLetter.OnTriggerEnter).
        GameObject lc = new GameObject("LineCollider");
        lc.transform.parent = this.transform;
        BoxCollider box = lc.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(0.2f, 0.2f, 2f);
        lc.AddComponent<Rigidbody>().isKinematic = true;
        lc.SetActive(false);
        lineCollider = lc.transform;

        for (int i = 0; letterBrick != null && i < bufferSize; i++)
        {
            pool.Add(CreateBrick());
        }
    }

    GameObject CreateBrick()
    {
        GameObject obj = Instantiate(letterBrick) as GameObject;
        obj.SetActive(false);
        obj.transform.parent = this.transform;
        return obj;
    }

    /// <summary>
    /// An inactive pooled brick that nobody holds yet; the pool grows when all are in use.
    /// </summary>
    public GameObject GetAvailableBrick()
    {
        foreach (GameObject brick in pool)
        {
            if (!brick.activeSelf && !activePool.Contains(brick))
            {
                return brick;
            }
        }
        GameObject obj = CreateBrick();
        pool.Add(obj);
        return obj;
    }

    BrickLetter PrepareBrick(char letter, bool inCircle)
    {
        BrickLetter bl = GetAvailableBrick().GetComponent<BrickLetter>();
        LeanTween.cancel(bl.gameObject);
        bl.name = "Letter";
        bl.savedScale = letterBrick.transform.localScale;
        bl.savedRot = letterBrick.transform.localEulerAngles;
        bl.Letter = letter;
        bl.isClue = false;
        bl.canCollideWithLine = inCircle;
        bl.SetParticlesActive(false);
        bl.meshRenderer.material.color = bl.StandardColorTint;
        bl.transform.localScale = bl.savedScale;
        bl.transform.localEulerAngles = bl.savedRot;
        return bl;
    }

    /// <summary>
    /// One brick for each letter the words need, shuffled around a circle, hidden until
    /// FadeInActive.
    /// </summary>
    public void SpawnBricks(string[] words)
    {
        CancelSelection();
        foundExtraWords.Clear();

        // Each letter as many times as the word using it most needs it.
        Dictionary<char, int> counts = new Dictionary<char, int>();
        List<char> letters = new List<char>();
        foreach (string word in words)
        {
            foreach (char c in word)
            {
                int have;
                counts.TryGetValue(c, out have);
                for (int inWord = word.Split(c).Length - 1; have < inWord; have++)
                {
                    letters.Add(c);
                }
                counts[c] = have;
            }
        }

        for (int n = letters.Count - 1; n > 0; n--)
        {
            int k = UnityEngine.Random.Range(0, n + 1);
            char value = letters[k];
            letters[k] = letters[n];
            letters[n] = value;
        }

        for (int i = 0; i < letters.Count; i++)
        {
            // Starts at the top and goes round the circle.
            float angle = Mathf.PI / 2 + i * 2 * Mathf.PI / letters.Count;
            BrickLetter bl = PrepareBrick(letters[i], true);
            bl.name = "Brick" + i;
            bl.transform.localPosition = new Vector3(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius, 0);
            bl.Alpha = 0;
            bl.gameObject.SetActive(true);
            activePool.Add(bl.gameObject);
        }

        // Plain rows have no word of their own; each gets one of the level's words of its length so
        // clues and saved progress know their letters.
        foreach (string word in words)
        {
            foreach (AnswerWord aw in handler.answerSpawner.answerWords)
            {
                if (aw.Word == word)
                {
                    break;
                }
                if (aw.Word.Length == 0 && aw.count == word.Length)
                {
                    aw.Word = word;
                    break;
                }
            }
        }
    }

    public void Clear()
    {
        CancelSelection();
        foreach (GameObject brick in activePool)
        {
            brick.SetActive(false);
        }
        activePool = new List<GameObject>();
        savedClues.Clear();
    }

    /// <summary>
    /// onDone runs once every active brick has faded in, or at once when there are none.
    /// </summary>
    public void FadeInActive(float time, Action onDone)
    {
        int left = activePool.Count;
        if (left == 0)
        {
            if (onDone != null)
            {
                onDone();
            }
            return;
        }
        foreach (GameObject brick in activePool.ToArray())
        {
            brick.GetComponent<BrickLetter>().FadeIn(time, () =>
            {
                left--;
                if (left == 0 && onDone != null)
                {
                    onDone();
                }
            });
        }
    }

    public void AddSavedClue(int index, char letter, string word)
    {
        savedClues.Add((index, letter, word));
    }

    /// <summary>
    /// Puts a brick on every saved answer slot: a clue unless its word is among the solved words.
    /// </summary>
    public void SpawnSavedBricks()
    {
        foreach (var clue in savedClues)
        {
            AnswerLetter slot = null;
            foreach (GameObject go in handler.answerSpawner.activePool)
            {
                AnswerLetter al = go.GetComponent<AnswerLetter>();
                if (al.charIndex == clue.index && al.answerWord.Word == clue.word)
                {
                    slot = al;
                    break;
                }
            }
            if (slot == null || slot.brickLetter != null)
            {
                continue;
            }

            BrickLetter bl = PrepareBrick(clue.letter, false);
            bl.isClue = Array.IndexOf(handler.completedWords, clue.word) < 0;
            bl.Alpha = 0;
            bl.gameObject.SetActive(true);
            activePool.Add(bl.gameObject);
            PutInSlot(bl, slot, false);
        }
        savedClues.Clear();

        foreach (string word in handler.completedWords)
        {
            if (word.Length == 0)
            {
                continue;
            }
            AnswerWord aw = handler.answerSpawner.GetRowFromLength(word.Length, word);
            if (aw != null)
            {
                aw.completed = true;
                aw.Word = word;
            }
        }
    }

    /// <summary>
    /// Gives the slot (and any crossing slot on the same cell) the brick, flying it there or
    /// placing it at once.
    /// </summary>
    void PutInSlot(BrickLetter bl, AnswerLetter slot, bool animate)
    {
        slot.brickLetter = bl;
        foreach (GameObject go in handler.answerSpawner.activePool)
        {
            if (go != slot.gameObject && go.transform.localPosition.Equals(slot.transform.localPosition))
            {
                go.GetComponent<AnswerLetter>().brickLetter = bl;
            }
        }

        GameObject brick = bl.gameObject;
        float s = 0.7f * slot.transform.lossyScale.x;
        Vector3 target = new Vector3(slot.transform.position.x, slot.transform.position.y, brick.transform.position.z);
        brick.transform.localRotation = Quaternion.Euler(Vector3.zero);
        if (!animate)
        {
            brick.transform.position = target;
            brick.transform.localPosition = new Vector3(brick.transform.localPosition.x, brick.transform.localPosition.y, -0.01f);
            brick.transform.localScale = new Vector3(s, s, s);
            return;
        }
        LeanTween.scale(brick, new Vector3(s, s, s), 0.4f).setEase(LeanTweenType.easeOutQuad);
        LeanTween.move(brick, target, 0.4f).setEase(LeanTweenType.easeOutQuad).setOnComplete(() =>
        {
            brick.transform.localPosition = new Vector3(brick.transform.localPosition.x, brick.transform.localPosition.y, -0.01f);
        });
    }

    /// <summary>
    /// A clue or joker letter that fills the last empty slot wins the level once it has landed.
    /// </summary>
    void Update()
    {
        if (!selecting && !Booster.isShowingBooster)
        {
            CheckIfWon();
        }
    }

    public void ClickedBrick(BrickLetter brick)
    {
        if (selecting || Booster.isShowingBooster)
        {
            return;
        }
        selecting = true;
        lineCollider.position = new Vector3(brick.transform.position.x, brick.transform.position.y, this.transform.position.z);
        lineCollider.gameObject.SetActive(true);
        pointer = brick.transform.position;
        Select(brick);
    }

    /// <summary>
    /// The swipe entered a brick: a new one is added, the one before the last takes the last back.
    /// </summary>
    public void MovedOver(BrickLetter brick)
    {
        if (!selecting)
        {
            return;
        }
        int index = selected.IndexOf(brick);
        if (index < 0)
        {
            Select(brick);
        }
        else if (index == selected.Count - 2)
        {
            BrickLetter last = selected[selected.Count - 1];
            selected.RemoveAt(selected.Count - 1);
            last.ReleaseAnimation();
            BrickLetter shown = preview[preview.Count - 1];
            preview.RemoveAt(preview.Count - 1);
            activePool.Remove(shown.gameObject);
            shown.gameObject.SetActive(false);
            LayoutPreview();
            DrawLine();
        }
    }

    void Select(BrickLetter brick)
    {
        selected.Add(brick);
        brick.SelectAnimation();

        BrickLetter shown = PrepareBrick(brick.Letter, false);
        shown.transform.localScale = shown.savedScale * previewScale;
        shown.Alpha = 1;
        shown.gameObject.SetActive(true);
        activePool.Add(shown.gameObject);
        preview.Add(shown);
        LayoutPreview();
        DrawLine();
    }

    void LayoutPreview()
    {
        for (int i = 0; i < preview.Count; i++)
        {
            float x = (i - (preview.Count - 1) / 2f) * previewSpacing;
            preview[i].transform.localPosition = previewPosition + new Vector3(x, 0, 0);
        }
    }

    void DrawLine()
    {
        if (line == null)
        {
            return;
        }
        line.positionCount = selecting ? selected.Count + 1 : 0;
        for (int i = 0; selecting && i < selected.Count; i++)
        {
            line.SetPosition(i, selected[i].transform.position);
        }
        if (selecting)
        {
            line.SetPosition(selected.Count, pointer);
        }
    }

    /// <summary>
    /// The pointer moved while held (world position); the line's end and trigger follow it.
    /// </summary>
    public void PointerMoved(Vector3 worldPosition)
    {
        if (!selecting)
        {
            return;
        }
        pointer = new Vector3(worldPosition.x, worldPosition.y, this.transform.position.z);
        lineCollider.position = pointer;
        DrawLine();
    }

    /// <summary>
    /// The pointer was released: the spelled word is checked.
    /// </summary>
    public void Release()
    {
        if (!selecting)
        {
            return;
        }
        string word = string.Empty;
        foreach (BrickLetter bl in selected)
        {
            word += bl.Letter;
        }
        List<BrickLetter> shown = preview;
        preview = new List<BrickLetter>();
        CancelSelection();
        CheckWord(word, shown);
    }

    void CancelSelection()
    {
        foreach (BrickLetter bl in selected)
        {
            bl.ReleaseAnimation();
        }
        foreach (BrickLetter bl in preview)
        {
            activePool.Remove(bl.gameObject);
            bl.gameObject.SetActive(false);
        }
        selected.Clear();
        preview.Clear();
        selecting = false;
        if (lineCollider != null)
        {
            lineCollider.gameObject.SetActive(false);
        }
        DrawLine();
    }

    void CheckWord(string word, List<BrickLetter> shown)
    {
        if (word.Length < 2)
        {
            DropWord(shown, false);
            return;
        }

        Data.Moves++;

        int index = Array.IndexOf(handler.activeWords, word);
        if (index >= 0 && handler.completedWords[index] != word)
        {
            AnswerWord aw = handler.answerSpawner.GetRowFromLength(word.Length, word);
            if (aw != null)
            {
                SolveWord(index, aw, shown);
                return;
            }
        }
        else if (index < 0 && Array.IndexOf(handler.possibleWords, word) >= 0 && !foundExtraWords.Contains(word))
        {
            foundExtraWords.Add(word);
            DropWord(shown, false);
            AddExtraWord(word);
            return;
        }

        DropWord(shown, true);
    }

    void DropWord(List<BrickLetter> shown, bool wrong)
    {
        foreach (BrickLetter bl in shown)
        {
            activePool.Remove(bl.gameObject);
            if (wrong)
            {
                bl.WrongAnimation();
            }
            else
            {
                bl.FadeOut(0.2f, () => bl.gameObject.SetActive(false));
            }
        }
    }

    /// <summary>
    /// The spelled bricks fly into the word's empty slots; slots already showing a letter keep it.
    /// </summary>
    void SolveWord(int index, AnswerWord aw, List<BrickLetter> shown)
    {
        handler.completedWords[index] = aw.Word = handler.activeWords[index];
        aw.completed = true;
        AchievementsManager.Instance.SolvedWord(aw.Word, handler.imageInformation.clr.CoinWord == index + 1);
        completeOrder++;

        for (int i = 0; i < shown.Count; i++)
        {
            AnswerLetter slot = aw.answerLetters[i];
            BrickLetter bl = shown[i];
            if (slot.brickLetter != null)
            {
                BrickLetter clue = slot.brickLetter;
                clue.isClue = false;
                clue.meshRenderer.material.color = clue.StandardColorTint;
                clue.Alpha = clue.Alpha;
                activePool.Remove(bl.gameObject);
                bl.FadeOut(0.2f, () => bl.gameObject.SetActive(false));
                continue;
            }
            PutInSlot(bl, slot, true);
        }

        handler.SaveProgress();
        CheckIfWon();
    }

    /// <summary>
    /// The level is won once every answer slot shows a letter or belongs to a solved word (the bomb
    /// lays only the unsolved words' letters again); wait lets the last letters land.
    /// </summary>
    public void CheckIfWon(bool wait = true)
    {
        if (handler.playingWinAnimation || handler.answerSpawner.activePool.Count == 0)
        {
            return;
        }
        foreach (GameObject go in handler.answerSpawner.activePool)
        {
            AnswerLetter al = go.GetComponent<AnswerLetter>();
            if (al.brickLetter == null && (al.answerWord == null || !al.answerWord.completed))
            {
                return;
            }
        }
        handler.playingWinAnimation = true;
        StartCoroutine(won(wait));
    }

    IEnumerator won(bool wait)
    {
        if (wait)
        {
            yield return Yielders.Get(0.6f);
        }
        handler.Won();
    }

    ExtraWordHandler ExtraWords()
    {
        return PuzzleUIHandler.Instance != null ? PuzzleUIHandler.Instance.extraWordHandler : null;
    }

    /// <summary>
    /// Bonus words wait in PlayerPrefs until the server has taken them.
    /// </summary>
    List<string> ExtraWordQueue()
    {
        string saved = PlayerPrefs.GetString("EXTRA_WORDS_QUEUE", string.Empty);
        return new List<string>(saved.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
    }

    void SaveExtraWordQueue(List<string> queue)
    {
        PlayerPrefs.SetString("EXTRA_WORDS_QUEUE", string.Join(",", queue));
        PlayerPrefs.Save();
    }

    void AddExtraWord(string word)
    {
        PlayerPrefs.SetInt("EXTRA_WORDS_FOUND", PlayerPrefs.GetInt("EXTRA_WORDS_FOUND", 0) + 1);
        List<string> queue = ExtraWordQueue();
        queue.Add(word);
        SaveExtraWordQueue(queue);
        CheckExtraWordsInQueue();
    }

    /// <summary>
    /// Loads the bonus-word progress once, then sends the queued bonus words one by one, showing
    /// the progress popup for each; a word the server did not answer stays queued.
    /// </summary>
    public void CheckExtraWordsInQueue()
    {
        if (sendingExtraWord)
        {
            return;
        }
        ExtraWordHandler ewh = ExtraWords();
        if (!extraWordProgressLoaded)
        {
            sendingExtraWord = true;
            WordMemoriesBackend.GetExtraWordProgress((ExtraWordProgressResults results) =>
            {
                sendingExtraWord = false;
                extraWordProgressLoaded = true;
                if (results != null && results.Success && ewh != null)
                {
                    ewh.ewpr = results;
                    ewh.SetValues();
                }
                CheckExtraWordsInQueue();
            });
            return;
        }

        List<string> queue = ExtraWordQueue();
        if (queue.Count == 0)
        {
            return;
        }
        string word = queue[0];
        sendingExtraWord = true;
        WordMemoriesBackend.LogExtraWord(word, (LogExtraWordResults results) =>
        {
            sendingExtraWord = false;
            if (results == null)
            {
                return;
            }
            List<string> left = ExtraWordQueue();
            left.Remove(word);
            SaveExtraWordQueue(left);

            if (results.Success && ewh != null)
            {
                // A reward fills the bar; the reward popup pays it out and empties it.
                if (results.ReceivedReward > 0)
                {
                    ewh.reward += results.ReceivedReward;
                    ewh.progressWords = ewh.maxWords;
                }
                else
                {
                    ewh.progressWords = results.ProgressWords;
                }
                if (PopupHandler.Instance != null)
                {
                    PopupHandler.Instance.ShowExtraWordProgressPopup();
                    // At the maximum the reward popup follows the bar; its claim pays the coins.
                    if (ewh.reward > 0)
                    {
                        PopupHandler.Instance.ShowExtraWordInfoPopup();
                    }
                }
                // The first bonus word ever also shows where bonus words are counted.
                if (firstExtraWord != null && PlayerPrefs.GetInt("FIRST_EXTRA_WORD_SHOWN", 0) == 0)
                {
                    PlayerPrefs.SetInt("FIRST_EXTRA_WORD_SHOWN", 1);
                    firstExtraWord.gameObject.SetActive(true);
                }
            }
            CheckExtraWordsInQueue();
        });
    }
}
