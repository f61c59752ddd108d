/*
 * Holds shared constants for research timing, localization key formats, tree layout and the
 * auction science.
 */
using AstroLords.Domain;
using UnityEngine;

public static class ScienceConstants {
	
	/// <summary>
	/// Equals 3600 seconds times 1000, which matches kResearchPointsGenerationPeriodInSeconds.
	/// </summary>
	public const float kResearchPointsGenerationPeriod = 3.6E6f;
	public const string kAccelerateScienceBuffName = "RESEARCH_POINTS_GENERATION";
    public const float kResearchPointsGenerationPeriodInSeconds = 3600;

	/// <summary>
	/// {0} is filled by string.Format to build a key for each science.
	/// </summary>
	public const string sciencePictureFormat = "sciences_{0}_picture";
	public const string scienceTitleFormat = "sciences_{0}_title";

	const float kScienceItemW = 120;
	/// <summary>
	/// The item height is stored as a negative value.
	/// </summary>
	const float kScienceItemH = -130;
	public static readonly Vector2 scienceItemSize = new Vector2(kScienceItemW, kScienceItemH);
	const float kScienceViewOffsetX = -395;
	const float kScienceViewOffsetY = 127;
    public static readonly Vector2 scienceItemOffset = new Vector2(kScienceViewOffsetX, kScienceViewOffsetY);

    public const float kDefaultScienceResearchTime = 5000;

    /// <summary>
    /// Identifies the auction science by category, name and level, together with the localization
    /// key for its error.
    /// </summary>
    public static class AuctionScience {
        public const TreeScienceType category = TreeScienceType.PROTECTION;
        public const string scienceName = "auction";
        public const int scienceLevel = 1;

        public const string localizedError = "AUCTION_NOT_ENABLED";
    }
}
