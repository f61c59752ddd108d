/// <summary>
/// A single Validate method that returns a string; each implementer decides what the string means.
/// </summary>
public interface IValidatable
{
	string Validate();
}
