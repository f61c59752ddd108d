using System;
using Aratog.GameServices.Common;
using Aratog.GameServices.Contextual;
using Aratog.GameServices.Logging;

namespace Aratog.GameServices.Applications
{
    /// <summary>
    /// Runs an application over a global context. Start creates the context, initialises it (it
    /// registers its services), makes it the current global context and then starts the
    /// application itself; Stop stops the application and then unloads the context.
    /// </summary>
    public abstract class ApplicationBase
    {
        private IGlobalContext _context;

        public void Start(object[] args)
        {
            if (_context != null)
            {
                throw new InvalidOperationException(GetType() + " is already started");
            }

            ILogger logger = GlobalContextManager.GetLogger(GetType());

            IGlobalContext context = CreateContext();
            if (context == null)
            {
                throw new InvalidOperationException(GetType() + " created no context");
            }

            context.Init();
            _context = context;
            GlobalContextManager.SetCurrent(context);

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
            if (GlobalContextManager.Current == context)
            {
                GlobalContextManager.SetCurrent(null);
            }

            GlobalContextManager.GetLogger(GetType()).Info(() => GetType().Name + " stopped");
        }

        protected abstract IGlobalContext CreateContext();

        protected abstract void InternalStart(object[] args);

        protected abstract void InternalStop();
    }
}
