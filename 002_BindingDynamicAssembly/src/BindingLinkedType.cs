/*
 * Declares an empty class with only a parameterless constructor; it holds no state and makes no
 * Binding calls.
 */
namespace BindingDynamicAssembly
{
	public class BindingLinkedType
	{
		public BindingLinkedType ()
		{
		}

	}
}
