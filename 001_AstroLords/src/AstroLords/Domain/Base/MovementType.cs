/*
 * Three movement modes, with NONE as the default zero value.
 */
namespace AstroLords.Domain.Base
{
	public enum MovementType
	{
		NONE,
		DRIFT,
		NORMAL
	}
}
