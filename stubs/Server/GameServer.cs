// Stand-in for the game's PHP server: answers the *.php endpoints that WordMemoriesBackend posts to,
// in the JSON shape its parsers read ({"success":true,"code":N,"data":...}), from per-uid state
// (kept in players.json in the data folder it is given, between starts) and the small data files in
// data/*.json. Binds 127.0.0.1 only and runs in-process.
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;

namespace Server;

public sealed partial class GameServer : IDisposable
{
    // Codes of UserMetaGameCompleteTodoResultType (src/UserMetaGameCompleteTodoResultType.cs).
    const int TodoUnknownError = -1, TodoSuccess = 0, TodoNotEnoughStars = 1, TodoNotEnoughCoins = 2;

    readonly WebApplication app;
    readonly object gate = new object();
    readonly Dictionary<string, UserState> users = new Dictionary<string, UserState>();
    readonly Dictionary<string, Func<Dictionary<string, string>, JsonObject>> handlers;
    // The player state that holds each Facebook user's session (the cloud save), by Facebook id.
    readonly Dictionary<string, UserState> facebookSessions = new Dictionary<string, UserState>();
    long nextUserId = 1001;

    readonly JsonArray levels, content, onboarding, achievements, shop;
    readonly JsonObject userDataTexts;
    readonly JsonArray events, news;

    /// <summary>When each event (events.json id) ends: its seconds_left after the server's start; a test may change it.</summary>
    public Dictionary<long, DateTime> EventEnds { get; } = new Dictionary<long, DateTime>();

    /// <summary>The store versions and force-update flags get_app_settings answers with (data/app_settings.json); a test may change them.</summary>
    public JsonObject AppSettings { get; }

    /// <summary>The levels in play order (data/levels.json); a test may change them.</summary>
    public JsonArray Levels { get { return levels; } }

    static readonly JsonSerializerOptions JsonOut = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    // The server's notion of "today" for daily activity.
    internal Func<DateTime> Today = () => DateTime.Today;

    public string Url { get; private set; }

