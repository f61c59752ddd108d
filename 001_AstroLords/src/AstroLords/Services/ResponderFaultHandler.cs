/*
 * Callback that receives the ServiceException of a service call.
 */
namespace AstroLords.Services
{
	public delegate void ResponderFaultHandler(ServiceException exception);
}
