/*
 * On enable, loads a prefab from Resources or an asset bundle when a path is set, then spawns one
 * child instance with an identity local transform. On disable, it destroys that instance if
 * _destroyOnDisable is set.
 */
using UnityEngine;

public class PrefabInstantiator : MonoBehaviour
{
	[SerializeField]
	GameObject _prefab = null;
	[SerializeField]
	string _prefabPathInResources;
	[SerializeField]
	DLC.AssetBundlesEnum _bundle;

	GameObject _instance = null;

	[SerializeField]
	bool _destroyOnDisable = true;

	void OnEnable()
	{
		if (!string.IsNullOrEmpty(_prefabPathInResources)) {
			if (_bundle == DLC.AssetBundlesEnum.None) {
				_prefab = Resources.Load(_prefabPathInResources) as GameObject;
			} else {
				_prefab = DLC.Load(_prefabPathInResources, _bundle.ToString()) as GameObject;
			}
		}
		// If the child was kept on disable, re-enabling reuses it instead of spawning another.
		if (_prefab != null && _instance == null) {
			_instance = ClassUtils.Instantiate(_prefab, false) as GameObject;
			_instance.SetParent(gameObject);
			_instance.transform.localPosition = Vector3.zero;
			_instance.transform.localScale = Vector3.one;
			_instance.transform.localRotation = Quaternion.identity;
		}
	}

	void OnDisable()
	{
		if (_instance != null && _destroyOnDisable) {
			Destroy(_instance);
			_instance = null;
		}
	}
}
