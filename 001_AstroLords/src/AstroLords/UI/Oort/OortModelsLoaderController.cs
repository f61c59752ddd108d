/*
 * Builds placeholder transforms for Oort sector models on request and fills them with real models
 * once their asset bundles become available. getModelBy creates and caches a holder with a scaled
 * "model" child under the container, queues a pending load and asks DLC to preload it. A
 * once-a-second timer callback walks that queue, instantiates each ready asset into its holder's
 * "model" child and removes the entry. Dealloc unsubscribes from the timer before nulling the
 * collections, so the callback cannot run against them.
 */
using System.Collections.Generic;
using UnityEngine;
using AstroLords.Domain.OortCloud;
using AstroLords.OortCloud;
using Assets.Scripts.Utilities;

namespace AstroLords.UI.Oort
{
    /// <summary>
    /// A pending load whose ModelPath is also the key of its holder in _modelsMap.
    /// </summary>
    public struct LoadedModel
    {
        public string ModelPath;
        public string AssetBundleName;

        public LoadedModel(string modelPath, string assetBundleName)
        {
            ModelPath = modelPath;
            AssetBundleName = assetBundleName;
        }
    }

    public class OortModelsLoaderController
    {
        /// <summary>
        /// Keyed by modelName, so every entity that shares a model name shares one holder
        /// transform.
        /// </summary>
        Dictionary<string, Transform> _modelsMap;

        /// <summary>
        /// Loads still waiting for their bundle; an entry is removed only after its model is
        /// instantiated.
        /// </summary>
        List<LoadedModel> _loadedModels;

        Transform _container;

        public OortModelsLoaderController(Transform container)
        {
            _modelsMap = new Dictionary<string, Transform>();
            _loadedModels = new List<LoadedModel>();

            _container = container;
            SingleTimer.Instance.OnceASecond += OnceASecond;
        }

        public void Dealloc()
        {
            SingleTimer.Instance.OnceASecond -= OnceASecond;
            _loadedModels.Clear();
            _loadedModels = null;

            _modelsMap.Clear();
            _modelsMap = null;

            _container = null;
        }

        public Transform getModelBy(CustomSectorEntity item)
        {
            // A repeated name returns the cached holder without queuing another load, so each name
            // is loaded at most once.
            if (_modelsMap.ContainsKey(item.modelName))
            {
                return _modelsMap[item.modelName];
            }

            GameObject go = AppFactory.createEmptyGameObject(item.modelName, _container);
            GameObjectUtils.setScale(AppFactory.createEmptyGameObject("model", go.transform), item.modelScale);
            _modelsMap.Add(item.modelName, go.transform);

            // Without DLC the empty holder stays cached, and later calls return it without ever
            // retrying the load.
            if (null == DLC.Instance)
            {
                Debug.LogWarning("DLC not initialized");
                return go.transform;
            }

            _loadedModels.Add(new LoadedModel(item.modelName, item.assetBundleName));
            DLC.Preload(item.modelName, false);

            return go.transform;
        }

        private void OnceASecond()
        {
            // Iterates backwards so RemoveAt(i) cannot shift entries not yet visited; unavailable
            // bundles are skipped and retried on the next tick.
            for (int i = _loadedModels.Count - 1; i >= 0; i--)
            {
                if (!DLC.IsAvailable(_loadedModels[i].AssetBundleName))
                {
                    continue;
                }
                object asset = DLC.Load(_loadedModels[i].ModelPath, _loadedModels[i].AssetBundleName);
                Transform container = _modelsMap[_loadedModels[i].ModelPath].childByName("model");
                GameObject model = AppFactory.createGameObject((asset as GameObject).transform, container).gameObject;
                
                // Only the instantiated root loses its components, except its Transform; child
                // objects keep theirs.
                Component[] components = model.GetComponents<Component>();
                foreach (Component objectToDestroy in components)
                {
                    if(objectToDestroy is Transform)
                        continue;
                    MonoBehaviour.Destroy(objectToDestroy);
                }
                model.AddComponent<AwakeHeight>();
                model.setActive(true);
                model.setLayerRecursevly(NGUIUtils.NGUI_3D_LAYER);
                _loadedModels.RemoveAt(i);
            }
        }
    }
}
