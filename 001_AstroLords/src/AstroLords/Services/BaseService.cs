/*
 * Generic per-type singleton base for services. instance fetches the object lazily from AppFacade.
 * Init registers notifications only once, only on that singleton, and records whether a player is
 * logged in. Dealloc unregisters and clears the static reference.
 */
using UnityEngine;
using AstroLords.Player;

namespace AstroLords.Services
{
    public class BaseService<T> : BaseBehaviour where T : BaseBehaviour
    {
        static T _instance;

        bool _isAlreadyRegister = false;
        protected bool _isLoginAccept;

        public static T instance
        {
            get
            {
                if (null == _instance)
                    _instance = AppFacade.getMonoSingleton<T>();

                return _instance;
            }
        }
        public override void Init()
        {
            base.Init();

            if (!AppFacade.checkOnMonoSingleton(this) || _isAlreadyRegister)
                return;

            _isAlreadyRegister = true;
            // Counts as logged in when a current player exists whose name is neither empty nor a
            // single space.
            _isLoginAccept = null != PlayerModel.CurrPlayer && !string.IsNullOrEmpty(PlayerModel.CurrPlayer.Name) && !PlayerModel.CurrPlayer.Name.Equals(" ");
            registerNotifications();
        }
        public override void Dealloc()
        {
            unregisterNotifications();
            // The shared reference is cleared only when it points at this object, so tearing down
            // another instance leaves the singleton in place.
            _instance = _instance == this ? null : _instance;
            base.Dealloc();
        }
        protected virtual void registerNotifications()
        {
        }
        protected virtual void unregisterNotifications()
        {
        }
        public virtual void OnLogin()
        {
            _isLoginAccept = true;
        }
    }
}
