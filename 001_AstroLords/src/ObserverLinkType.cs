/// <summary>
/// Members are numbered in order from zero, so Unknown is the default value.
/// </summary>
public enum ObserverLinkType
{
    Unknown,
    Link,
    ReceiveFromParent,
    Error,
    ReceiveListFromParent
}
