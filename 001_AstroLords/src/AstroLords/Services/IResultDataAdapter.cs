/*
 * Converts a CommandData result into a typed value of T.
 */
using Astrolords.Datatypes;
namespace AstroLords.Services
{
	public interface IResultDataAdapter<T>
	{
		T AdaptCommandData(CommandData data);
	}
}
