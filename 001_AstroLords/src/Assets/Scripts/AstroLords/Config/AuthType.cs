namespace Assets.Scripts.AstroLords.Config
{
    /// <summary>
    /// Sign-in methods. LOGIN..PLAYVISION take 0..11 implicitly, and values 12 to 14 are unused.
    /// Inserting a member before PLAYVISION shifts every later implicit value.
    /// </summary>
    public enum AuthType
    {
        UNKNOWN = -1,
        LOGIN,
        FACEBOOK,
        GOOGLE,
        APPLE_GAMECENTER,
        VK,
        TWITTER,
        DEVICE,
        BISBOG,
        IPLAYER,
        GAMEXP,
        STEAM,
        PLAYVISION,
        /// <summary>
        /// Pinned explicitly, so RALMETEC stays 15 and WEBSESSION 16 even if members are added above
        /// them.
        /// </summary>
        RALMETEC = 15,
        WEBSESSION = 16,
        EVVITRA = 17,
        LAUNCHER = 18,
        NORVIVEL = 19,
        ZENTENEX = 20
    }
}
