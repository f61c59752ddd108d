/*
 * Base UI controller that hooks notifications into its lifecycle: Init runs base setup and then
 * registerNotifications, while Dealloc runs base teardown and then unregisterNotifications.
 */
using UnityEngine;

namespace AstroLords.UI
{
    public class BaseUIInternalController : BaseInternalController<UINotificationController>
    {
        public override void Init()
        {
            base.Init();

            registerNotifications();
        }

        public override void Dealloc()
        {
            base.Dealloc();

            unregisterNotifications();
        }

        protected virtual void registerNotifications()
        {
        }

        protected virtual void unregisterNotifications()
        {
        }

    }
}
