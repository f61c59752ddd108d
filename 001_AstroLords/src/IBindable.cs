/// <summary>
/// Marks a class whose properties marked with Bindable get a generated subclass in the binding
/// assembly (see Binding); it asks for no members, the subclass is found by the class's name.
/// </summary>
public interface IBindable
{
}
