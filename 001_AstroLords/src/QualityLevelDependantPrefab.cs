/*
 * Instantiates one prefab chosen by the current resource quality index and parents it under this
 * object. This happens in Awake or in Start, depending on _processInAwakeOrStart.
 */
using System.Collections.Generic;
using UnityEngine;

public class QualityLevelDependantPrefab : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> _prefabsByQualityLevels;

    [SerializeField]
    private List<string> _prefabPathByQualityLevels;

    [SerializeField]
    private string _assetBundleName;

    [SerializeField]
    private bool _processInAwakeOrStart = true;
    

    void Awake()
    {
        if (_processInAwakeOrStart)
        {
            Process();
        }
    }

    void Start()
    {
        if (!_processInAwakeOrStart)
        {
            Process();
        }
    }

    void Process()
    {
        var currQualityLevelInd = QualityResourcesController.GetCurrResourceQualityInd();

        GameObject prefab;

        // A non-empty path list takes precedence and loads through DLC from the named bundle;
        // otherwise the direct prefab list is used. Whichever list is used must have an entry at
        // the current index.
        if (_prefabPathByQualityLevels.Count > 0)
        {
            prefab = DLC.Load(_prefabPathByQualityLevels[currQualityLevelInd], _assetBundleName) as GameObject;
        }
        else
        {
            prefab = _prefabsByQualityLevels[currQualityLevelInd];
        }

        // A null entry or a failed load simply skips instantiation.
        if (prefab != null)
        {            
            var instance = ClassUtils.Instantiate(prefab, false) as GameObject;
            instance.SetParent(gameObject);
        }
    }
}
