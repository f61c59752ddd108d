/// <summary>
/// Two notification scopes; ALL is 0, so it is the default value.
/// </summary>
public enum NotificationType
{
    ALL,
    BASE
}
