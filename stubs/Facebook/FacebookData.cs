// Stand-in for the Facebook helper's data classes (global namespace) that the client's
// FacebookFriendsExtendedResult, FacebookFriendExtended and FacebookPicture extend. Plain holders
// of the social API's reply.

/// <summary>Base of every reply object.</summary>
public class FacebookBaseDTO
{
}

/// <summary>One friend in a reply.</summary>
public class FacebookFriend : FacebookBaseDTO
{
}

/// <summary>The cursors of a paged reply.</summary>
public class FacebookResultsPaging
{
}
