/// <summary>
/// The filter fields sit beside their unfiltered totals and hold the matching counts with a filter
/// applied.
/// </summary>
public struct MissionsStatistics
{
    public int all;
    public int current;
    public int filterCurrent;

    public int finished;
    public int filterFinished;

    public int saved;
    public int filterSaved;

    public int allies;

    public int exploration;

    /// <summary>
    /// This total covers both espionage and attacks, so it may exceed either one counted alone.
    /// </summary>
    public int incomingAttacks;//sum both, espionage and attacks that coming on base
    public int currentIncomingAttacks;

    public int myAttacks;//sum both, espionage and attacks that send from me
    public int myAttacksInprogress;

    public int espionage;
    public int pirateRaid;

    public int currentEspionage;

    public int currentMyAttacks;

    public int movements;

    public int helps;
    public int missionLimit;
    public int assist;
}
