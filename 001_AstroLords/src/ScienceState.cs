/// <summary>
/// Science states; the four upper-case members come first, as 0 to 3.
/// </summary>
public enum ScienceState
{
    PROGRESSING,
    SUSPENDED,
    COMPLETED,
    ACTIVATED,
    Default,
    Start,
    StartWithoutQueue,
    Blocked,
    IsDisabled,
    InQueue
}
