/// <summary>
/// Marks a bindable model root: its changes go straight to Binding.dataModelChanged, and the
/// changes of its bindable children are reported through it under their dotted path.
/// </summary>
public interface IModelBindable
{
}
