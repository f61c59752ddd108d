namespace AstroLords.Configs
{
    /// <summary>
    /// Names of the game's windows. The event infos name the enum by an alias; no window is named
    /// in the files yet.
    /// </summary>
    public class WindowConfig
    {
        public enum WindowNameEnum
        {
            None
        }
    }
}
