/// <summary>
/// Named sounds, with NoSound at zero, so an unset value plays nothing.
/// </summary>
public enum EmmaSound
{
    NoSound,
    Yay,
    Jippie,
    Woho,
    Hmm,
    Hello,
    Hi,
    Awesome,
    Great,
    GreatJob,
    Angry,
    Yawning,
    OhNo,
    No,
    Coughing,
    FollowFb,
    FollowInstagram
}
