/*
 * Gives a list of BuffInfo and a name, both through getter properties.
 */
using System.Collections.Generic;
using AstroLords.Buffs;

namespace AstroLords.Domain
{
    public interface IBuffContainer
    {
        List<BuffInfo> getBuffs { get; }
        string getName { get; }
    }
}
