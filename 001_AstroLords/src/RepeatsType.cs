public enum RepeatsType
{
    /// <summary>
    /// The default value of this type is Recent.
    /// </summary>
    Recent,
    Saved
}
