using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One puzzle level as the server sends it: the answer words, the bonus (coin) word, prices and the
/// room painting it belongs to.
/// </summary>
public class CurrentLevelResults
{
    public long LevelId;

    public int LevelOrder;

    public string Word1;
    public string Word2;
    public string Word3;
    public string Word4;
    public string Word5;
    public string Word6;
    public string Word7;
    public string Word8;
    public string Word9;
    public string Word10;

    public List<string> PossibleWords = new List<string>();

    /// <summary>
    /// Which of Word1 to Word5 is the bonus word that gives coins.
    /// </summary>
    public int CoinWord;

    public long CluePrice;

    public bool AdLevel;

    public string Patch;

    public string CrosswordString;

    public RoomList Room;

    public int RoomPaintingTotalIndex;

    public bool IsPaintingLevel;

    public string ImageUrl;

    public bool EventCompleted;

    public bool NoLevel;

    /// <summary>
    /// Missing numbers become 0 and missing words null, but int.Parse on the flag fields throws if
    /// they are missing.
    /// </summary>
    public void ParseJson(IDictionary json)
    {
        long.TryParse(json["id"] + string.Empty, out LevelId);
        int.TryParse(json["order"] + string.Empty, out LevelOrder);
        Word1 = json["word1"] as string;
        Word2 = json["word2"] as string;
        Word3 = json["word3"] as string;
        Word4 = json["word4"] as string;
        Word5 = json["word5"] as string;
        Word6 = json["word6"] as string;
        Word7 = json["word7"] as string;
        Word8 = json["word8"] as string;
        Word9 = json["word9"] as string;
        Word10 = json["word10"] as string;
        PossibleWords = new List<string>();
        IList possible = json["possible_words"] as IList;
        if (possible != null)
        {
            foreach (var word in possible)
            {
                PossibleWords.Add(word + string.Empty);
            }
        }
        int.TryParse(json["coin_word"] + string.Empty, out CoinWord);
        long.TryParse(json["clue_price"] + string.Empty, out CluePrice);
        AdLevel = int.Parse(json["ad_level"] + string.Empty) == 1;
        Patch = json["patch"] + string.Empty;
        CrosswordString = json["crossword"] as string;
        int room = 0;
        int.TryParse(json["room_id"] + string.Empty, out room);
        Room = (RoomList)room;
        int.TryParse(json["painting_total_index"] + string.Empty, out RoomPaintingTotalIndex);
        IsPaintingLevel = int.Parse(json["painting_level"] + string.Empty) == 1;
        ImageUrl = json["image_url"] + string.Empty;
    }

    /// <summary>
    /// An event level is a level plus whether the user already solved it.
    /// </summary>
    public void ParseEventLevelJson(IDictionary json)
    {
        ParseJson(json);
        EventCompleted = int.Parse(json["completed"] + string.Empty) == 1;
    }
}
