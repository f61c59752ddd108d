/*
 * Read-only lord position relative to a base. It holds a position type, the base and supporting
 * base ids, string battle, team and mission ids, and a Clone that returns a BaseLordLocation.
 */
using System;
using Beebyte.Obfuscator;
using AstroLords.Domain.Base;

namespace AstroLords.Domain
{
    public interface IBaseLordLocationReadonly
    {
        BaseLordLocation.LordsPositionType Type { get; }
        long BaseId { get; }
        long SupportingBaseId { get; }
        string BaseBattleId { get; }
        string BaseBattleTeamId { get; }
        string BaseMissionId { get;}
        BaseLordLocation Clone();
    }
}
