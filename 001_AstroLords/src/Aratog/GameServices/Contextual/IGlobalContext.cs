namespace Aratog.GameServices.Contextual
{
    /// <summary>
    /// The services of a running application. Init registers them, Unload releases them all.
    /// </summary>
    public interface IGlobalContext
    {
        void Init();

        void Unload();
    }
}
