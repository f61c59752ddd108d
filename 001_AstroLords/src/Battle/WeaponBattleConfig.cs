/*
 * Holds fixed settings for one weapon type, read from one entry of the config's weapons array. The
 * keys type, energy and cooldown are always read.
 */
using UnityEngine;
using Astrolords.Datatypes;

namespace Battle
{
    public class WeaponBattleConfig
    {
        public readonly EntityType WeaponType;
        public readonly int EnergyRequirement;
        public readonly long Cooldown;
        public readonly float PowerMultiply;
        public readonly float Velocity;

        public WeaponBattleConfig(CommandData data)
        {
            WeaponType = (EntityType) data.GetInt("type");
            EnergyRequirement = data.GetInt("energy");
            Cooldown = data.GetLong("cooldown");

            // Optional keys fall back to -1, so readers can tell the value was not sent.
            if (data.ContainsKey("powerMultiply"))
                PowerMultiply = data.GetFloat("powerMultiply");
            else
                PowerMultiply = -1;

            if (data.ContainsKey("velocity"))
                Velocity = data.GetFloat("velocity");
            else
                Velocity = -1;
        }
    }
}
