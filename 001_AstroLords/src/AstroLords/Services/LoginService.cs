/*
 * Signals login completion once two server messages have both arrived: a successful login reply
 * and a non-quick server-ready message. Each message sets a static flag, and whichever arrives
 * second calls checkOnLogin, which invokes the subscribers. Subscribers who join after both flags
 * are set are called at once and stay subscribed for later logins. logout clears both flags so the
 * next pair of messages completes again.
 */
using System;

using UnityEngine;

using Astrolords.Datatypes;

using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;

namespace AstroLords.Services
{
    public class LoginService : BaseBehaviour
    {
        /// <summary>
        /// Static, so the state is shared across instances and outlives any single instance until
        /// logout.
        /// </summary>
        private static bool _isLogin = false;
        private static bool _isServerReady = false;

        #region Constructors
        public LoginService() : base() {}
        #endregion

        #region Singletone
        private static LoginService _instance = null;

        public static LoginService instance
        {
            get 
            {
                if (null == _instance)
                {
                    _instance = AppFacade.getMonoSingleton<LoginService>();
                }

                return _instance;
            }
        }
        #endregion

        private static event Action _OnLoginComplete;

        public static event Action OnLoginComplete 
        { 
            add
            { 
                // A late subscriber is called right away and also added, so it fires again after a
                // logout and a new login.
                if (_isLogin && _isServerReady)
                {
                    value();
                }
                _OnLoginComplete += value;
            }
            remove
            {
                _OnLoginComplete -= value;
            }
        }

        #region Initializers, Finalizers

        public override void Init()
        {
            base.Init();

            // Only the instance accepted as the mono-singleton subscribes to the network events.
            if (!AppFacade.checkOnMonoSingleton(this)) return;

            registerNotifications();
        }

        public override void Dealloc()
        {
            unregisterNotifications();

            // Clears the cached instance only when it refers to this object, leaving another
            // registered instance in place.
            _instance = (_instance == this) ? null : _instance;

            base.Dealloc();
        }

        public void logout()
        {
            _isLogin = false;
            _isServerReady = false;
        }
        #endregion

        #region Notifications processing

        #region Notifications registration
        private void registerNotifications()
        {            
            NetworkCommandsProcessor.Instance.OnLogin += OnLogin;
            NetworkCommandsProcessor.Instance.OnServerReady += OnServerReady;
        }

        private void unregisterNotifications()
        {
            NetworkCommandsProcessor.Instance.OnLogin -= OnLogin;
            NetworkCommandsProcessor.Instance.OnServerReady -= OnServerReady;
        }

        #endregion

        #region Notifications handlers

        private void OnLogin(CommandData data)
        {
            // Repeat login replies are ignored until logout resets the flag.
            if (_isLogin)
                return;

            // Любой результат выполнения команды, кроме ErrorCodes.None, считается ошибкой и аутентификация прерывается.
            if (NetworkCommandsProcessor.GetError(data) != AppGlobalConstants.ErrorCodes.None)
                return;

            _isLogin = true;
            checkOnLogin();
        }

        private void OnServerReady(CommandData data)
        {
            // Messages marked "quick" never count as server readiness.
            if (data.ContainsKey("quick"))
                return;

            if (_isServerReady)
                return;
            // Stored before the flag is set, so subscribers invoked by checkOnLogin can read it.
            LoginClient.ServerReadyData = data;
            _isServerReady = true;
            checkOnLogin();
        }

        #region Private methods

        private void checkOnLogin()
        {
            // Does nothing until both flags are set and at least one subscriber exists.
            if (!_isServerReady || !_isLogin || _OnLoginComplete == null ) return;

                _OnLoginComplete.Invoke();
        }
        #endregion
        #endregion
        #endregion
    }
}
