/*
 * Base class for app services, with virtual hooks for subclasses to override. By default it only
 * records whether configs have finished downloading and exposes server and local time from
 * AppGlobalVariables.
 */
using AstroLords.Commands;

namespace AstroLords.Services
{
    public class BaseAppService
    {
    	protected bool _isDownloadedConfig;

        public BaseAppService()
        {
        }
        public virtual void Dealloc()
        {
        }

        public virtual void login()
        {
        }

        public virtual void update()
        {
        }
        
        public virtual AsyncToken SetInteractiveFakeData(string name)
        {
            return Command.Execute(new SetInteractiveFakeDataCommand(name));
        }

        /// <summary>
        /// Pair each call with removeListeners, since both use the same ConfigController event.
        /// </summary>
        public virtual void addListeners()
        {
			AppFacade.ConfigController.OnDownloadConfigCompleteEvent += OnDownloadConfigs;
        }

        public virtual void removeListeners()
        {
			AppFacade.ConfigController.OnDownloadConfigCompleteEvent -= OnDownloadConfigs;
		}

		public virtual long serverTick
		{
			get { return Assets.Scripts.AstroLords.Config.AppGlobalVariables.ServerTick; }
		}

		public virtual System.DateTime serverTime
		{
            get { return Assets.Scripts.AstroLords.Config.AppGlobalVariables.ServerTime; }
        }
        
        /// <summary>
        /// Returns AppGlobalVariables.ShownTime rather than a system clock value.
        /// </summary>
        public virtual System.DateTime localTime
        {
            get { return Assets.Scripts.AstroLords.Config.AppGlobalVariables.ShownTime; }
        }

        public virtual AsyncToken clearAccountData()
        {
            return Command.Execute(new ClearAccountDataCommand());
        }

        public virtual void updateDomainRequest()
        {
        }

        /// <summary>
        /// The exception's string form is used as the localization key for the alert.
        /// </summary>
        protected virtual void OnFail(ServiceException e)
        {
            AppFacade.PopUpController.showAlertWithMessageKey(e.ToString());
        }

        protected virtual void OnDownloadConfigs()
        {
            // Set when the config download event arrives; nothing in this class clears it.
            _isDownloadedConfig = true;
        }
    }
}
