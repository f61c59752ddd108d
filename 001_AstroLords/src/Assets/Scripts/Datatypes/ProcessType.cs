/*
 * Building process kinds, each pinned to an explicit value from 0 to 7. IReadonlyBuildingModel
 * uses them for its current process and its process configs.
 */
using Beebyte.Obfuscator;

namespace Assets.Scripts.Datatypes
{
    [Skip]
    public enum ProcessType
    {
        CONSTRUCTION = 0,
        UPGRADE = 1,
        DOWNGRADE = 2,
        DESTROY = 3,
        SALVAGE = 4,
        NORMAL = 5,
        CHANGE_BRANCH = 6,
        MOVE = 7
    }
}
