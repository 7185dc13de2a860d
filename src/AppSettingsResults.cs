/// <summary>
/// The store versions and whether each platform must update before playing.
/// </summary>
public class AppSettingsResults
{
    public string IosVersion;

    public string AndroidVersion;

    public bool ForceIos;

    public bool ForceAndroid;

    public string IosUrl;

    public string AndroidUrl;
}
