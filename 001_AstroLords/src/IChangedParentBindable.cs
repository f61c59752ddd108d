/// <summary>
/// A bindable that also reports a parent object and a property name through its two getters.
/// </summary>
public interface IChangedParentBindable : IBindable
{
	object getParent();

	string getPropertyName();
}
