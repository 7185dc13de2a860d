/// <summary>
/// Connect types coded 1 to 3; zero is not Unknown, which is 1.
/// </summary>
public enum FbConnectType
{
    Unknown = 1,
    Device = 2,
    Server = 3
}
