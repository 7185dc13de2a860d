using System;
using System.Collections.Generic;

/// <summary>
/// A word placed on the crossword grid: its start cell and direction. Horizontal words run to +X,
/// vertical words to +Y. Serialised as "word,H|V,x,y".
/// </summary>
[Serializable]
public class CrossedWord : IComparable<CrossedWord>
{
    public enum Direction
    {
        Horizontal,
        Vertical
    }

    public CrossedWord(string serialized)
    {
        string[] parts = serialized.Split(',');
        Word = parts[0];
        WordDirection = parts.Length > 1 && parts[1] == "V" ? Direction.Vertical : Direction.Horizontal;
        int x = 0;
        int y = 0;
        if (parts.Length > 3)
        {
            int.TryParse(parts[2], out x);
            int.TryParse(parts[3], out y);
        }
        StartingPosition = new CrosswordTile(x, y);
    }

    public CrossedWord(string word, string clue)
    {
        Word = word;
        WordDirection = Direction.Horizontal;
        StartingPosition = new CrosswordTile(0, 0);
    }

    public CrossedWord(CrossedWord other)
    {
        Word = other.Word;
        WordDirection = other.WordDirection;
        StartingPosition = new CrosswordTile(other.StartingPosition.X, other.StartingPosition.Y);
    }

    public string Word { get; private set; }

    public Direction WordDirection { get; set; }

    public CrosswordTile StartingPosition { get; set; }

    public int Size
    {
        get
        {
            return Word.Length;
        }
    }

    CrosswordTile TileAt(int index)
    {
        if (WordDirection == Direction.Horizontal)
        {
            return new CrosswordTile(StartingPosition.X + index, StartingPosition.Y);
        }
        return new CrosswordTile(StartingPosition.X, StartingPosition.Y + index);
    }

    /// <summary>
    /// Entry j lists the cells of this word holding the letter at index j of the other word.
    /// </summary>
    public List<CrosswordTile>[] SimilarLetterTiles(CrossedWord other)
    {
        List<CrosswordTile>[] tiles = new List<CrosswordTile>[other.Size];
        for (int j = 0; j < other.Size; j++)
        {
            tiles[j] = new List<CrosswordTile>();
            for (int i = 0; i < Size; i++)
            {
                if (Word[i] == other.Word[j])
                {
                    tiles[j].Add(TileAt(i));
                }
            }
        }
        return tiles;
    }

    /// <summary>
    /// -1 when the other word cannot lie there next to this one (a shared cell with another letter,
    /// overlapping or side by side in the same direction, or touching without crossing); otherwise
    /// the number of cells the two words share (0 or 1).
    /// </summary>
    public int CanAccept(CrossedWord other)
    {
        bool parallel = WordDirection == other.WordDirection;
        bool touching = false;
        int crossings = 0;
        for (int i = 0; i < Size; i++)
        {
            CrosswordTile a = TileAt(i);
            for (int j = 0; j < other.Size; j++)
            {
                CrosswordTile b = other.TileAt(j);
                int distance = Math.Abs(a.X - b.X) + Math.Abs(a.Y - b.Y);
                if (distance == 0)
                {
                    if (parallel || Word[i] != other.Word[j])
                    {
                        return -1;
                    }
                    crossings++;
                }
                else if (distance == 1)
                {
                    touching = true;
                }
            }
        }

        // Crossing words always touch around the shared cell; any other contact joins letters into
        // a word that is not in the level.
        if (touching && (parallel || crossings == 0))
        {
            return -1;
        }
        return crossings;
    }

    /// <summary>
    /// Shorter words first, so Sort then Reverse puts the longest word first.
    /// </summary>
    public int CompareTo(CrossedWord other)
    {
        int bySize = Size.CompareTo(other.Size);
        return bySize != 0 ? bySize : string.CompareOrdinal(Word, other.Word);
    }

    public override string ToString()
    {
        return Word + "," + (WordDirection == Direction.Vertical ? "V" : "H") + "," + StartingPosition.X + "," + StartingPosition.Y;
    }
}
