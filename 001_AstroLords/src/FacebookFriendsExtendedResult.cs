/*
 * Data holders for a Facebook friends result: a paging block plus a list of friends, each extended
 * with an installed flag and a picture string.
 */
using System.Collections.Generic;
using AstroLords.Quests;

public class FacebookFriendsExtendedResult : FacebookBaseDTO
{
    public FacebookResultsPaging paging;
    public List<FacebookFriendExtended> data = new List<FacebookFriendExtended>();
}

public class FacebookFriendExtended : FacebookFriend
{
    public bool installed;
    public string picture;
}

public class FacebookPicture : FacebookBaseDTO
{
}
