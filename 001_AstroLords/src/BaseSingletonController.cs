    /// <summary>
    /// Gives each closed generic type one eagerly created T: new T() for reference types, and
    /// default(T) for value types.
    /// </summary>
    public class BaseSingletonController<T> where T : new()
    {
        static readonly T _instance = (null == default(T) ? new T() : default(T));
        public static T instance
        {
            get { return _instance; }
        }

        ~BaseSingletonController()
        {
            Dealloc();
        }

        public virtual void Dealloc()
        {
        }
    }
