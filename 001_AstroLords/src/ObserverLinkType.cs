/// <summary>
/// Members are numbered in order from zero, so Unknown is the default value.
/// </summary>
public enum ObserverLinkType
{
    Unknown,
    Link,
    ReceiveFromParent,
    Error,
    // A listener fed a list by its parent: it receives from its parent like any other.
    ReceiveListFromParent = ReceiveFromParent
}
