/*
 * Keeps one object alive across scene loads and drives shared subsystems from it: the single timer
 * in Update, the network client in FixedUpdate, and data binding in LateUpdate. Two static fields
 * split the work. _survivor picks which copy lives, and _instance records that notification and
 * premium-service setup has run, which the first LateUpdate does. DestroyServices clears _instance
 * so the next LateUpdate repeats that setup, and InitServices repeats it at once only when
 * _instance is already set. Start subscribes to network events and OnDestroy removes them.
 */
namespace Assets.Scripts.Clean
{
    using Assets.Scripts.AstroLords.Net;
    using Assets.Scripts.Client;
    using global::AstroLords.Services;
    using UnityEngine;

    public class GlobalClassesUpdater : MonoBehaviour
    {
        private void Awake()
        {
            // _survivor is set here in Awake, so only the first copy passes this check even before
            // its first LateUpdate or after DestroyServices.
            if (null != _survivor && _survivor != this)
            {
                Destroy(base.gameObject);
            }
            else
            {
                _survivor = this;
                Entity.InitEntities();
                BaseClient.DontDestroyOnLoad(base.gameObject, false);
            }
        }

        public static void DestroyServices()
        {
            BaseService<AuctionService>.instance.Destroy();
            // With _instance null, the next LateUpdate takes the setup branch again instead of
            // updating data binding.
            _instance = null;
        }

        public static void InitServices()
        {
            global::AstroLords.Notifications.NotificationManager.RegisterHandlers();
            // When _instance is null the setup is left to the next LateUpdate, which makes the
            // same two calls.
            if (null != _instance)
            {
                global::AstroLords.UI.UINotificationController.instance.init();
                BaseService<PremiumServiceOld>.instance.Init();
            }
        }

        private void LateUpdate()
        {
            if (null == _instance)
            {
                _instance = this;
                global::AstroLords.UI.UINotificationController.instance.init();
                BaseService<PremiumServiceOld>.instance.Init();
            }
            else
            {
                BaseSingletonController<DataBindingController>.instance.update();
            }
        }

        private void OnDestroy()
        {
            NetworkClient.OnLostConnection -= OnLostConnection;
            NetworkClient.Instance.OnRestoreConnection -= OnRestoreConnection;
            NetworkCommandsProcessor.Instance.OnReloadConfigurationEvent -= BaseClient.OnReloadConfigurationEvent;
            // A duplicate destroyed in Awake reaches here too, and this check keeps it from
            // clearing the survivor.
            if (_survivor == this)
            {
                _survivor = null;
            }
        }

        private void OnLostConnection()
        {
        }

        private void OnRestoreConnection()
        {
        }

        private void Start()
        {
            NetworkClient.OnLostConnection += OnLostConnection;
            NetworkClient.Instance.OnRestoreConnection += OnRestoreConnection;
            NetworkCommandsProcessor.Instance.OnReloadConfigurationEvent += BaseClient.OnReloadConfigurationEvent;
        }

        private void Update()
        {
            Assets.Scripts.Utilities.SingleTimer.Instance.DoUpdate();
        }

        private void FixedUpdate()
        {
            NetworkClient.Instance.DoFixedUpdate();
        }

        private static GlobalClassesUpdater _instance = null;

        private static GlobalClassesUpdater _survivor = null;
    }
}
