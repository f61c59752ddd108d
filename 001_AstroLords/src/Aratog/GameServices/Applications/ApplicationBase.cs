using Aratog.GameServices.Common;
using Aratog.GameServices.Contextual;
using Aratog.GameServices.Logging;

namespace Aratog.GameServices.Applications
{
    /// <summary>
    /// Runs an application over a global context. Start creates the context, initialises it (it
    /// registers its services) and then starts the application itself; Stop stops the application
    /// and then unloads the context.
    /// </summary>
    public abstract class ApplicationBase
    {
        private IGlobalContext _context;

        public void Start(object[] args)
        {
            ILogger logger = GlobalContextManager.GetLogger(GetType());

            IGlobalContext context = CreateContext();
            context.Init();
            _context = context;

            InternalStart(args);
            logger.Info(() => GetType().Name + " started with context " + context.GetType().Name);
        }

        public void Stop()
        {
            if (_context == null)
            {
                return;
            }

            InternalStop();

            IGlobalContext context = _context;
            _context = null;
            context.Unload();

            GlobalContextManager.GetLogger(GetType()).Info(() => GetType().Name + " stopped");
        }

        protected abstract IGlobalContext CreateContext();

        protected abstract void InternalStart(object[] args);

        protected abstract void InternalStop();
    }
}
