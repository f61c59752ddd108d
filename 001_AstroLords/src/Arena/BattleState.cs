/*
 * Battle phases with explicit values; Unknown is -1, and no member is 0.
 */
namespace Arena
{
    public enum BattleState
    {
        Unknown = -1,
        Waiting = 1,
        Started = 2,
        Finished = 3,
        Prestarted = 4,
    }
}
