namespace Aratog.GameServices.Contextual
{
    /// <summary>
    /// The services of a running application. Init registers them, Get gives the one shared
    /// instance of a service, Unload releases them all.
    /// </summary>
    public interface IGlobalContext
    {
        void Init();

        void Unload();

        T Get<T>();
    }
}
