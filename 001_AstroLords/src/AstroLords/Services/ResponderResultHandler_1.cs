/*
 * Generic form of ResponderResultHandler that takes a Response subtype.
 */
namespace AstroLords.Services
{
	public delegate void ResponderResultHandler<T>(T response) where T : Response;
}
