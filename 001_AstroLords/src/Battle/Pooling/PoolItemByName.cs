/// <summary>
/// A pooled item that any item of the same name can stand in for, whichever prefab it came from.
/// </summary>
public class PoolItemByName : PoolItem
{
	private const string CloneSuffix = "(Clone)";

	public override bool EqualsTo(PoolItem item)
	{
		return item is PoolItemByName && NameWithoutClone(item.name) == NameWithoutClone(name);
	}

	private static string NameWithoutClone(string name)
	{
		while (name.EndsWith(CloneSuffix))
		{
			name = name.Substring(0, name.Length - CloneSuffix.Length);
		}
		return name;
	}
}
