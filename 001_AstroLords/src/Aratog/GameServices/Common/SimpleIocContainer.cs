using System;
using System.Collections.Generic;

namespace Aratog.GameServices.Common
{
    /// <summary>
    /// Holds one shared instance per service type, until the container is cleared.
    /// </summary>
    public class SimpleIocContainer
    {
        private readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();

        public void Register<T>(T instance)
        {
            _instances.Add(typeof(T), instance);
        }

        public void Clear()
        {
            _instances.Clear();
        }
    }
}
