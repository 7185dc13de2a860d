// Stand-in for the Jallano publisher SDK (Jallano, JallanoSalesCampaign, JallanoUtils), not the SDK:
// events print one line each; sales campaigns are picked by level order from the data file
// Jallano/sales_campaigns.json beside this assembly; invite links are built from their arguments;
// data requests (unless a test makes them fail) and the share sheet answer success at once.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class JallanoSalesCampaign
{
    public long SalesCampaignStepId;
    public string CampaignPath;
    public string AndroidSku;
    /// <summary>Campaign settings as a JSON string (offer_amount, sprite_order, extra_coin_percent, default_android_sku ...).</summary>
    public string AppExtra;
    public DateTime Ends;
}

public static class Jallano
{
    public static string FacebookId;

    public static void LogEvent(string name, Dictionary<string, string> parameters) { Print(name, parameters); }
    public static void TrackEvent(string name) { Print(name, null); }
    public static void TrackEvent(string name, bool flag1, bool flag2) { Print(name, null); }
    public static void TrackMultiParametricEvent(string name, Dictionary<string, string> parameters) { Print(name, parameters); }

    static void Print(string name, Dictionary<string, string> parameters)
    {
        string args = parameters == null ? "{}" : "{" + string.Join(",", parameters.Select(p => p.Key + "=" + p.Value)) + "}";
        Debug.Log("Jallano event: " + name + " " + args);
    }

    /// <summary>Calls back at once with a link made of the arguments.</summary>
    public static void GenerateInviteLink(Action<string> onLink, string source, string name, string uid)
    {
        string link = "https://invite.example/?source=" + Uri.EscapeDataString(source ?? "") + "&name=" + Uri.EscapeDataString(name ?? "")
            + "&uid=" + Uri.EscapeDataString(uid ?? "");
        onLink?.Invoke(link);
    }

    /// <summary>Only a test's own call sets this: the data requests then answer failure.</summary>
    public static bool DataRequestsFailForTests;

    public static void RequestDataInfo(long userId, Dictionary<string, string> parameters, Action<bool> callback)
    {
        Print("request_data_info", new Dictionary<string, string>(parameters ?? new Dictionary<string, string>()) { ["user_id"] = userId.ToString() });
        callback?.Invoke(!DataRequestsFailForTests);
    }

    public static void RequestDataRemoval(long userId, Dictionary<string, string> parameters, Action<bool> callback)
    {
        Print("request_data_removal", new Dictionary<string, string>(parameters ?? new Dictionary<string, string>()) { ["user_id"] = userId.ToString() });
        callback?.Invoke(!DataRequestsFailForTests);
    }

    /// <summary>
    /// Calls back at once with the campaign whose from_order..to_order holds the level order (ending
    /// its hours from now), or null when none does. The second argument, the game's campaign action, is null.
    /// </summary>
    public static void GetSalesCampaign(long levelOrder, Action<JallanoSalesCampaign, object> callback)
    {
        JallanoSalesCampaign found = null;
        foreach (JObject c in Campaigns())
        {
            if (levelOrder < (long)c["from_order"] || levelOrder > (long)c["to_order"]) continue;
            found = new JallanoSalesCampaign
            {
                SalesCampaignStepId = (long)c["sales_campaign_step_id"],
                CampaignPath = (string)c["campaign_path"],
                AndroidSku = (string)c["android_sku"],
                AppExtra = (string)c["app_extra"],
                Ends = DateTime.Now.AddHours((double)c["hours"])
            };
            break;
        }
        callback?.Invoke(found, null);
    }

    static JArray campaigns;
    static JArray Campaigns()
    {
        if (campaigns != null) return campaigns;
        string path = Path.Combine(AppContext.BaseDirectory, "Jallano", "sales_campaigns.json");
        if (File.Exists(path)) campaigns = JArray.Parse(File.ReadAllText(path));
        else
        {
            Debug.LogWarning("Jallano: no sales campaigns file at " + path);
            campaigns = new JArray();
        }
        return campaigns;
    }

    public static void LogSalesCampaignPurchase(long salesCampaignStepId)
    {
        Print("sales_campaign_purchase", new Dictionary<string, string> { { "step_id", salesCampaignStepId.ToString() } });
    }
}

public static class JallanoUtils
{
    public static void ShareText(string chooserTitle, string subject, string text, Action<bool> onDone, object extra)
    {
        Debug.Log("Jallano share (" + chooserTitle + "): \"" + subject + "\" - " + text);
        onDone?.Invoke(true);
    }

    public static string GetPhoneLocale() { return CultureInfo.CurrentCulture.Name.Length > 0 ? CultureInfo.CurrentCulture.Name.Replace('-', '_') : "en_US"; }
    public static string GetDeviceId() { return SystemInfo.deviceUniqueIdentifier; }
    public static string GetAdvertisingIdentifier() { return "00000000-0000-0000-0000-000000000000"; }
}
