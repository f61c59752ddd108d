// Stand-in for Beebyte.Obfuscator's attributes. They only mark code that an obfuscation step
// should leave alone; nothing here reads them.
using System;

namespace Beebyte.Obfuscator
{
    /// <summary>Leave this item as it is (written [Skip] or [SkipAttribute]).</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = false)]
    public sealed class SkipAttribute : Attribute
    {
    }

    /// <summary>Keep this item's name.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = false)]
    public sealed class SkipRenameAttribute : Attribute
    {
    }
}
