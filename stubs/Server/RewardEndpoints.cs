// Stand-in for the game's PHP server: the reward endpoints. The timed chests (1 to 3 in a chain, each
// unlocking the next after its waiting time; 4 the daily chest, which also needs five levels finished
// since the last one) and the achievement claims, from data/chests.json and data/achievements.json.
using System.Text.Json.Nodes;

namespace Server;

public sealed partial class GameServer
{
    /// <summary>The server's clock for the chests' waiting times; the example host moves it with its simulated time.</summary>
    public Func<DateTime> Clock = () => DateTime.Now;

    JsonObject chestData;
    readonly Dictionary<UserState, RewardState> rewardStates = new Dictionary<UserState, RewardState>();

    JsonObject Chests
    {
        get
        {
            if (chestData == null) chestData = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "chests.json"))).AsObject();
            return chestData;
        }
    }

    /// <summary>The player's chests, room items and claimed achievement groups.</summary>
    public RewardState Rewards(UserState u)
    {
        if (!rewardStates.TryGetValue(u, out var r))
        {
            r = new RewardState();
            rewardStates[u] = r;
        }
        return r;
    }

    /// <summary>The player's reward state, for tests that set it up.</summary>
    public RewardState PlayerRewards(string uid)
    {
        lock (gate) return Rewards(User(uid));
    }

    bool GroupClaimed(UserState u, long achievementId)
    {
        return Rewards(u).GroupClaimedAchievements.Contains(achievementId);
    }

    /// <summary>
    /// Opens chest c (1-3 chain, 4 daily) once its time has come: its coins, and for the bigger chests
    /// one room item of room r the player does not have yet. Code 1 before its time (or, for the
    /// daily chest, before five finished levels), code 2 for an unknown chest.
    /// </summary>
    JsonObject ClaimRewardChest(Dictionary<string, string> f)
    {
        var u = User(f);
        var rs = Rewards(u);
        int c = (int)Num(f, "c");
        var chest = Chests["chests"].AsArray().Select(n => n.AsObject()).FirstOrDefault(o => Long(o, "chest") == c);
        if (chest == null) return Reply(2, Currency(u));

        DateTime now = Clock();
        if (c == 4)
        {
            if (rs.LevelsSinceDailyChest < Long(Chests, "daily_chest_levels") || now < rs.DailyChestUnlock) return Reply(1, Currency(u));
            rs.LevelsSinceDailyChest = 0;
            rs.DailyChestUnlock = now.AddSeconds(Long(chest, "seconds"));
        }
        else
        {
            if (!rs.ChestUnlock.TryGetValue(c, out var unlock) || now < unlock) return Reply(1, Currency(u));
            int next = c % 3 + 1;
            var nextChest = Chests["chests"].AsArray().Select(n => n.AsObject()).First(o => Long(o, "chest") == next);
            rs.ChestUnlock.Remove(c);
            rs.ChestUnlock[next] = now.AddSeconds(Long(nextChest, "seconds"));
        }

        long coins = Long(chest, "coins");
        u.Coins += coins;
        var data = Currency(u);
        data["coins_gained"] = coins;
        if (chest["item"].GetValue<bool>())
        {
            long room = Num(f, "r");
            var item = Chests["room_items"].AsArray().Select(n => n.AsObject())
                .FirstOrDefault(o => Long(o, "room_id") == room && !rs.RoomItems.Contains((string)o["name"]));
            if (item != null)
            {
                rs.RoomItems.Add((string)item["name"]);
                data["item_gained"] = new JsonObject
                {
                    ["image_url"] = "",
                    ["room_id"] = Long(item, "room_id"),
                    ["room_position"] = Long(item, "room_position"),
                };
            }
        }
        return Reply(0, data);
    }

    /// <summary>Pays a completed achievement's coins once; code 1 when it is not completed or already claimed.</summary>
    JsonObject ClaimAchievement(Dictionary<string, string> f)
    {
        var u = User(f);
        var a = FindById(achievements, Num(f, "a"));
        if (a == null) return Reply(2, Currency(u));
        var p = u.Achievement(Long(a, "id"));
        if (!p.Completed || p.Claimed) return Reply(1, Currency(u));

        p.Claimed = true;
        long coins = Long(a, "coins");
        u.Coins += coins;
        var data = Currency(u);
        data["coins_gained"] = coins;
        return Reply(0, data);
    }

    /// <summary>
    /// The group chest: once all three achievements of the current group (the first three not in a
    /// claimed group) are claimed, pays the group's coins and moves on to the next three; code 1 before.
    /// </summary>
    JsonObject ClaimAchievementGroup(Dictionary<string, string> f)
    {
        var u = User(f);
        var rs = Rewards(u);
        int size = (int)Long(Chests, "achievement_group_size");
        var group = achievements.Select(n => Long(n, "id")).Where(id => !rs.GroupClaimedAchievements.Contains(id)).Take(size).ToList();
        if (group.Count < size || group.Any(id => !u.Achievement(id).Claimed)) return Reply(1, Currency(u));

        rs.GroupClaimedAchievements.AddRange(group);
        long coins = Long(Chests, "achievement_group_coins");
        u.Coins += coins;
        var data = Currency(u);
        data["coins_gained"] = coins;
        return Reply(0, data);
    }
}

/// <summary>One player's chests, room items from chests and claimed achievement groups.</summary>
public sealed class RewardState
{
    // When each chain chest (1-3) can be opened; only the next chest of the chain is listed.
    public Dictionary<int, DateTime> ChestUnlock = new Dictionary<int, DateTime> { [1] = DateTime.MinValue };
    public DateTime DailyChestUnlock = DateTime.MinValue;
    public int LevelsSinceDailyChest;
    public List<string> RoomItems = new List<string>();
    public List<long> GroupClaimedAchievements = new List<long>();
}
