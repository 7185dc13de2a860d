/*
 * Reads a package's id, name, quote and image from a dictionary and builds share links from them.
 * Each share property serializes the package fields to JSON with MiniJSON. It then encodes that
 * through WWWCache.strToBase64 and appends it as the p query value of a share page URL. The
 * Facebook variant also carries the current locale.
 */
using System.Collections;
using System.Collections.Generic;

public class PackageResult
{
    public long Id;

    public string Name;

    public string Quote;

    public string ImageUrl;

    public PackageResult()
    {
    }

    public static PackageResult Parse(IDictionary json)
    {
        PackageResult packageResult = new PackageResult();
        packageResult.ImageUrl = json["image_url"] + string.Empty;
        packageResult.Name = json["name"] + string.Empty;
        packageResult.Quote = json["quote"] + string.Empty;
        // The id falls back to 0 if it does not parse.
        long.TryParse(json["id"] + string.Empty, out packageResult.Id);
        return packageResult;
    }

    public string InstagramImageUrl
    {
        get
        {
            string url = "http://www.share-host.example/share/instagram.php?p=";
            IDictionary<string, string> dictionary = new Dictionary<string, string>();
            // A null name or quote becomes an empty string, so the JSON always holds these keys as
            // strings. ImageUrl is passed as is; after Parse it is never null.
            dictionary.Add("package_name", Name ?? string.Empty);
            dictionary.Add("package_quote", Quote ?? string.Empty);
            dictionary.Add("image_url", ImageUrl);
            string json = MiniJSON.Json.Serialize(dictionary);
            return url + WWWCache.strToBase64(json);
        }
    }

    public string FacebookShareUrl
    {
        get
        {
            string url = "http://www.share-host.example/share/package/?p=";
            IDictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary.Add("package_name", Name ?? string.Empty);
            dictionary.Add("package_quote", Quote ?? string.Empty);
            dictionary.Add("image_url", ImageUrl);
            // The locale is read from GameHandler on each access, so the link follows the current
            // game setting.
            dictionary.Add("locale_id", GameHandler.Get("LocaleID"));
            string json = MiniJSON.Json.Serialize(dictionary);
            return url + WWWCache.strToBase64(json);
        }
    }
}
