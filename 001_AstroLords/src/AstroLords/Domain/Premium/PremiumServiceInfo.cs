/*
 * Reads one premium service from command data: its id, a type parsed from an integer, the enabled
 * flag and a date; key is the type's name.
 */
namespace AstroLords.Domain.Premium {
	public class PremiumServiceInfo {
		public readonly int id;
		public readonly PremiumServiceType type;
		public readonly long date;
		public bool enabled;

		public PremiumServiceInfo(Astrolords.Datatypes.CommandData data) {
			id = data.GetInt("id");
			type = EnumUtils.parse<PremiumServiceType>(data.GetInt("type"));
			enabled = data.GetBool("enabled");
			date = data.GetLong("date");
		}

		public virtual string key {
			get { return type.ToString(); }
		}
	}
}
