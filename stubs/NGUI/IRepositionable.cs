using UnityEngine;

/// <summary>
/// RepositionSceduled has only a getter, so callers cannot set it through this interface.
/// </summary>
public interface IRepositionable
{
	bool RepositionSceduled { get; }

	void RepositionNow();

	void Reposition();

	GameObject GetGameObject();
}
