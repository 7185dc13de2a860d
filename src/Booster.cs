/*
 * Base for boosters that place letter bricks into answer rows; subclasses override Show and
 * CanUseBooster and build on these helpers. GetWordArray blanks solved words, and GetAnswerWord
 * cycles through words for a row that can still take a brick. GetAnswerLetter cycles through that
 * row's slots, and GetAnswerLetterInfo takes a brick from brickSpawner and links it to a slot.
 * JallanoLog bumps Data.Clues and sends a booster_used event with session counters. The static
 * isShowingBooster flag is shared by every booster instance.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pairs an answer slot with the brick placed for it, plus the word and the letter's position in
/// that word.
/// </summary>
public class AnswerLetterInfo
{
    public AnswerLetter AnswerLetter;
    public BrickLetter bl;
    public string word;
    public int index;
}

public class Booster : MonoBehaviour
{

    public BasePuzzleHandler handler;

    public BrickSpawner brickSpawner;

    public AnswerSpawner answerSpawner;

    public string boosterName = "Booster";

    /// <summary>
    /// This is static, so a value set by one booster is seen by every booster and by any reader of
    /// Booster.isShowingBooster.
    /// </summary>
    public static bool isShowingBooster = false;

    public virtual void Show()
    {
    }

    /// <summary>
    /// The base booster reports that it can't be used until a subclass overrides this.
    /// </summary>
    public virtual bool CanUseBooster()
    {
        return false;
    }

    public string[] GetWordArray()
    {
        // The array is cloned so blanking solved words leaves handler.activeWords untouched. For
        // example, active {CAT, DOG} with completed {CAT, ""} returns {"", DOG}.
        string[] wordArray = (string[])handler.activeWords.Clone();


        // Both arrays are indexed with i, so completedWords must not be longer than activeWords.
        for (int i = 0; i < handler.completedWords.Length; i++)
        {
            if (wordArray[i] == handler.completedWords[i])
            {
                wordArray[i] = "";
            }
        }
        return wordArray;
    }

    public List<AnswerLetterInfo> GetUnansweredLetters()
    {
        List<AnswerLetterInfo> list = new List<AnswerLetterInfo>();

        // Every letter of every active word is passed on, solved or not. Words whose row lookup
        // fails add nothing, and each success spawns a brick as a side effect.
        foreach (string word in handler.activeWords)
        {
            int charIndex = 0;
            foreach (char c in word)
            {
                AnswerLetterInfo info = GetAnswerLetterInfo(word, c, charIndex);
                if (info != null)
                {
                    list.Add(info);
                }
                charIndex++;
            }
        }

        return list;
    }

    public AnswerLetterInfo GetAnswerLetterInfo(string word, char c, int charIndex)
    {

        AnswerWord answerWord = handler.answerSpawner.GetRowFromLength(word.Length, word);
        if (answerWord == null)
        {
            return null;
        }
        // charIndex must be within the row's slot count.
        AnswerLetter answerLetter = answerWord.answerLetters[charIndex];
        // The brick ends up active but at zero scale on the clue button, ready for the caller to
        // animate it into place.
        GameObject brick = brickSpawner.GetAvailableBrick();
        BrickLetter bl = brick.GetComponent<BrickLetter>();
        bl.canCollideWithLine = false;

        bl.SetParticlesActive(false);
        bl.Letter = c;
        brickSpawner.activePool.Add(brick);
        brick.transform.localPosition = Vector3.zero;

        GameObject clueButton = PuzzleUIHandler.Instance.ClueButtonObject;

        // Local z is set to -1 first, so writing world x and y next keeps that depth in world z.
        brick.transform.localPosition = new Vector3(0, 0, -1);

        brick.transform.position = new Vector3(clueButton.transform.position.x, clueButton.transform.position.y, brick.transform.position.z);
        brick.transform.localScale = Vector3.zero;


        brick.SetActive(true);

        // The slot now references the brick, so later scans treat this slot as filled.
        answerLetter.brickLetter = bl;

        return new AnswerLetterInfo()
        {
            AnswerLetter = answerLetter,
            index = charIndex,
            word = word,
            bl = bl
        };
    }

    public AnswerWord GetAnswerWord(string[] wordArray, string word, int wordIndex, bool skipClue = false)
    {
        // The search is capped at 25 further words, and the method returns null when every attempt
        // fails.
        int tries = 25;

        AnswerWord answerWord = handler.answerSpawner.GetRowFromLength(word.Length, word);

        if (answerWord != null)
        {
            // A row already full of clues is rejected unless skipClue is set.
            if (answerWord.FullWithClues && !skipClue)
            {
                answerWord = null;
            }
        }

        while (answerWord == null)
        {
            // The index wraps to the start; with 3 words and a start at index 2, it tries 0, 1, 2,
            // 0 and so on.
            wordIndex++;
            if (wordIndex >= wordArray.Length)
            {
                wordIndex = 0;
            }
            word = wordArray[wordIndex];
            tries--;
            answerWord = handler.answerSpawner.GetRowFromLength(word.Length, word);
            if (answerWord != null)
            {
                if (answerWord.FullWithClues && !skipClue)
                {
                    answerWord = null;
                }
            }
            if (tries <= 0)
            {
                break;
            }

        }

        return answerWord;
    }

    /// <summary>
    /// Scans forward from index and wraps until it finds a slot with no brick, or with a clue brick
    /// when skipClue is set. index is updated by ref to the slot found, so callers can read the
    /// matching character.
    /// </summary>
    public AnswerLetter GetAnswerLetter(AnswerWord answerWord, ref int index, bool skipClue = false)
    {
        AnswerLetter letter = answerWord.answerLetters[index];

        bool hasOne = false;

        if (letter.brickLetter == null)
        {
            hasOne = true;
        }
        else
        {
            if (letter.brickLetter.isClue && skipClue)
            {
                hasOne = true;
            }
        }

        while (!hasOne)
        {
            index++;
            if (index >= answerWord.answerLetters.Count)
            {
                index = 0;
            }
            letter = answerWord.answerLetters[index];

            if (letter.brickLetter == null)
            {
                hasOne = true;
            }
            else
            {
                if (letter.brickLetter.isClue && skipClue)
                {
                    hasOne = true;
                }
            }
        }

        return letter;
    }

    public void JallanoLog(string boosterName)
    {
        Dictionary<string, string> log_param = new Dictionary<string, string>();

        System.DateTime dateTime = System.DateTime.Now;
        // Seconds since the Unix epoch, computed from DateTime.Now. The two Data start stamps are
        // subtracted from it to give the active-session and whole-level durations.
        System.TimeSpan span = (dateTime.Subtract(new System.DateTime(1970, 1, 1, 0, 0, 0)));

        long unix_timestamp = (long)span.TotalSeconds;
        long current_time = unix_timestamp - Data.StartedActiveLevelSession;
        long current_level_time = unix_timestamp - Data.StartedLevelFirstTime;

        // order is added only when every link down to clr is present.
        if (handler != null && handler.imageInformation != null && handler.imageInformation.clr != null)
        {
            log_param.Add("order", handler.imageInformation.clr.LevelOrder + "");
        }

        int totalWords = 0;
        // Counts the words not solved yet, the empty entries in completedWords.
        foreach (string word in handler.completedWords)
        {
            if (word.Length == 0)
            {
                totalWords++;
            }
        }

        // The count is incremented before logging, so "number" and "clues" both carry the new
        // count.
        Data.Clues += 1;
        log_param.Add("name", boosterName);
        log_param.Add("number", Data.Clues + "");

        log_param.Add("coins", MetaGameCurrency.instance.Coins + "");
        log_param.Add("opens", Data.LevelOpens + "");
        log_param.Add("shuffles", Data.Shuffles + "");
        log_param.Add("purchases", Data.Purchases + "");
        log_param.Add("moves", Data.Moves + "");
        log_param.Add("clues", Data.Clues + "");
        log_param.Add("active_time", current_time + "");
        log_param.Add("total_time", current_level_time + "");
        log_param.Add("missing_words", totalWords + "");


        Jallano.LogEvent("booster_used", log_param);
    }
}
