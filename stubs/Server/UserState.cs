// Stand-in for the game's PHP server: one player's state, keyed by the uid the client sends and kept in the data folder between starts.
namespace Server;

public sealed class UserState
{
    public string Uid;
    public long UserId;
    public string Locale = "";

    public long Coins = 200;
    public long Score;
    public long Stars;        // spendable
    public long TotalStars;   // ever earned
    public int LevelIndex;    // index into levels.json
    public List<string> ExtraWords = new List<string>();   // bonus words found, in order

    // Completed to-do items in completion order (content.json id -> chosen type).
    public List<CompletedTodo> CompletedTodos = new List<CompletedTodo>();

    public DateTime? LastActivityDay;
    public int ConsecutiveDays;

    public Dictionary<long, AchievementProgress> Achievements = new Dictionary<long, AchievementProgress>();

    // Events: the event levels won, and the events whose complete reward and link reward were paid.
    public HashSet<long> EventLevelsDone = new HashSet<long>();
    public HashSet<long> EventRewardsClaimed = new HashSet<long>();
    public HashSet<long> EventLinksClaimed = new HashSet<long>();

    public string FacebookId = "";                 // the Facebook user whose session this is
    public DateTime LastChange = DateTime.UtcNow;  // when the session was last saved
    public string FirebaseToken = "";              // the device's push token

    public CompletedTodo FindCompleted(long todoId)
    {
        return CompletedTodos.FirstOrDefault(c => c.TodoId == todoId);
    }

    public AchievementProgress Achievement(long id)
    {
        if (!Achievements.TryGetValue(id, out var p))
        {
            p = new AchievementProgress();
            Achievements[id] = p;
        }
        return p;
    }
}

public sealed class CompletedTodo
{
    public long TodoId;
    public long SelectedType;
}

public sealed class AchievementProgress
{
    public long Value;
    public bool Completed;
    public bool Claimed;
}

/// <summary>What players.json in the data folder holds: each uid's state and rewards, and the next user id.</summary>
public sealed class SavedPlayers
{
    public long NextUserId;
    public Dictionary<string, UserState> Users;
    public Dictionary<string, RewardState> Rewards;
}
