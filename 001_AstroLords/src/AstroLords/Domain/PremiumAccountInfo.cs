namespace AstroLords.Domain {
	/// <summary>
	/// Info about premium account.
	/// </summary>
	[System.Serializable]
	public class PremiumAccountInfo {
		/// <summary>
		/// Premium days.
		/// </summary>
		public readonly int days;
		/// <summary>
		/// Deuterium.
		/// </summary>
		public readonly int deuterium;

		/// <summary>
		/// Built from a server reply; both values are read by key from the command data.
		/// </summary>
		public PremiumAccountInfo(Astrolords.Datatypes.CommandData data) {
			days = data.GetInt("days");
			deuterium = data.GetInt("deuterium");
		}

		/// <summary>
		/// Built locally; the deuterium count is taken from the container at construction time.
		/// </summary>
		public PremiumAccountInfo(int days, EntityContainer container) {
			this.days = days;
			deuterium = container.Deuterium;
		}
	}
}
