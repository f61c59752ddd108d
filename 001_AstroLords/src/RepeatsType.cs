public enum RepeatsType
{
    /// <summary>
    /// The default value of this type is Last.
    /// </summary>
    Last,
    Saved
}
