// Stand-in for the JetBrains code annotation UsedImplicitly, copied into the global namespace as
// ContentSlider uses it (with no using line). A marker only: it tells code checkers that a member
// is used by reflection or the engine; nothing reads it.
using System;

[AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
public sealed class UsedImplicitlyAttribute : Attribute
{
}
