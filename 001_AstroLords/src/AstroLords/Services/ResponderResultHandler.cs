/*
 * Callback that receives an untyped Response.
 */
namespace AstroLords.Services
{
	public delegate void ResponderResultHandler(Response response);
}
