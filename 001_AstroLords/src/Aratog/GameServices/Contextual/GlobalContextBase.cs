using System;
using Aratog.GameServices.Common;

namespace Aratog.GameServices.Contextual
{
    /// <summary>
    /// A global context over an IoC container: the derived context registers its services with Set
    /// in InternalInit, and Get gives them back by the type they were registered under.
    /// </summary>
    public abstract class GlobalContextBase : IGlobalContext
    {
        private readonly SimpleIocContainer _container;
        private bool _initialized;

        protected GlobalContextBase(SimpleIocContainer container)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }

            _container = container;
        }

        public void Init()
        {
            if (_initialized)
            {
                throw new InvalidOperationException(GetType() + " is already initialised");
            }

            _initialized = true;
            InternalInit();
        }

        /// <summary>
        /// The derived context releases what it holds first; then the services are dropped.
        /// </summary>
        public void Unload()
        {
            if (!_initialized)
            {
                return;
            }

            InternalUnload();
            _container.Clear();
            _initialized = false;
        }

        public T Get<T>()
        {
            return _container.Resolve<T>();
        }

        protected void Set<T>(T service)
        {
            _container.Register(service);
        }

        protected abstract void InternalInit();

        protected abstract void InternalUnload();
    }
}
