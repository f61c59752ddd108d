/*
 * Shows and hides the battle scene's view and its backdrop of decorations. The decorations prefab
 * is picked from a static name that is set before the battle. With no name, or the default name, a
 * built-in prefab for the current quality is used. Without external content bundles it is loaded
 * by a quality-based resource path, falling back to the default. With bundles, a coroutine
 * preloads the bundle and instantiates a prefab of the same name. Hide returns pooled objects,
 * destroys the decorations and unloads any bundle. Init places quest destination markers from the
 * battle preset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using Astrolords.Datatypes;
using Assets.Scripts.Base.Logic;
using Astrolords.Datatypes.Map;
using Battle;
using Battle.AI.Common;
using Battle.Audio;
using Battle.Effects;
using Battle.Props;
using Battle.Weapons;
using BattleCore.UnitComponents;
using UnityEngine;

namespace Battle
{
    public class BattleView : MonoBehaviour
    {
        [SerializeField]
        private Transform _asteroidParent;
        public Camera BattleCamera;

        private GameObject _decorations;

        const string DefaultDecorationsName = "DecorationsDefault";
        static string DecorationsName;
        [SerializeField]
        string _defaultDecorationsPath;
        [SerializeField]
        string _defaultDecorationsLowQualityPath;

        public static BattleView Instance { get; private set; }

        public void Show()
        {
            Instance = this;

            gameObject.SetActive(true);

            // ReSharper disable once JoinDeclarationAndInitializer
            GameObject prefab;
            // An empty name comes from SetDefaultBattleDecorationsName; both empty and the default
            // name mean the built-in prefab.
            if (String.IsNullOrEmpty(DecorationsName) || DecorationsName == DefaultDecorationsName)
            {
                prefab = GetDefaultDecorationsPrefab();
            }
            else if (!AppGlobalVariables.UseExternalDLC)
            {
                prefab = GetDecorationsPrefabWithoutDLCByName( DecorationsName );
                if (prefab == null)
                    prefab = GetDefaultDecorationsPrefab();
            }
            else
            {
                // The bundle path returns here, so the asset unload and collection below run only
                // when a prefab is loaded at once.
                StartCoroutine( DownloadBundleAndInstantiate());
                return;
            }
            
            InstantiateDecorations(prefab);
            Resources.UnloadUnusedAssets();
            GC.Collect();
        }

        /// <summary>
        /// Unlike the other paths, this one has no fallback if the bundle lacks a prefab of that
        /// name.
        /// </summary>
        private IEnumerator DownloadBundleAndInstantiate()
        {
            yield return DLC.PreloadExternalBundle(DecorationsName);
            string prefabNameInBundle = DecorationsName;
            var prefab = DLC.LoadFromExternalBundle(DecorationsName, prefabNameInBundle);
            InstantiateDecorations(prefab);
        }

        private void InstantiateDecorations(GameObject prefab)
        {
            _decorations = ClassUtils.Instantiate(prefab, Vector3.zero, Quaternion.identity, false) as GameObject;
            _decorations.SetActive(true);
        }

        public void DestroyDecorations()
        {
            Destroy(_decorations);
            _decorations = null;
        }

        public void Hide()
        {
            Pool.Instance.ReturnAllItems();
            MiniMapController.RemoveAll();
            FloatingFadingNotification.DestroyAll();

            // Stopping coroutines also ends any bundle download started by Show.
            StopAllCoroutines();
            Instance = null;
            gameObject.SetActive(false);

            Instance = null;

            DestroyDecorations();

            // Only a bundle that Show would have downloaded is unloaded; the built-in default is
            // never a bundle.
            if (AppGlobalVariables.UseExternalDLC )
            {
                if (!String.IsNullOrEmpty( DecorationsName ) &&
                    DecorationsName != DefaultDecorationsName )
                {
                    DLC.UnloadExternalBundle( DecorationsName );
                }
            }

            Resources.UnloadUnusedAssets();
            GC.Collect();
        }

        /// <summary>
        /// Quality index 0 selects the low-quality prefab; any higher index selects the full one.
        /// </summary>
        private GameObject GetDefaultDecorationsPrefab()
        {
            if ( QualityResourcesController.GetCurrResourceQualityInd() > 0 )
                return Resources.Load( _defaultDecorationsPath ) as GameObject;
             return Resources.Load( _defaultDecorationsLowQualityPath ) as GameObject;
        }

        private GameObject GetDecorationsPrefabWithoutDLCByName( string DecorationsName )
        {

           // The path starts with the current quality name, so each quality level keeps its own
           // copy of every decoration.
           string path = QualityResourcesController.GetCurrResourceQuality() + "/Full/BattleDecorations/" + DecorationsName;
            GameObject result = Resources.Load(path) as GameObject;
            if (result == null)
                Debug.LogError("Battle decoratuions loading without DLC failed for " + path);
            return result;
        }

        /// <summary>
        /// Drops the text after the last dot, so "Nebula.bundle" becomes "Nebula" and "a.b.c"
        /// becomes "a.b". The resulting name is queued for download during the next scene load.
        /// </summary>
        public static void SetBattleDecorationsName(string name)
        {
            if (String.IsNullOrEmpty(name))
            {
                SetDefaultBattleDecorationsName();
            }
            else
            {
                int index = name.LastIndexOf(".");
                if (index != -1)
                {
                    DecorationsName = name.Remove(index);
                }
                else
                {
                    DecorationsName = name;
                }
                LoadingSceneController.QueueDownloadingExternalBundleOnNextLoadScene( DecorationsName, 30.0f );
            }
        }

        private static void SetDefaultBattleDecorationsName()
        {
            DecorationsName = String.Empty;
        }

        /// <summary>
        /// Blindness is initialised before the quest markers are placed.
        /// </summary>
        public static void Init()
        {
            Blindness.Init();
            ShowQuestBattleDestinations();
        }

        /// <summary>
        /// Old markers are removed first, so a battle without a preset shows none. A non-empty
        /// preset name must be a key in BattlePresetConfigsDictionary, or the lookup throws. Aims
        /// that are not go-to-destination aims are skipped.
        /// </summary>
        static void ShowQuestBattleDestinations()
        {
            BlackHoleView.ResetQuestDestinations();

            if ( string.IsNullOrEmpty( BattleInstance.Instance.PresetName))
                return;
            var config = BattlePresetsConfig.BattlePresetConfigsDictionary[BattleInstance.Instance.PresetName];
            foreach (var aim in config.AimsList)
            {
                var gotoAim = aim as BattleAimGoToDestination;
                if ( null == gotoAim)
                    continue;
                AddQuestDestination(gotoAim, gotoAim.Team);
            }
        }

        private static void AddQuestDestination( BattleAimGoToDestination gotoAim, AppGlobalConstants.UserTeam team )
        {
            BlackHoleView.CreateDestinationMarker((Vector3)gotoAim.Destination, team);
        }

        
    }
}
