/*
 * Read-only, observable view of a base's construction line and queue. Both hold building ids as
 * longs, readable by int position or searched by id, and each has its own count and capacity.
 */
using AstroLords.Observers;
using Astrolords.Datatypes;

namespace AstroLords.Base
{
    public interface IReadonlyConstructionLine : IObservable
    {
        bool QueueContains(long id);
        bool LineContains(long id);
        long GetBuildingInLine(int ind);
        long GetBuildingInQueue(int ind);

        int BuildingsInLineCount { get; }
        int BuildingsInQueueCount { get; }

        int ConstructionLineCapacity {get;}
        int ConstructionQueueCapacity { get; }

        /// <summary>
        /// Maps a building id back to its int position in the queue or in the line.
        /// </summary>
        int GetIndInQueue(long id);
        int GetIndInLine(long id);
    }
}
