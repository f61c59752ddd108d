/*
 * Empty base for mission results; both constructors ignore their input.
 */
using Astrolords.Datatypes;

namespace AstroLords.Domain.Missions.Result
{

    public class BaseMissionResult : DomainObject
    {
        public BaseMissionResult() { }
        public BaseMissionResult(CommandData data) { }
    }
}
