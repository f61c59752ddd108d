namespace Assets.Scripts.Base.Buildings
{
    /// <summary>
    /// A panel of a building on the base. MonoBehaviourInstance names it under the alias Panel, so
    /// that the name means this class there.
    /// </summary>
    public class Panel
    {
    }
}