    GameServer(WebApplication app)
    {
        this.app = app;
        string dir = Path.Combine(AppContext.BaseDirectory, "data");
        levels = Load(dir, "levels.json");
        content = Load(dir, "content.json");
        onboarding = Load(dir, "onboarding.json");
        achievements = Load(dir, "achievements.json");
        shop = Load(dir, "shop.json");
        AppSettings = JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "app_settings.json"))).AsObject();
        userDataTexts = JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "user_data_texts.json"))).AsObject();
        events = Load(dir, "events.json");
        news = Load(dir, "news.json");
        foreach (var e in events) EventEnds[Long(e, "id")] = DateTime.Now.AddSeconds(Long(e, "seconds_left"));

        handlers = new Dictionary<string, Func<Dictionary<string, string>, JsonObject>>
        {
            ["get_unique_identifier"] = GetUniqueIdentifier,
            ["startup"] = Startup,
            ["activity"] = Activity,
            ["get_metagame_user_level"] = GetMetagameUserLevel,
            ["save_metagame_level_results"] = SaveMetagameLevelResults,
            ["get_user_currency"] = GetUserCurrency,
            ["add_coins"] = AddCoins,
            ["set_locale"] = SetLocale,
            ["get_shop"] = GetShop,
            ["get_metagame_currency"] = GetMetagameCurrency,
            ["get_metagame_onboarding"] = GetMetagameOnboarding,
            ["get_metagame_content"] = GetMetagameContent,
            ["get_metagame_progress"] = GetMetagameProgress,
            ["get_todo_list"] = GetTodoList,
            ["complete_todo"] = CompleteTodo,
            ["change_todo_item"] = ChangeTodoItem,
            ["get_achievements"] = GetAchievements,
            ["get_extra_word_progress"] = GetExtraWordProgress,
            ["log_extra_word"] = LogExtraWord,
            ["log_achievement"] = LogAchievement,
            ["claim_reward_chest"] = ClaimRewardChest,
            ["claim_achievement"] = ClaimAchievement,
            ["claim_achievement_group"] = ClaimAchievementGroup,
            ["get_app_settings"] = GetAppSettings,
            ["user_data_texts"] = UserDataTexts,
            ["purchase"] = Purchase,
            ["get_main_menu"] = GetMainMenu,
            ["get_event"] = GetEvent,
            ["save_event_level_results"] = SaveEventLevelResults,
            ["claim_event_reward"] = ClaimEventReward,
            ["claim_event_link_reward"] = ClaimEventLinkReward,
            ["get_news"] = GetNews,
            ["save_facebook_user"] = SaveFacebookUser,
            ["disconnect_from_facebook"] = DisconnectFromFacebook,
            ["save_firebase_token"] = SaveFirebaseToken,
            ["get_packages"] = GetPackages,
            ["get_friends_progress"] = GetFriendsProgress,
            ["get_user_items"] = GetUserItems,
        };
    }

    /// <summary>Starts the server on http://127.0.0.1:port (0 = a free port) with its players kept in dataFolder (null: in memory), and returns once it listens.</summary>
    public static GameServer Start(int port = 0, string dataFolder = null)
    {
        var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
        builder.WebHost.UseUrls("http://127.0.0.1:" + port);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);

        var app = builder.Build();
        var server = new GameServer(app);
        if (dataFolder != null) server.LoadPlayers(Path.Combine(dataFolder, "players.json"));
        app.Run(server.HandleAsync);
        app.StartAsync().GetAwaiter().GetResult();

        string address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
        server.Url = "http://127.0.0.1:" + new Uri(address).Port + "/";
        return server;
    }

    /// <summary>The player's state on the server, for tests that set it up.</summary>
    public UserState Player(string uid)
    {
        lock (gate) return User(uid);
    }

    public void Dispose()
    {
        app.StopAsync().GetAwaiter().GetResult();
        app.DisposeAsync().AsTask().GetAwaiter().GetResult();
    }

    async Task HandleAsync(HttpContext ctx)
    {
        string path = ctx.Request.Path.Value ?? "";
        string name = path.TrimStart('/');
        if (name.EndsWith(".php")) name = name.Substring(0, name.Length - 4);
        if (name == "get_painting_image") { await PaintingImageAsync(ctx); return; }

        if (!handlers.TryGetValue(name, out var handler))
        {
            ctx.Response.StatusCode = 404;
            await ctx.Response.WriteAsync("unknown endpoint " + path);
            return;
        }

        var fields = new Dictionary<string, string>();
        foreach (var q in ctx.Request.Query) fields[q.Key] = q.Value.ToString();
        if (ctx.Request.HasFormContentType)
        {
            var form = await ctx.Request.ReadFormAsync();
            foreach (var f in form) fields[f.Key] = f.Value.ToString();
        }

        JsonObject answer;
        lock (gate)
        {
            answer = handler(fields);
            SavePlayers();
        }
        ctx.Response.ContentType = "application/json";
        await ctx.Response.WriteAsync(answer.ToJsonString(JsonOut));
    }

    // ---- the players kept between starts ----

    static readonly JsonSerializerOptions PlayersJson = new JsonSerializerOptions { IncludeFields = true, ReferenceHandler = ReferenceHandler.Preserve };
    string playersFile, playersSaved;

    void LoadPlayers(string file)
    {
        playersFile = file;
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        if (!File.Exists(file)) return;
        var saved = JsonSerializer.Deserialize<SavedPlayers>(playersSaved = File.ReadAllText(file), PlayersJson);
        nextUserId = saved.NextUserId;
        foreach (var p in saved.Users)
        {
            users[p.Key] = p.Value;
            rewardStates[p.Value] = saved.Rewards[p.Key];
            if (p.Value.FacebookId != "") facebookSessions[p.Value.FacebookId] = p.Value;
        }
    }

    /// <summary>Writes the players' state to the data folder when a request has changed it.</summary>
    void SavePlayers()
    {
        if (playersFile == null) return;
        var saved = new SavedPlayers { NextUserId = nextUserId, Users = users, Rewards = users.ToDictionary(p => p.Key, p => Rewards(p.Value)) };
        string json = JsonSerializer.Serialize(saved, PlayersJson);
        if (json != playersSaved) File.WriteAllText(playersFile, playersSaved = json);
    }

    // ---- helpers ----

    static JsonArray Load(string dir, string file)
    {
        return JsonNode.Parse(File.ReadAllText(Path.Combine(dir, file))).AsArray();
    }

    static JsonObject Reply(int code, JsonNode data)
    {
        return new JsonObject { ["success"] = true, ["code"] = code, ["data"] = data };
    }

    static string Str(Dictionary<string, string> f, string key)
    {
        return f.TryGetValue(key, out var s) ? s : "";
    }

    static long Num(Dictionary<string, string> f, string key)
    {
        return long.TryParse(Str(f, key), out var n) ? n : 0;
    }

    static long Long(JsonNode obj, string key)
    {
        return obj[key].GetValue<long>();
    }

    UserState User(string uid)
    {
        if (!users.TryGetValue(uid, out var u))
        {
            u = new UserState { Uid = uid, UserId = nextUserId++ };
            users[uid] = u;
        }
        return u;
    }

    UserState User(Dictionary<string, string> f)
    {
        return User(Str(f, "uid"));
    }

    JsonNode CurrentLevel(UserState u)
    {
        return u.LevelIndex < levels.Count ? levels[u.LevelIndex] : null;
    }

    JsonObject FindById(JsonArray list, long id)
    {
        return list.Select(n => n.AsObject()).FirstOrDefault(o => Long(o, "id") == id);
    }

    static JsonObject Currency(UserState u)
    {
        return new JsonObject { ["coins"] = u.Coins, ["score"] = u.Score };
    }

    static long DailyReward(int day)
    {
        return 25L * Math.Min(day, 7);
    }

    // ---- endpoints ----

    JsonObject GetUniqueIdentifier(Dictionary<string, string> f)
    {
        // Here "uid" is the device id; the answer is the player's new uid.
        string uid = "u" + Guid.NewGuid().ToString("N");
        User(uid);
        return Reply(0, uid);
    }

    JsonObject Startup(Dictionary<string, string> f)
    {
        var u = User(f);
        if (f.ContainsKey("l")) u.Locale = Str(f, "l");
        return Reply(0, new JsonObject { ["user_id"] = u.UserId });
    }

    JsonObject Activity(Dictionary<string, string> f)
    {
        var u = User(f);
        DateTime today = Today().Date;
        if (u.LastActivityDay == today) return Reply(0, null);

        u.ConsecutiveDays = u.LastActivityDay == today.AddDays(-1) ? u.ConsecutiveDays + 1 : 1;
        u.LastActivityDay = today;
        int day = Math.Min(u.ConsecutiveDays, 7);
        long amount = DailyReward(day);
        u.Coins += amount;

        var rewards = new JsonArray();
        for (int i = 1; i <= 7; i++) rewards.Add(new JsonObject { ["day"] = i, ["reward_amount"] = DailyReward(i) });

        var answer = Reply(1, null);
        answer["welcome_back"] = 0;
        answer["welcome_back_reward"] = 0;
        answer["user_consecutive_days"] = day;
        answer["daily_reward_amount"] = amount;
        answer["rewards"] = rewards;
        answer["real_days"] = u.ConsecutiveDays;
        return answer;
    }

    JsonObject GetMetagameUserLevel(Dictionary<string, string> f)
    {
        var level = CurrentLevel(User(f));
        return level == null ? Reply(1, null) : Reply(0, level.DeepClone());
    }

    JsonObject SaveMetagameLevelResults(Dictionary<string, string> f)
    {
        var u = User(f);
        var level = CurrentLevel(u);
        long coinsGained = 0, scoreGained = 0;
        int code = 1;
        if (level != null && Long(level, "id") == Num(f, "l"))
        {
            code = 0;
            coinsGained = Long(level, "coins");
            scoreGained = 1;
            u.Coins += coinsGained;
            u.Score += scoreGained;
            u.Stars += 1;
            u.TotalStars += 1;
            u.LevelIndex++;
            Rewards(u).LevelsSinceDailyChest++;
        }
        var data = Currency(u);
        data["coins_gained"] = coinsGained;
        data["score_gained"] = scoreGained;
        data["next_level"] = CurrentLevel(u)?.DeepClone();
        return Reply(code, data);
    }

    JsonObject GetUserCurrency(Dictionary<string, string> f)
    {
        return Reply(0, Currency(User(f)));
    }

    JsonObject AddCoins(Dictionary<string, string> f)
    {
        var u = User(f);
        long c = Num(f, "c");
        if (u.Coins + c < 0) return Reply(1, Currency(u));
        u.Coins += c;
        return Reply(0, Currency(u));
    }

    JsonObject SetLocale(Dictionary<string, string> f)
    {
        User(f).Locale = Str(f, "l");
        return Reply(0, null);
    }

    JsonObject GetAppSettings(Dictionary<string, string> f)
    {
        return Reply(0, AppSettings.DeepClone());
    }

    /// <summary>The consent texts in the language of locale l (1 English, 2 German), English when unknown.</summary>
    JsonObject UserDataTexts(Dictionary<string, string> f)
    {
        return Reply(0, (userDataTexts[Str(f, "l")] ?? userDataTexts["1"]).DeepClone());
    }

    JsonObject GetShop(Dictionary<string, string> f)
    {
        return Reply(0, new JsonObject { ["coin_items"] = shop.DeepClone() });
    }

    // Store transactions already credited, so a receipt pays once.
    readonly HashSet<string> creditedTransactions = new HashSet<string>();

    /// <summary>
    /// Credits a paid coin pack: a receipt (r) for transaction t of sku pays the shop item's coins,
    /// or sc coins when the offer sets them (the sale); code 1 for no receipt, a used transaction or
    /// an unknown sku.
    /// </summary>
    JsonObject Purchase(Dictionary<string, string> f)
    {
        var u = User(f);
        string sku = Str(f, "sku"), transaction = Str(f, "t");
        var item = shop.Select(n => n.AsObject()).FirstOrDefault(o => (string)o["android_sku"] == sku || (string)o["android_sku_sale"] == sku);
        long coins = Num(f, "sc") > 0 ? Num(f, "sc") : item != null ? Long(item, "coins") : 0;
        if (Str(f, "r").Length == 0 || transaction.Length == 0 || coins <= 0 || !creditedTransactions.Add(transaction)) return Reply(1, Currency(u));
        u.Coins += coins;
        return Reply(0, Currency(u));
    }

    JsonObject GetMetagameCurrency(Dictionary<string, string> f)
    {
        var u = User(f);
        return Reply(0, new JsonObject { ["coins"] = u.Coins, ["stars"] = u.Stars, ["total_stars"] = u.TotalStars });
    }

    JsonObject GetMetagameOnboarding(Dictionary<string, string> f)
    {
        return Reply(0, onboarding.DeepClone());
    }

    JsonObject GetMetagameContent(Dictionary<string, string> f)
    {
        return Reply(0, content.DeepClone());
    }

    JsonObject GetMetagameProgress(Dictionary<string, string> f)
    {
        var list = new JsonArray();
        foreach (var done in User(f).CompletedTodos)
        {
            var item = FindById(content, done.TodoId);
            list.Add(new JsonObject
            {
                ["item_id"] = item["item_id"].DeepClone(),
                ["post_task_id"] = item["post_task_id"].DeepClone(),
                ["selected_type"] = done.SelectedType,
            });
        }
        return Reply(0, list);
    }

    JsonObject GetTodoList(Dictionary<string, string> f)
    {
        var u = User(f);
        var items = content.Select(n => n.AsObject())
            .OrderBy(o => Long(o, "group_order_no")).ThenBy(o => Long(o, "order_no")).ToList();
        // The current group is the first one that still has an uncompleted item.
        var firstOpen = items.FirstOrDefault(o => u.FindCompleted(Long(o, "id")) == null);

        var todos = new JsonArray();
        if (firstOpen != null)
        {
            long group = Long(firstOpen, "group_order_no");
            // The list holds the group's tasks still to do: a completed task drops out.
            foreach (var o in items.Where(o => Long(o, "group_order_no") == group && u.FindCompleted(Long(o, "id")) == null))
            {
                todos.Add(new JsonObject
                {
                    ["id"] = Long(o, "id"),
                    ["order_no"] = Long(o, "order_no"),
                    ["stars_price"] = Long(o, "stars_price"),
                    ["new_day"] = Long(o, "new_day") == 1 ? 1 : 0,
                    ["completed"] = u.FindCompleted(Long(o, "id")) != null ? 1 : 0,
                    ["name"] = o["name"].DeepClone(),
                    ["item_id"] = o["item_id"].DeepClone(),
                    ["post_task_id"] = o["post_task_id"].DeepClone(),
                });
            }
        }
        return Reply(0, new JsonObject { ["todos"] = todos });
    }

    JsonObject CompleteTodo(Dictionary<string, string> f)
    {
        var u = User(f);
        long id = Num(f, "i");
        long selectedType = Num(f, "iv");
        long coinsPrice = Math.Max(0, Num(f, "ivc"));

        var item = FindById(content, id);
        if (item == null) return Reply(TodoUnknownError, null);
        if (u.FindCompleted(id) != null) return Reply(TodoSuccess, null);   // already done: nothing more to charge

        long starsPrice = Long(item, "stars_price");
        if (u.Stars < starsPrice) return Reply(TodoNotEnoughStars, null);
        if (u.Coins < coinsPrice) return Reply(TodoNotEnoughCoins, null);

        u.Stars -= starsPrice;
        u.Coins -= coinsPrice;
        u.CompletedTodos.Add(new CompletedTodo { TodoId = id, SelectedType = selectedType });
        return Reply(TodoSuccess, null);
    }

    /// <summary>Changes the variant of a completed to-do item, charging the coins it costs.</summary>
    JsonObject ChangeTodoItem(Dictionary<string, string> f)
    {
        var u = User(f);
        var done = u.FindCompleted(Num(f, "i"));
        long coinsPrice = Math.Max(0, Num(f, "ivc"));
        if (done == null) return Reply(TodoUnknownError, null);
        if (u.Coins < coinsPrice) return Reply(TodoNotEnoughCoins, null);

        u.Coins -= coinsPrice;
        done.SelectedType = Num(f, "iv");
        return Reply(TodoSuccess, null);
    }

    const int ExtraWordsForReward = 5;
    const long ExtraWordReward = 25;

    JsonObject GetExtraWordProgress(Dictionary<string, string> f)
    {
        var u = User(f);
        return Reply(0, new JsonObject { ["words"] = u.ExtraWords.Count, ["max_words"] = ExtraWordsForReward, ["progress_words"] = u.ExtraWords.Count % ExtraWordsForReward });
    }

    /// <summary>Every fifth bonus word pays ExtraWordReward coins; a word logged again counts once.</summary>
    JsonObject LogExtraWord(Dictionary<string, string> f)
    {
        var u = User(f);
        string word = Str(f, "w").ToLowerInvariant();
        long reward = 0;
        if (word.Length > 0 && !u.ExtraWords.Contains(word))
        {
            u.ExtraWords.Add(word);
            if (u.ExtraWords.Count % ExtraWordsForReward == 0)
            {
                reward = ExtraWordReward;
                u.Coins += reward;
            }
        }
        return Reply(0, new JsonObject { ["words"] = u.ExtraWords.Count, ["received_reward"] = reward, ["progress_words"] = u.ExtraWords.Count % ExtraWordsForReward });
    }

    JsonObject GetAchievements(Dictionary<string, string> f)
    {
        var u = User(f);
        long count = f.ContainsKey("c") ? Num(f, "c") : 3;
        var list = new JsonArray();
        foreach (var a in achievements.Select(n => n.AsObject()))
        {
            if (list.Count >= count) break;
            var p = u.Achievement(Long(a, "id"));
            if (GroupClaimed(u, Long(a, "id"))) continue;
            list.Add(new JsonObject
            {
                ["id"] = Long(a, "id"),
                ["name"] = a["name"].DeepClone(),
                ["type"] = a["type"].DeepClone(),
                ["count"] = Long(a, "count"),
                ["user_count"] = p.Value,
                ["completed"] = p.Completed ? 1 : 0,
                ["claimed"] = p.Claimed ? 1 : 0,
            });
        }
        return Reply(0, new JsonObject { ["achievements"] = list });
    }

    JsonObject LogAchievement(Dictionary<string, string> f)
    {
        var u = User(f);
        var a = FindById(achievements, Num(f, "a"));
        if (a == null) return Reply(2, new JsonObject { ["user_value"] = 0 });

        var p = u.Achievement(Long(a, "id"));
        long count = Long(a, "count");
        int code = 0;
        bool counts = !(a["type"].GetValue<string>() == "long_word" && Str(f, "v").Length < 5);
        if (!p.Completed && counts)
        {
            p.Value = Math.Min(count, p.Value + Num(f, "iv"));
            if (p.Value >= count)
            {
                p.Completed = true;
                code = 1;
            }
        }
        return Reply(code, new JsonObject { ["user_value"] = p.Value });
    }

    // FbConnectType (src/FbConnectType.cs) as fb_device sends it.
    const long FbDevice = 2, FbServer = 3;

    /// <summary>Links the Facebook user to this device's player (code 0). When another player holds that user's
    /// session, Unknown answers code 1 with the cloud save; Server makes this device play the cloud save;
    /// Device links the Facebook user to this device's progress instead.</summary>
    JsonObject SaveFacebookUser(Dictionary<string, string> f)
    {
        string uid = Str(f, "uid"), fbid = Str(f, "fbid");
        if (uid == "" || fbid == "") return new JsonObject { ["success"] = false };
        var u = User(uid);
        facebookSessions.TryGetValue(fbid, out var cloud);
        if (cloud != null && cloud != u)
        {
            long type = Num(f, "fb_device");
            if (type == FbServer)
            {
                users[uid] = cloud;
                cloud.LastChange = DateTime.UtcNow;
                return Reply(0, Currency(cloud));
            }
            if (type != FbDevice)
            {
                var data = Currency(cloud);
                data["last_change_date"] = new DateTimeOffset(cloud.LastChange).ToUnixTimeSeconds();
                return Reply(1, data);
            }
            cloud.FacebookId = "";
        }
        u.FacebookId = fbid;
        u.LastChange = DateTime.UtcNow;
        facebookSessions[fbid] = u;
        return Reply(0, Currency(u));
    }

    JsonObject DisconnectFromFacebook(Dictionary<string, string> f)
    {
        var u = User(f);
        if (u.FacebookId != "" && facebookSessions.TryGetValue(u.FacebookId, out var held) && held == u)
            facebookSessions.Remove(u.FacebookId);
        u.FacebookId = "";
        return Reply(0, null);
    }

    JsonObject SaveFirebaseToken(Dictionary<string, string> f)
    {
        User(f).FirebaseToken = Str(f, "t");
        return Reply(0, null);
    }

    // ---- events and news (data/events.json, data/news.json) ----

    /// <summary>An answer the client reads as failed (it has no "success"), with the reason's code.</summary>
    static JsonObject Failure(int code)
    {
        return new JsonObject { ["code"] = code };
    }

    bool EventRunning(JsonObject e)
    {
        return EventEnds[Long(e, "id")] > DateTime.Now;
    }

    long EventSecondsLeft(JsonObject e)
    {
        return Math.Max(0, (long)(EventEnds[Long(e, "id")] - DateTime.Now).TotalSeconds);
    }

    static JsonArray EventLevels(JsonObject e)
    {
        return e["levels"].AsArray();
    }

    static bool EventComplete(UserState u, JsonObject e)
    {
        return EventLevels(e).All(l => u.EventLevelsDone.Contains(Long(l, "id")));
    }

    /// <summary>The menu's summary: when the newest news came out, and the running event with the player's share of its levels won.</summary>
    JsonObject GetMainMenu(Dictionary<string, string> f)
    {
        var u = User(f);
        var data = new JsonObject { ["last_news_publish"] = news.Count == 0 ? 0 : news.Max(n => Long(n, "published")) };
        var e = events.Select(n => n.AsObject()).FirstOrDefault(EventRunning);
        if (e == null)
        {
            data["event"] = null;
            return Reply(0, data);
        }
        var levels = EventLevels(e);
        long id = Long(e, "id");
        data["event"] = new JsonObject
        {
            ["id"] = id,
            ["icon_image_url"] = e["icon_image_url"].DeepClone(),
            ["seconds_left"] = EventSecondsLeft(e),
            ["complete_percent"] = levels.Count == 0 ? 0 : (double)levels.Count(l => u.EventLevelsDone.Contains(Long(l, "id"))) / levels.Count,
            ["event_claimed"] = u.EventRewardsClaimed.Contains(id) ? 1 : 0,
        };
        return Reply(0, data);
    }

    /// <summary>Event e with its countdown, the player's claims and its levels, each marked completed once won.</summary>
    JsonObject GetEvent(Dictionary<string, string> f)
    {
        var u = User(f);
        var e = FindById(events, Num(f, "e"));
        if (e == null) return Failure(1);
        long id = Long(e, "id");
        var ev = new JsonObject();
        foreach (var p in e)
            if (p.Key != "levels") ev[p.Key] = p.Value?.DeepClone();
        ev["seconds_left"] = EventSecondsLeft(e);
        ev["event_claimed"] = u.EventRewardsClaimed.Contains(id) ? 1 : 0;
        ev["event_link_claimed"] = u.EventLinksClaimed.Contains(id) ? 1 : 0;
        var levels = new JsonArray();
        foreach (var l in EventLevels(e))
        {
            var level = l.DeepClone().AsObject();
            level["completed"] = u.EventLevelsDone.Contains(Long(l, "id")) ? 1 : 0;
            levels.Add(level);
        }
        return Reply(0, new JsonObject { ["event"] = ev, ["levels"] = levels });
    }

    /// <summary>Records a won level (l) of a running event; code 1 when it was won before. Not a running event's level: failure.</summary>
    JsonObject SaveEventLevelResults(Dictionary<string, string> f)
    {
        var u = User(f);
        long levelId = Num(f, "l");
        var e = events.Select(n => n.AsObject()).FirstOrDefault(o => EventLevels(o).Any(l => Long(l, "id") == levelId));
        if (e == null || !EventRunning(e)) return Failure(1);
        return Reply(u.EventLevelsDone.Add(levelId) ? 0 : 1, null);
    }

    /// <summary>Pays event e's complete_reward once every level is won; failure when not complete (1) or already claimed (2).</summary>
    JsonObject ClaimEventReward(Dictionary<string, string> f)
    {
        var u = User(f);
        var e = FindById(events, Num(f, "e"));
        if (e == null || !EventComplete(u, e)) return Failure(1);
        if (!u.EventRewardsClaimed.Add(Long(e, "id"))) return Failure(2);
        long coins = Long(e, "complete_reward");
        u.Coins += coins;
        return Reply(0, new JsonObject { ["coins"] = coins });
    }

    /// <summary>Pays event e's link_reward for visiting its link, once; failure (2) when already claimed.</summary>
    JsonObject ClaimEventLinkReward(Dictionary<string, string> f)
    {
        var u = User(f);
        var e = FindById(events, Num(f, "e"));
        if (e == null) return Failure(1);
        if (!u.EventLinksClaimed.Add(Long(e, "id"))) return Failure(2);
        long coins = Long(e, "link_reward");
        u.Coins += coins;
        return Reply(0, new JsonObject { ["coins"] = coins });
    }

    JsonObject GetNews(Dictionary<string, string> f)
    {
        return Reply(0, news.DeepClone());
    }
}
