/// <summary>
/// Holds a title, body, two permission texts, a read-more link and its text, and an accept label.
/// </summary>
public class UserDataTextResult
{
    public string Title;

    public string Text;

    public string AgePermissionText;

    public string DataPermissionText;

    public string ReadMoreLink;

    public string ReadMoreLinkText;

    public string AcceptText;

    public UserDataTextResult()
    {
    }
}
