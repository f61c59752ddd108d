/*
 * Entity record that adds a name, read from the "name" key, to the type parsed by EntityInfo.
 */
using Astrolords.Datatypes;

namespace AstroLords.Domain
{
	public sealed class EnhancementInfo : EntityInfo
	{
		public readonly string name;
		
		public EnhancementInfo (CommandData data) : base(data)
		{
			name = data.GetString ("name");
		}
	}
}
