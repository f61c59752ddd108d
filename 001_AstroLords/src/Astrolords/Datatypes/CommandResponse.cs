namespace Astrolords.Datatypes
{
    /// <summary>
    /// The outcome of a command as the server reports it in its answer: "success", and on a
    /// failure the reason under "error". The reasons are the server's error strings.
    /// </summary>
    public static class CommandResponse
    {
        public static class FailureReasons
        {
        }
    }
}
