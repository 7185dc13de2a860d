// Stand-in for the game's PHP server: the album and room collection endpoints. The chapters
// (packages) and the Facebook friends' progress come from data/album.json; the room items are the
// chests' items (data/chests.json) and the album's own (data/album.json), owned once the player has
// won them; paintings and item pictures are a small PNG made here.
using System.Text.Json.Nodes;

namespace Server;

public sealed partial class GameServer
{
    JsonObject albumData;

    JsonObject Album
    {
        get
        {
            if (albumData == null) albumData = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "album.json"))).AsObject();
            return albumData;
        }
    }

    /// <summary>An 8x8 white PNG: every painting and room item picture.</summary>
    public static readonly byte[] PaintingPng = Convert.FromBase64String(
        "iVBORw0KGgoAAAANSUhEUgAAAAgAAAAICAIAAABLbSncAAAAD0lEQVR4nGP4jwMwDC0JALoev0Ewkwr8AAAAAElFTkSuQmCC");

    /// <summary>The chapters, each with its picture.</summary>
    JsonObject GetPackages(Dictionary<string, string> f)
    {
        var data = new JsonArray();
        foreach (var p in Album["packages"].AsArray())
        {
            var o = p.DeepClone().AsObject();
            o["image_url"] = Url + "get_painting_image.php?p=" + Long(p, "id");
            data.Add(o);
        }
        return Reply(0, data);
    }

    /// <summary>The progress of the friends named in f (comma-separated Facebook ids) that the server knows.</summary>
    JsonObject GetFriendsProgress(Dictionary<string, string> f)
    {
        var ids = Str(f, "f").Split(',', StringSplitOptions.RemoveEmptyEntries);
        var data = new JsonArray();
        foreach (var friend in Album["friends"].AsArray())
            if (ids.Contains((string)friend["facebook_id"])) data.Add(friend.DeepClone());
        return Reply(0, data);
    }

    /// <summary>Every room item with its place, picture and whether the player owns it.</summary>
    JsonObject GetUserItems(Dictionary<string, string> f)
    {
        var owned = Rewards(User(f)).RoomItems;
        var data = new JsonArray();
        foreach (var item in Album["room_items"].AsArray().Concat(Chests["room_items"].AsArray()))
        {
            string name = (string)item["name"];
            data.Add(new JsonObject
            {
                ["image_url"] = Url + "get_painting_image.php?i=" + name,
                ["room_id"] = Long(item, "room_id"),
                ["room_position"] = Long(item, "room_position"),
                ["owned"] = owned.Contains(name) ? 1 : 0,
            });
        }
        return Reply(0, data);
    }

    /// <summary>The picture of a painting (r room, ri index, l locale), a chapter (p) or a room item (i): a PNG.</summary>
    static async Task PaintingImageAsync(HttpContext ctx)
    {
        ctx.Response.ContentType = "image/png";
        await ctx.Response.Body.WriteAsync(PaintingPng);
    }
}
