using System;
using System.Collections.Generic;

namespace Aratog.GameServices.Common
{
    /// <summary>
    /// Holds one shared instance per service type: the instance registered under a type is the one
    /// every resolve of that type returns, until the container is cleared.
    /// </summary>
    public class SimpleIocContainer
    {
        private readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();

        /// <summary>
        /// A type is registered once; a second instance for the same type is refused.
        /// </summary>
        public void Register<T>(T instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance", "No instance given for " + typeof(T));
            }

            if (_instances.ContainsKey(typeof(T)))
            {
                throw new InvalidOperationException(typeof(T) + " is already registered");
            }

            _instances.Add(typeof(T), instance);
        }

        public T Resolve<T>()
        {
            object instance;
            if (!_instances.TryGetValue(typeof(T), out instance))
            {
                throw new InvalidOperationException(typeof(T) + " is not registered");
            }

            return (T)instance;
        }

        public void Clear()
        {
            _instances.Clear();
        }
    }
}
