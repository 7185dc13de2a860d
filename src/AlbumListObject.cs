using TMPro;
using UnityEngine;

/// <summary>
/// One row of the album's friends leaderboard: rank, avatar, name, score and finished levels.
/// </summary>
public class AlbumListObject : MonoBehaviour
{
    public TextMeshPro rankText, nameText, scoreText, levelsText;
    public SpriteRenderer avatar;

    private long score;

    /// <summary>
    /// The friend's score, which also ranks the rows in depth (the best in front).
    /// </summary>
    public long CameraScore
    {
        get { return score; }
    }

    public void SetProperties(string imageUrl, string name, long score, long completedLevels, int rank)
    {
        this.score = score;
        rankText.text = rank + ".";
        nameText.text = name;
        scoreText.text = score + string.Empty;
        levelsText.text = completedLevels + string.Empty;

        if (WwwManager.Instance != null)
        {
            WwwManager.Instance.StartCoroutine(WwwManager.Instance.GetSpriteFromURL(imageUrl, (sprite) =>
            {
                if (this != null && sprite != null)
                {
                    avatar.sprite = sprite;
                }
            }));
        }
    }
}
