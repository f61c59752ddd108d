/// <summary>
/// Toggle modes: react on check, on uncheck, or on both.
/// </summary>
public enum ToggleType
{
    kOnlyOnChecked,
    kOnlyOnUnChecked,
    kBothSide,
}
