namespace DependencyInjection
{
    /// <summary>
    /// The framework's service locator, named in the account-settings and player-info files by an
    /// alias; those files ask it for nothing, so it has no members.
    /// </summary>
    public static class Jeeves
    {
    }
}
