/*
 * Collects friend progress entries and creates the list on the first AddFriend call.
 */
using System.Collections.Generic;

public class FriendsProgressResults
{
    /// <summary>
    /// Stays null until AddFriend runs once, so an empty result holds null, not an empty list.
    /// </summary>
    public IList<FriendProgressResult> Friends;

    public FriendsProgressResults()
    {
    }

    public void AddFriend(FriendProgressResult f)
    {
        if (Friends == null)
        {
            Friends = new List<FriendProgressResult>();
        }
        Friends.Add(f);
    }
}
