/// <summary>
/// One cell of the crossword grid; mutable so a placed word's start can be shifted in place.
/// </summary>
[System.Serializable]
public class CrosswordTile
{
    public CrosswordTile(int x, int y)
    {
        X = x;
        Y = y;
    }

    public int X { get; set; }

    public int Y { get; set; }
}
