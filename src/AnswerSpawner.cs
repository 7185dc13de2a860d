/*
 * Lays out the answer slots for a level's words as pooled letter objects, either as an
 * interlocking crossword or, when no crossword is available, as centred rows of words.
 * GenerateBestCrossword is the entry point. It reuses a layout string from the level data or
 * PlayerPrefs, or else tries ten seeded generations through SpawnCrosswordAnswers and stores the
 * most compact one, then hands the result to RenderCrossword or SpawnBasicAnswers. Both renderers
 * rebuild activePool and answerWords, which GetRowFromLength, Clear and the fade methods then work
 * on. Letter objects come from a pool filled in Awake and grown on demand by GetAvailableAnswer.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

public class AnswerSpawner : MonoBehaviour
{
    /// <summary>
    /// Its imageInformation.clr supplies the stored layout string, LevelId for the layout key, and
    /// LevelOrder for the last-layout key and the failure event; ClearProgress is called when a
    /// level's layout changes.
    /// </summary>
    public BasePuzzleHandler handler;
    public GameObject letterAnswer;

    /// <summary>
    /// Letter objects created up front in Awake; GetAvailableAnswer instantiates more once all of
    /// them are active.
    /// </summary>
    public int bufferSize = 50;
    /// <summary>
    /// RenderCrossword places the grid at this sprite's local y and shrinks it to fit inside the
    /// sprite's bounds.
    /// </summary>
    public SpriteRenderer ScaleSprite;

    public string[] savedWordsArray = new string[0];

    /// <summary>
    /// Crossword layout to draw, set from a stored string or from the best generation; it stays
    /// null when neither exists, so the row layout is used instead.
    /// </summary>
    List<CrossedWord> CrToShow = new List<CrossedWord>();
    List<GameObject> pool;
    List<GameObject> tileslist = new List<GameObject>();

    /// <summary>
    /// Letters made visible by the latest render, in placement order; each render assigns a new
    /// list rather than emptying the old one.
    /// </summary>
    public List<GameObject> activePool;
    /// <summary>
    /// One entry per displayed word, each holding its letters in order; GetRowFromLength searches
    /// it.
    /// </summary>
    public List<AnswerWord> answerWords;

    /// <summary>
    /// Layouts from one GenerateBestCrossword call, one for each seed whose attempt placed every
    /// word.
    /// </summary>
    public List<CrosswordList> generations = new List<CrosswordList>();
    /// <summary>
    /// Filled by BuildRow with the words in display order; pairedListInteger holds a parallel
    /// marker per word, where 1 opens a new row and 0 continues the current row.
    /// </summary>
    public List<string> pairedList = new List<string>();
    public List<int> pairedListInteger = new List<int>();

    /// <summary>
    /// For each row, the distance between the centres of its first and last cells, that is letters
    /// plus one-cell gaps minus one; SpawnBasicAnswers centres rows with it.
    /// </summary>
    public List<float> rowLength = new List<float>();
    public int savedCoinWord = 0;
    public int saveNumb;
    /// <summary>
    /// Seed of the generation last picked; loading a stored layout leaves it unchanged.
    /// </summary>
    public int bestState;

    /// <summary>
    /// Prefills the pool with bufferSize inactive copies of letterAnswer parented to this object,
    /// so renders normally reuse objects instead of instantiating new ones.
    /// </summary>
    void Awake ()
    {
        pool = new List<GameObject>();
        for(int i = 0; i < bufferSize; i++)
        {
            GameObject obj = Instantiate(letterAnswer) as GameObject;
            obj.SetActive(false);
            obj.transform.parent = this.transform;
            pool.Add(obj);
        }
    }


    /// <summary>
    /// Returns the first word in answerWords that is not completed, has exactly length letters, and
    /// either carries the given word or has an empty Word; returns null if there is none.
    /// Row-layout words never get a Word, so there only length and completion decide; crossword
    /// words must match the text exactly.
    /// </summary>
    public AnswerWord GetRowFromLength(int length, string word)
    {
        foreach (var item in answerWords)
        {
            if (item.count == length && !item.completed)
            {
                if (word != item.Word && item.Word.Length != 0)
                {
                    continue;
                }
                return item;
            }
        }
        return null;
    }


    /// <summary>
    /// Deactivating returns the letters to the pool for GetAvailableAnswer; activePool itself keeps
    /// its entries.
    /// </summary>
    public void Clear()
    {
        for (int i = 0; i < activePool.Count; i++)
        {
            activePool[i].SetActive(false);
        }
    }

    /// <summary>
    /// Fades every active letter and invokes onComplete once, when the first fade finishes, while
    /// the others may still be running. With an empty activePool the callback never runs.
    /// </summary>
    public void FadeOutActive(float time = 0.5f, Action onComplete = null)
    {
        bool cleared = false;
        foreach (var item in activePool)
        {
            item.GetComponent<AnswerLetter>().FadeOut(time, () => {
                if (!cleared && onComplete != null)
                {
                    onComplete();
                }
                cleared = true;
            });
        }
    }

    /// <summary>
    /// Counterpart of FadeOutActive with the same once-only callback, fired by the first letter to
    /// finish.
    /// </summary>
    public void FadeInActive(float time = 0.5f, Action onComplete = null)
    {
        bool cleared = false;
        foreach (var item in activePool)
        {
            item.GetComponent<AnswerLetter>().FadeIn(time, () => {
                if (!cleared && onComplete != null)
                {
                    onComplete();
                }
                cleared = true;
            });
        }
    }

    /// <summary>
    /// coinWord is the 1-based position in words of the word that is drawn as the bonus word.
    /// </summary>
    public void GenerateBestCrossword(int coinWord, params string[] words)
    {
        generations.Clear();
        // Reset so that when no stored layout exists and every generation fails, CrToShow stays
        // null and the row layout is drawn.
        CrToShow = null;

        // A layout string shipped with the level takes precedence; an empty one falls back to the
        // layout saved earlier for this LevelId.
        string sv = handler.imageInformation.clr.CrosswordString;
        if(sv.Length == 0)
        {
            sv = PlayerPrefs.GetString("CROSSWORD_LEVEL_"+ handler.imageInformation.clr.LevelId);
        }


        if (sv.Length > 0)
        {
            LoadCrosswordLevel(sv);
        }
        else
        {
            // Ten attempts seeded 1 to 10; the seed is recorded with each successful layout as
            // randomState.
            int rs = 10;
            for(int i = 0; i < rs; i++)
            {
                UnityEngine.Random.InitState(1 + i);
                SpawnCrosswordAnswers(coinWord, 1 + i, words);
            }

           // A lower score means a shorter bounding-box diagonal; OrderBy is stable, so equal
           // scores keep the lower seed first.
           generations = generations.OrderBy(s => s.score).ToList();

            if (generations.Count > 0)
            {
                CrToShow = generations[0].CrossWordsToKeep;
                bestState = generations[0].randomState;
                SaveCrosswordLevel(CrToShow);
                // Re-read so that sv holds exactly the saved string for the last-layout comparison
                // below.
                sv = PlayerPrefs.GetString("CROSSWORD_LEVEL_" + handler.imageInformation.clr.LevelId);
            }
            else
            {
                Debug.LogError("Couldnt generate crossword for this level");
                Dictionary<string, string> values = new Dictionary<string, string>();
                values.Add("order", handler.imageInformation.clr.LevelOrder + "");
                if(!Application.isEditor)
                Jallano.LogEvent("level_crossword_failed", values);
            }
        }

        // sv is the layout drawn below, stored or freshly generated; it stays empty when generation
        // failed.
        string savedCrossword = sv;
        // The default is the current layout, so the first visit never clears progress. Afterwards
        // progress is cleared whenever the drawn layout differs from the one recorded for this
        // LevelOrder, including a switch to or from an empty string.
        string last = PlayerPrefs.GetString("LAST_CR_GEN_" + handler.imageInformation.clr.LevelOrder, savedCrossword);
        if (!last.Equals(savedCrossword))
        {
            handler.ClearProgress();
        }
        PlayerPrefs.SetString("LAST_CR_GEN_" + handler.imageInformation.clr.LevelOrder, savedCrossword);
        PlayerPrefs.Save();

        if (CrToShow != null)
        {
            RenderCrossword(coinWord, words);
        }
        else
        {
            SpawnBasicAnswers(coinWord, words);
        }
    }


    /// <summary>
    /// Stores each word's ToString followed by '/', so three words give "A/B/C/", under
    /// CROSSWORD_LEVEL_ plus LevelId.
    /// </summary>
    public void SaveCrosswordLevel(List<CrossedWord> words)
    {
        string crosswordString = "";
        foreach (var item in words)
        {
            crosswordString += item.ToString() + "/";
        }
        PlayerPrefs.SetString("CROSSWORD_LEVEL_" + handler.imageInformation.clr.LevelId, crosswordString);
        PlayerPrefs.Save();
    }


    /// <summary>
    /// Splits on '/' and skips empty pieces, such as the one after the trailing separator; each
    /// piece goes to the CrossedWord string constructor.
    /// </summary>
    public void LoadCrosswordLevel(string levels)
    {
        List<CrossedWord> loadedWords = new List<CrossedWord>();
        string[] words = levels.Split('/');
        foreach (var item in words)
        {
            if (item.Length == 0)
            {
                continue;
            }
           loadedWords.Add(new CrossedWord(item));
        }

        CrToShow = loadedWords;
    }

    /// <summary>
    /// Builds one candidate crossword per word and records the best candidate as a generation only
    /// if it placed every word. Each attempt starts the grid with one word, then repeatedly tries
    /// to cross another remaining word through a matching letter of a placed word, using
    /// UnityEngine.Random as seeded by the caller.
    /// </summary>
    public void SpawnCrosswordAnswers(int coinWord, int randomState, params string[] words)
    {
        List<CrossedWord> allWords = new List<CrossedWord>();
        foreach (var item in words)
        {
            allWords.Add(new CrossedWord(item, string.Empty));
        }



        List<CrossedWord> bestGuess = new List<CrossedWord>();
        float bestGuessScore = float.MaxValue;
        int bestGuessCount = 0;
        int bestX = 0;
        int bestY = 0;
        // Attempt i uses a different word order: odd attempts shuffle, and even ones use the
        // reverse of CrossedWord's sort order.
        for (int i = 0; i < allWords.Count; i++)
        {
            List<CrossedWord> all = new List<CrossedWord>(allWords);
            if (i % 2 == 1)
            {
                // In-place Fisher–Yates shuffle; Range with integer arguments excludes its
                // maximum, so k runs from 0 to n.
                int n = all.Count;
                while (n > 1)
                {
                    n--;
                    int k = UnityEngine.Random.Range(0, n + 1);
                    CrossedWord value = all[k];
                    all[k] = all[n];
                    all[n] = value;
                }

            }
            else
            {
                all.Sort();
                all.Reverse();
            }

            List<CrossedWord> keepTiles = new List<CrossedWord>();
            // Copies keep the positions and directions set during this attempt out of allWords,
            // which the next attempt starts from again.
            keepTiles.Add(new CrossedWord(all[0]));
            all.RemoveAt(0);
            // Bounds start as a horizontal run of the first word from (0,0); every later placement
            // widens them.
            int minX = 0;
            int maxX = keepTiles[0].Size - 1;
            int minY = 0;
            int maxY = 0;

            // Placement tries are capped at the square of the remaining word count, so 4 words
            // left after the first gives 16 tries. Words that never fit end the attempt instead of
            // looping forever.
            int loops = Mathf.FloorToInt(all.Count * all.Count);
            int loops2 = 0;
            int wordIndex = 0;
            while (all.Count != 0 && loops2 < loops)
            {
                loops2++;
                // Work on a copy; only a successful placement adds it to keepTiles.
                CrossedWord wordPlacement = new CrossedWord(all[wordIndex]);


                bool validWord = false;

                CrosswordTile bestPosition = new CrosswordTile(0, 0);
                CrossedWord.Direction bestDirection = CrossedWord.Direction.Horizontal;
                float bestDistribution = float.MaxValue;
                for (int a = 0; a < keepTiles.Count; a++)
                {
                    CrossedWord comparer = keepTiles[a];
                    // A new word always runs perpendicular to the placed word it is tested
                    // against.
                    wordPlacement.WordDirection = comparer.WordDirection == CrossedWord.Direction.Horizontal ? CrossedWord.Direction.Vertical : CrossedWord.Direction.Horizontal;

                    List<CrosswordTile>[] tiles = comparer.SimilarLetterTiles(wordPlacement);

                    for (int j = 0; j < tiles.Length; j++)
                    {
                        for (int k = 0; k < tiles[j].Count; k++)
                        {
                            CrosswordTile tile = tiles[j][k];
                            // The start is moved back by j along the new word's direction so that
                            // its cell j lands on the shared tile. Vertical words grow towards +Y
                            // here and are flipped at the end.
                            if (comparer.WordDirection == CrossedWord.Direction.Horizontal)
                            {
                                wordPlacement.StartingPosition = new CrosswordTile(tile.X, tile.Y - j);
                            }
                            else
                            {

                                wordPlacement.StartingPosition = new CrosswordTile(tile.X - j, tile.Y);
                            }
                            int adjacentsCounter = 0;
                            bool allAdjacentValid = true;
                            // Every placed word must accept the candidate: a result of -1 rejects
                            // it outright, and positive results are summed as contacts.
                            for (int p = 0; p < keepTiles.Count && allAdjacentValid; p++)
                            {
                                int result = keepTiles[p].CanAccept(wordPlacement);
                                if (result > 0)
                                {
                                    adjacentsCounter += result;
                                }
                                if (result == -1)
                                {
                                    allAdjacentValid = false;
                                }
                            }
                            // A candidate must touch at least one placed word, and more contacts
                            // win. With 2 contacts and a random roll of 7, the score is
                            // 7-200=-193, which beats 1 contact with a roll of 0 at -100; the 0..9
                            // roll only breaks ties between equal contact counts.
                            if (allAdjacentValid && adjacentsCounter > 0)
                            {
                                int affectedEntities = -adjacentsCounter;
                                float score = (UnityEngine.Random.Range(0, 10) + affectedEntities * 100);
                                if (score < bestDistribution)
                                {
                                    validWord = true;
                                    bestDistribution = score;
                                    bestPosition = wordPlacement.StartingPosition;
                                    bestDirection = wordPlacement.WordDirection;
                                }
                            }
                        }

                    }
                }




                if (validWord)
                {
                    wordPlacement.StartingPosition = bestPosition;
                    wordPlacement.WordDirection = bestDirection;
                    keepTiles.Add(wordPlacement);

                    // Shuffling keepTiles changes which placed word is tried first as the crossing
                    // partner. This matters because only a strictly lower score replaces an
                    // earlier candidate.
                    int n = keepTiles.Count;
                    while (n > 1)
                    {
                        n--;
                        int k = UnityEngine.Random.Range(0, n + 1);
                        CrossedWord value = keepTiles[k];
                        keepTiles[k] = keepTiles[n];
                        keepTiles[n] = value;
                    }
                    minX = Mathf.Min(minX, wordPlacement.StartingPosition.X);
                    minY = Mathf.Min(minY, wordPlacement.StartingPosition.Y);
                    // The far end counts only along the word's direction: horizontal words extend
                    // maxX, and vertical ones extend maxY.
                    maxX = Mathf.Max(maxX, wordPlacement.WordDirection == CrossedWord.Direction.Horizontal ? wordPlacement.StartingPosition.X + wordPlacement.Size - 1 : wordPlacement.StartingPosition.X);
                    maxY = Mathf.Max(maxY, wordPlacement.WordDirection == CrossedWord.Direction.Vertical ? wordPlacement.StartingPosition.Y + wordPlacement.Size - 1 : wordPlacement.StartingPosition.Y);

                    all.RemoveAt(wordIndex);
                    // wordIndex is wrapped because the list just shrank; after a failed placement
                    // it moves on to the next remaining word instead.
                    if (all.Count > 0)
                    {
                        wordIndex = wordIndex % all.Count;
                    }
                    continue;
                }
                else
                {
                    wordIndex = (wordIndex + 1) % all.Count;
                }
            }


            float maxWidth = 1;
            float maxHeight = 1;
            float width = (maxX - minX) * (maxX - minX) * maxWidth;
            float height = (maxY - minY) * (maxY - minY) * maxHeight;
            // The score is the diagonal of the bounding box in cells; a span with differences 6
            // and 4 gives sqrt(36+16) ≈ 7.21.
            float score2 = Mathf.Sqrt(width + height);
            int count = keepTiles.Count;

            // An attempt replaces the best only if it placed more words, and it may be up to 4
            // units longer per extra word: 3 words at 8.0 lose to 4 words at 11.0, since 11-4=7<8.
            // Once an attempt places every word, no later attempt can replace it.
            if (score2 - ((count - bestGuessCount) * 4) < bestGuessScore && bestGuessCount < count)
            {
                bestGuess = keepTiles;
                bestGuessScore = score2;
                bestGuessCount = count;
                bestX = minX;
                bestY = minY;
            }

        }

        // Shifts X so the leftmost cell is 0, and mirrors Y so the layout runs from 0 down to
        // minY-maxY with vertical words going downward, as RenderCrossword draws them.
        for (int i = 0; i < bestGuess.Count; i++)
        {
            bestGuess[i].StartingPosition.X -= bestX;
            bestGuess[i].StartingPosition.Y = -bestGuess[i].StartingPosition.Y + bestY;
        }


        // Partial layouts are discarded; generation.score is the plain diagonal, not the adjusted
        // comparison value.
        if (bestGuess.Count == allWords.Count)
        {
            CrosswordList generation = new CrosswordList();
            generation.CrossWordsToKeep = bestGuess;
            generation.score = bestGuessScore;
            generation.randomState = randomState;
            generations.Add(generation);
        }
    }

    /// <summary>
    /// Creates a letter object for every cell of every word in CrToShow, centres the grid on this
    /// object and scales it down to fit ScaleSprite.
    /// </summary>
    public void RenderCrossword(int coinWord, params string[] words)
    {
        // Scale is reset first because the fit below measures world-space bounds, which would
        // otherwise include the previous scale.
        this.transform.localPosition = new Vector3(0, ScaleSprite.transform.localPosition.y, -0.1f);
        this.transform.localScale = Vector3.one;

        // Letters from an earlier render that are still active are not released here; Clear
        // deactivates them.
        activePool = new List<GameObject>();
        answerWords = new List<AnswerWord>();

        // Only words[coinWord-1] becomes the bonus word; a coinWord outside 1..words.Length leaves
        // startingWord empty.
        int coinWordInteger = coinWord - 1;
        string startingWord = string.Empty;

        int charCounter = 0;

        for (int j = 0; j < words.Length; j++)
        {
            if (j == coinWordInteger)
            {
                startingWord = words[j];
            }
        }

        foreach (var item in CrToShow)
        {
            // Every layout word with the same text as the bonus word gets the bonus marker.
            bool bonuswrd = startingWord == item.Word;
            AnswerWord rw = new AnswerWord();
            rw.Word = item.Word;
            rw.bonusWord = bonuswrd;
            answerWords.Add(rw);
            for (int j = 0; j < item.Size; j++)
            {
                if (item.WordDirection == CrossedWord.Direction.Horizontal)
                {
                    Vector3 worldPosition = new Vector3(item.StartingPosition.X + j, item.StartingPosition.Y, 0) ;
                    // Crossing cells get one letter object per word; the later one is flagged
                    // duplicateLetter when an earlier letter already sits at exactly this integer
                    // position.
                    bool dplcte = false;
                    for (int a = 0; a < activePool.Count && !dplcte; a++)
                    {
                        if (activePool[a].transform.localPosition.Equals(worldPosition))
                        {
                            dplcte = true;
                        }
                    }
                    GameObject letter = GetAvailableAnswer();
                    AnswerLetter at = letter.GetComponent<AnswerLetter>();
                    at.answerWord = rw;
                    // charIndex counts across all words of the layout, not within one word.
                    at.charIndex = charCounter;
                    rw.answerLetters.Add(at);
                    at.duplicateLetter = dplcte;
                    // Letters start fully transparent and have no brick yet, so FullWithClues is
                    // false for every new word.
                    at.Alpha = 0;
                    at.brickLetter = null;
                    at.bonusObject.SetActive(bonuswrd);
                    rw.count++;
                    letter.transform.localPosition = worldPosition;
                    letter.SetActive(true);
                    charCounter++;

                    activePool.Add(letter);
                }
                else
                {
                    Vector3 worldPosition = new Vector3(item.StartingPosition.X, item.StartingPosition.Y - j, 0);
                    bool dplcte = false;
                    for (int a = 0; a < activePool.Count && !dplcte; a++)
                    {
                        if (activePool[a].transform.localPosition.Equals(worldPosition))
                        {
                            dplcte = true;
                        }
                    }
                    GameObject letter = GetAvailableAnswer();

                    AnswerLetter at = letter.GetComponent<AnswerLetter>();
                    at.charIndex = charCounter;
                    at.answerWord = rw;
                    rw.answerLetters.Add(at);
                    at.duplicateLetter = dplcte;
                    at.Alpha = 0;
                    at.brickLetter = null;
                    at.bonusObject.SetActive(bonuswrd);
                    rw.count++;
                    letter.transform.localPosition = worldPosition;
                    letter.SetActive(true);
                    charCounter++;

                    activePool.Add(letter);
                }

            }
        }


        Vector3 minV = new Vector3(1000, 1000, 1000);
        Vector3 maxV = new Vector3(0, 0, 0);
        foreach (var go in activePool)
        {
            if(go.transform.localPosition.magnitude < minV.magnitude)
            {
                minV = go.transform.localPosition;
            }
            if (go.transform.localPosition.magnitude > maxV.magnitude)
            {
                maxV = go.transform.localPosition;
            }
           
        }


        // Axis-aligned extent of the letter cells, used to centre the grid.
        float minx = 1000;
        float maxx = 0;
        float miny = 1000;
        float maxy = 0;
        foreach (var go in activePool)
        {
            if (go.transform.localPosition.x < minx)
            {
                minx = go.transform.localPosition.x;
            }
            if (go.transform.localPosition.y < miny)
            {
                miny = go.transform.localPosition.y;
            }
            if (go.transform.localPosition.x > maxx)
            {
                maxx = go.transform.localPosition.x;
            }
            if (go.transform.localPosition.y > maxy)
            {
                maxy = go.transform.localPosition.y;
            }
        }

        float maxWidth = maxx - minx;
        float maxHeight = maxy - miny;
        // Centres the grid on this object: x from 0 to 6 moves to -3..3, and y from -4 to 0 moves
        // to -2..2.
        foreach (var go in activePool)
        {
            Vector3 newPos = go.transform.localPosition;
            newPos.x -= (minx);
            newPos.x -= (maxWidth / 2);
            newPos.y -= (miny);
            newPos.y -= (maxHeight / 2);

            go.transform.localPosition = newPos;
        }


        float scaleX = 1;
        // Ratios of the target sprite's half-size to the grid's half-size; clamping to 1 means the
        // grid is only ever shrunk. The smaller ratio wins, so 3/4.5≈0.67 against 0.9 gives a
        // scale of 0.67.
        Bounds bounds = GetMaxBounds(this.gameObject);
        float fitX = (ScaleSprite.bounds.extents.x / bounds.extents.x);
        float fitY = (ScaleSprite.bounds.extents.y / bounds.extents.y);
        fitX = Mathf.Clamp(fitX, 0f, 1f);
        fitY = Mathf.Clamp(fitY, 0f, 1f);

        if (fitX < fitY)
        {
            scaleX = fitX;
        }
        else
        {
            scaleX = fitY;
        }
        this.transform.localScale = new Vector3(scaleX, scaleX, 1);
    }

    /// <summary>
    /// World-space box around every active SpriteRenderer under g; it starts at g's position with
    /// zero size, so that point is always inside.
    /// </summary>
    Bounds GetMaxBounds(GameObject g)
    {
        var b = new Bounds(g.transform.position, Vector3.zero);
        foreach (SpriteRenderer r in g.GetComponentsInChildren<SpriteRenderer>())
        {
            if (!r.gameObject.activeInHierarchy)
            {
                continue;
            }
            b.Encapsulate(r.bounds);
        }
        return b;
    }

    /// <summary>
    /// Shuffles the array in place, swapping each slot with a random slot at or after it.
    /// </summary>
    void reshuffle(char[] array)
    {
        for (int i = 0; i < array.Length; ++i)
        {
            var random = UnityEngine.Random.Range(i, array.Length);
            var temp = array[i];
            array[i] = array[random];
            array[random] = temp;
        }
    }

    /// <summary>
    /// Fallback layout: BuildRow groups the words into rows and rowLength measures each row.
    /// Letters are then placed row by row, centred on this object, and the whole block is scaled by
    /// row count and width.
    /// </summary>
    public void SpawnBasicAnswers(int coinWord, params string[] words)
    {
        this.transform.localScale = Vector3.one;
        // Shortest words first so short words are packed together on rows; coinWord counts in the
        // level's own order.
        string[] levelWords = words;
        words = words.OrderBy(s => s.Length).ToArray();
        float localX = 0;


        // Letter budget per row: 3 for fewer than 4 words, otherwise the word count clamped to
        // 3..7, so 5 words give 5 and 9 words give 7.
        int maxLength = 3;
        if (words.Length >= 4)
        {
            maxLength = (words.Length);
            maxLength = Mathf.Clamp(maxLength, 3, 7);
        }

        int coinWordInteger = coinWord - 1;
        string startingWord = string.Empty;

        pairedList = new List<string>();
        pairedListInteger = new List<int>();

        List<string> removeList = new List<string>();
        for (int j = 0; j < words.Length; j++)
        {
            removeList.Add(words[j]);
            if (j == coinWordInteger)
            {
                startingWord = levelWords[j];
            }
        }
        // Starts from the shortest word; BuildRow empties removeList as it places words.
        BuildRow(words, removeList[0], maxLength, pairedList, pairedListInteger, removeList, 0);

        activePool = new List<GameObject>();
        answerWords = new List<AnswerWord>();

        int charCounter = 0;
        int moveBack = 0;

        // rl starts at -2 so a row's span comes out as letters plus gaps minus one: words abc and
        // de give -2+4+3=5, and their letters later sit at -2.5, -1.5, -0.5, 1.5 and 2.5. A marker
        // 1 records the previous row's span and starts the next at the word's length minus one. A
        // span is also recorded after a marker 2, and when a row's opening word is the last entry.
        float rl = -2;
        rowLength = new List<float>();
        for (int i = 0; i < pairedList.Count; i++)
        {
            if (pairedListInteger[i] == 2)
            {
                rl += (pairedList[i].Length + 1);
                rowLength.Add(rl);
            }
            else if (pairedListInteger[i] == 1)
            {
                rowLength.Add(rl);
                rl = 0;
                rl += (pairedList[i].Length - 1);
                if (i == pairedList.Count - 1)
                {
                    rowLength.Add(rl);
                }

            }
            else
            {
                rl += (pairedList[i].Length + 1);
            }
        }

        int maxLength2 = 0;

        // Rows are 1.25 apart (2 * 0.625 below), and the first row starts at half this extent so
        // the block is centred on y=0; three recorded spans give 2.5 and rows at 1.25, 0 and
        // -1.25.
        float cameraSize = (rowLength.Count - 1);
        cameraSize *= 1.25f;
        float startAdd = cameraSize / 2;

        for (int i = 0; i < pairedList.Count; i++)
        {
            AnswerWord rw = new AnswerWord();
            answerWords.Add(rw);

            char[] chars = pairedList[i].ToCharArray();
            bool bonuswrd = pairedList[i] == startingWord;
            rw.bonusWord = bonuswrd;

            float fwidth = chars.Length;

            float width = fwidth;


            // Rows without a recorded span fall back to the current word's own span.
            float topLayer = 0;
            if (moveBack < rowLength.Count)
            {
                topLayer = rowLength[moveBack];
            }
            else
            {
                topLayer = (width - 1);
            }

            float xValue = topLayer;
            xValue /= 2;


            // Marker of the next word; the last word counts as ending its row.
            int nl = 1;
            if (i + 1 < pairedList.Count)
            {
                nl = (pairedListInteger[i + 1]);
            }

            foreach (var chr in chars)
            {
                GameObject letter = GetAvailableAnswer();
                AnswerLetter at = letter.GetComponent<AnswerLetter>();
                at.charIndex = charCounter;
                at.answerWord = rw;
                rw.answerLetters.Add(at);
                at.Alpha = 0;
                at.brickLetter = null;
                at.bonusObject.SetActive(bonuswrd);

                rw.count++;
                // x starts at minus half the row span, so the row is centred horizontally.
                Vector3 screenPos = new Vector3(-xValue + localX, startAdd, 0);
                letter.transform.localPosition = screenPos;
                letter.SetActive(true);


                activePool.Add(letter);

                localX += 1f;
                charCounter++;
            }
            // Markers 0 and 2 keep the next word on this row after one empty cell. Otherwise the
            // row ends, its used width (letters plus gaps) updates maxLength2, and placement moves
            // one row down.
            if (nl == 0 || nl == 2)
            {
                localX += 1;
            }
            else
            {
                if (localX > maxLength2)
                {
                    maxLength2 = (int)localX;
                }
                moveBack++;
                startAdd -= (2 * 0.625f);
                localX = 0;
            }
        }

        // Height-based scale is 4 divided by the vertical extent, capped at 1.2, so an extent of
        // 2.5 gives 1.2 and an extent of 5 gives 0.8.
        float sc = (4) / cameraSize;
        sc = Mathf.Clamp(sc, 0f, 1.2f);
        Vector3 min = new Vector3(sc, sc, sc);
        this.transform.localScale = min;

        // When the height allows at least 0.9 but the widest row uses 6 or more cells, width
        // decides instead: an 8-cell row gives 6/8 = 0.75, and this value never exceeds 1.
        if (sc >= 0.9f && maxLength2 >= 6)
        {
            float sc2 = (6f) / maxLength2;
            sc2 = Mathf.Clamp(sc2, 0f, 1.2f);
            min = new Vector3(sc2, sc2, sc2);
            this.transform.localScale = min;
        }
    }


    /// <summary>
    /// Recursively splits removeList into rows, appending each placed word to addList and a marker
    /// to addListInteger: start for the row's first word, and 0 for words added to the same row.
    /// Words are added while their summed letter count stays within maxLength. A word that doesn't
    /// fit opens a new row through a recursive call with start 1. With maxLength 3 and abc, def,
    /// ghij, each word overflows the previous row, giving markers 0, 1, 1 and three rows.
    /// </summary>
    public void BuildRow(string[] wordArray, string startWord, int maxLength, List<string> addList, List<int> addListInteger, List<string> removeList, int start)
    {
        int currentWordLength = startWord.Length;
        addList.Add(startWord);
        addListInteger.Add(start);
        removeList.Remove(startWord);


        for (int i = 0; i < removeList.Count; i++)
        {
            string word = removeList[i];

            int currentWordLength2 = word.Length + currentWordLength;

            if (currentWordLength2 <= maxLength)
            {
                currentWordLength += word.Length;

                removeList.Remove(word);
                addList.Add(word);
                int added2 = 0;
                // When exactly one word would remain, that last word is forced onto a new row of
                // its own.
                if (removeList.Count == 1)
                {
                    added2 = 2;
                }
                if (removeList.Count > 0 && added2 == 2)
                {
                    addListInteger.Add(0);
                    BuildRow(wordArray, removeList[0], maxLength, addList, addListInteger, removeList, 1);
                }
                else
                {
                    addListInteger.Add(added2);
                }
            }
            else
            {
                BuildRow(wordArray, word, maxLength, addList, addListInteger, removeList, 1);
            }
        }
    }

    //get objects existing in pool
    public GameObject GetAvailableAnswer()
    {
        GameObject availableObject = null;

        // Takes the first pooled object that is inactive in the hierarchy; if there is none, a new
        // one is created and added, so the pool only grows.
        for (int i = 0; i < pool.Count; i++)
        {
            if (!pool[i].activeInHierarchy)
            {
                availableObject = pool[i];
                break;
            }
        }

        if (availableObject == null)
        {
            GameObject obj = Instantiate(letterAnswer) as GameObject;
            obj.SetActive(false);
            obj.transform.SetParent(transform);
            pool.Add(obj);
            availableObject = obj;
        }

        return availableObject; //return existing(inactive) object from pool or the newly created one
    }
}

/// <summary>
/// Display state for one answer word: its letters, its letter count, and its completion and bonus
/// flags.
/// </summary>
public class AnswerWord {
    public int count;
    /// <summary>
    /// GetRowFromLength skips words that have this set.
    /// </summary>
    public bool completed;
    public bool bonusWord;
    public List<AnswerLetter> answerLetters = new List<AnswerLetter>();

    string word = string.Empty;

    /// <summary>
    /// True when every letter has a brickLetter assigned, and also for a word with no letters.
    /// </summary>
    public bool FullWithClues
    {
        get
        {
            bool fullyDone = true;
            foreach (var item in answerLetters)
            {
                if (item.brickLetter == null)
                {
                    fullyDone = false;
                    break;
                }
            }
            return fullyDone;
        }
    }

    public string Word
    {
        get
        {
            return word;
        }

        set
        {
            word = value;
        }
    }
}
