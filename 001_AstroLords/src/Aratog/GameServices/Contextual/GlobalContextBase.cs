using Aratog.GameServices.Common;

namespace Aratog.GameServices.Contextual
{
    /// <summary>
    /// A global context over an IoC container: the derived context registers its services with Set
    /// in InternalInit.
    /// </summary>
    public abstract class GlobalContextBase : IGlobalContext
    {
        private readonly SimpleIocContainer _container;

        protected GlobalContextBase(SimpleIocContainer container)
        {
            _container = container;
        }

        public void Init()
        {
            InternalInit();
        }

        /// <summary>
        /// The derived context releases what it holds first; then the services are dropped.
        /// </summary>
        public void Unload()
        {
            InternalUnload();
            _container.Clear();
        }

        protected void Set<T>(T service)
        {
            _container.Register(service);
        }

        protected abstract void InternalInit();

        protected abstract void InternalUnload();
    }
}
