/*
 * Reads the battle's global settings from the server's config response into one lazily created
 * shared instance. Deserialize syncs server time, rebuilds the weapon table, reads scene size,
 * gravity, energy restore speed, respawn wait and AI timeout, then notifies the battle GUI,
 * minimap and camera. Weapon settings are stored by integer weapon type and fetched with
 * GetWeaponBattleConfig.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;
using Astrolords.Datatypes;


namespace Battle
{
    public class BattleConfig
    {
        private static BattleConfig _instance;
        private Dictionary<int, WeaponBattleConfig> _weaponsConfigs = new Dictionary<int, WeaponBattleConfig>();

        public float GravityX { get; private set; }

        public float GravityY { get; private set; }

        public long AITimeout { get; private set; }

        public int SceneWidth = 3000;

        public int SceneHeight = 900;

        public int EnergyRestoreSpeed;

        /// <summary>
        /// Held in seconds; the default 15 stays until a response supplies waitingForRespawnTime.
        /// </summary>
        public int WaitingForRespawnTime = 15;

        public Vector2 Gravity
        {
            get { return new Vector2(Instance.GravityX, Instance.GravityY); }
        }

        public static BattleConfig Instance
        {
            get { return _instance ?? (_instance = new BattleConfig()); }
        }

        public void Deserialize(CommandData data)
        {
            if (data.ContainsKey("serverBattleTime"))
                AppGlobalVariables.SyncWithServerTime(data.GetLong("serverBattleTime"));
            else
                Debug.LogError("serverBattleTime in GetBattleConfig not found");

            // Cleared first so weapon types missing from the new response do not keep their old
            // entries.
            _weaponsConfigs.Clear();

            // Scene size keys are read without a ContainsKey check, unlike the optional keys
            // below.
            SceneHeight = data.GetInt("SCENE_HEIGHT");
            SceneWidth = data.GetInt("SCENE_WIDTH");
            if (data.ContainsKey("gravityX"))
                GravityX = data.GetFloat("gravityX");
            if (data.ContainsKey("gravityY"))
                GravityY = data.GetFloat("gravityY");
            // Unlike gravity, which keeps its previous value when absent, energy restore speed
            // drops to 0.
            if (data.ContainsKey("ENERGY_RESTORE_SPEED"))
                EnergyRestoreSpeed = data.GetInt("ENERGY_RESTORE_SPEED");
            else
                EnergyRestoreSpeed = 0;

            if (data.ContainsKey("weapons"))
            {
                var dataArray = data.GetArray("weapons");
                DeserializeWeapons(dataArray);
            }

            if (data.ContainsKey("waitingForRespawnTime"))
            {
                WaitingForRespawnTime = data.GetInt("waitingForRespawnTime");
                // Integer division truncates: 15500 becomes 15.
                WaitingForRespawnTime = WaitingForRespawnTime / 1000;
            }
            if (data.ContainsKey("aiTimeout"))
                AITimeout = data.GetLong("aiTimeout");
            else
                AITimeout = 30000; // 30sec
            // These run after every field above is set, so anything they read from this config
            // sees the new values.
            BattleGUIView.Instance.OnBattleConfigReceived();
            MiniMapController.Init();
            AstroLords.Battle.BattleCameraController.Instance.InitCameraZoom();
        }

        public void DeserializeWeapons(ArrayList weaponsDataArray)
        {
            foreach (CommandData weaponData in weaponsDataArray)
            {
                WeaponBattleConfig current = new WeaponBattleConfig(weaponData);
                // A later entry with the same type replaces an earlier one.
                _weaponsConfigs[(int) current.WeaponType] = current;
            }
        }

        public WeaponBattleConfig GetWeaponBattleConfig(EntityType inType)
        {
            WeaponBattleConfig res;
            // Returns null for a type with no entry, since TryGetValue leaves res at its default.
            _weaponsConfigs.TryGetValue((int) inType, out res);
            return res;
        }
    }
}
