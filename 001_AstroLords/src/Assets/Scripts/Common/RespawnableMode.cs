/*
 * Respawn setting numbered from 1, so the default 0 matches no member. Both is 3, the bitwise OR
 * of True and False.
 */
using UnityEngine;
using Beebyte.Obfuscator;

namespace Assets.Scripts.Common
{
    public enum RespawnableMode
    {
        True = 1,
        False = 2,
        Both = 3
    }
}
