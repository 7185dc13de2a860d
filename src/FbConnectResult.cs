/// <summary>
/// Explicit codes 1 to 3 for a connect outcome; zero names no member.
/// </summary>
public enum FbConnectResult
{
    Success = 1,
    SelectSession = 2,
    Fail = 3
}
