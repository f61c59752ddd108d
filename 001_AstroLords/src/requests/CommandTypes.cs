namespace requests
{
    /// <summary>
    /// The kinds of request the client sends; AppUtils names it under the alias CommandType.
    /// </summary>
    public static class CommandTypes
    {
    }
}
