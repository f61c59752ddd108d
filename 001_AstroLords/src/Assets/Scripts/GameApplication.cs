using System;
using Assets.Scripts.Accounts;
using Assets.Scripts.Authentication;
using Assets.Scripts.Logging;
using Aratog.GameServices.Applications;
using Aratog.GameServices.Common;
using Aratog.GameServices.Contextual;
using UnityEngine;
using Array = System.Array;

namespace Assets.Scripts
{
    /// <summary>
    /// Главный класс игрового приложения
    /// </summary>
    public sealed class GameApplication : MonoBehaviour
    {
        /// <summary>
        /// Глобальный объект приложения
        /// </summary>
        private readonly GameApplicationInternal _gameApplication = new GameApplicationInternal();
        
        /// <summary>
        /// Устанавливает менеджер для логгирования ошибок
        /// </summary>
        static GameApplication()
        {
            // The static constructor runs before any instance exists, so the log manager is in
            // place before the application starts.
            GlobalContextManager.SetLogManager(new UnityLogManager());
        }

        /// <summary>
        /// Первый метод, вызываемый в классе
        /// </summary>
        public void Awake()
        {
            // Starts with an empty argument array; the start-up logic lives in the ApplicationBase
            // base class.
            _gameApplication.Start(new object[0]);
        }

        /// <summary>
        /// Метод, вызываемый перед завершением игры
        /// </summary>
        public void OnApplicationQuit()
        {
            // Stop is called only on application quit, not when this object is destroyed.
            _gameApplication.Stop();
        }

        #region Вложенные классы

        /// <summary>
        /// The context created here is returned from CreateContext, so its services are registered
        /// through the base class start-up.
        /// </summary>
        private sealed class GameApplicationInternal : ApplicationBase
        {
            protected override IGlobalContext CreateContext()
            {
                return new GameGlobalContext();
            }

            protected override void InternalStart(object[] args)
            {
            }

            protected override void InternalStop()
            {
            }
        }

        #endregion
    }
}
