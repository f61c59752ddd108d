/// <summary>
/// Holds a key and a value that the constructor sets once; both fields are readonly.
/// </summary>
public class DictionaryKeyPair<T1, T2>
{
	public readonly T1 Key;
	public readonly T2 Value;

	public DictionaryKeyPair(T1 key, T2 value)
	{
		Key = key;
		Value = value;
	}
}
