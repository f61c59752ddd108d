namespace AstroLords.Domain.Resources
{
    /// <summary>
    /// Resources an explorer carries back; the upper-cased name keys its capacity in the mission
    /// config ("MINERAL", "MICROCHIP").
    /// </summary>
    public enum ResourceType
    {
        Mineral,
        Microchip
    }
}
