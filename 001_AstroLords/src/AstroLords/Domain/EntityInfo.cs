/*
 * Base entity record holding a single EntityType, given directly or read from the integer "type"
 * key and cast straight to the enum.
 */
using Astrolords.Datatypes;

namespace AstroLords.Domain
{
	public class EntityInfo : DomainObject
	{
		public readonly EntityType type;
		
		public EntityInfo (EntityType type)
		{
			this.type = type;
		}
		public EntityInfo (CommandData data) {
			this.type = (EntityType)data.GetInt ("type");
		}

	}
}
