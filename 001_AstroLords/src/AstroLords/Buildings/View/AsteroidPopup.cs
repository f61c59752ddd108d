/*
 * A popup for the base currently shown in BaseView2. It lists the asteroid's type, name, type
 * buffs, remaining lifetime and storage and production figures, and offers actions that appear
 * only on the player's own base. A base with Index above zero is treated as a temporary asteroid:
 * it gets a countdown and the extend and destroy actions. The static prompt helpers can be called
 * from elsewhere. Each asks the player to confirm a cost, then calls the matching controller. When
 * the player declines, they pass false to the callback if one was given. The stat buttons open a
 * buff breakdown for one figure.
 */
namespace AstroLords.Buildings.View
{
    using AstroLords.Base;
    using AstroLords.Buffs;
    using AstroLords.Domain;
    using AstroLords.Observers;
    using AstroLords.Player;
    using AstroLords.Services;
    using Assets.Scripts.AstroLords.Alliance;
    using Assets.Scripts.AstroLords.Clean.Model;
    using Assets.Scripts.Clean.Configuration;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class AsteroidPopup : MonoBehaviour, IObserver
    {
        [SerializeField]
        private UILabel _typeName;
        [SerializeField]
        private UIInput _name;
        [SerializeField]
        private UISprite _ico;
        [SerializeField]
        private UILabel _buffs;
        [SerializeField]
        private GameObject _remainingDurationParent;
        [SerializeField]
        private UILabel _remainingDuration;
        [SerializeField]
        private GameObject _changeModelParent;
        [SerializeField]
        private GameObject _extendLifeTimeParent;
        [SerializeField]
        private GameObject _counterEspionageParent;
        [SerializeField]
        private GameObject _destroyAsteroidParent;
        [SerializeField]
        private UILabel _peopleStorage;
        [SerializeField]
        private UILabel _minibotStorage;
        [SerializeField]
        private UILabel _shellStorage;
        [SerializeField]
        private UILabel _mineralStorage;
        [SerializeField]
        private UILabel _mineralMining;
        [SerializeField]
        private UILabel _microchipStorage;
        [SerializeField]
        private UILabel _energy;
        [SerializeField]
        private UILabel _science;
        [SerializeField]
        private UILabel _missionSpeed;
        [SerializeField]
        private UILabel _constructionSpeed;
        [SerializeField]
        private UILabel _peopleStorageTitle;
        [SerializeField]
        private UILabel _minibotStorageTitle;
        [SerializeField]
        private UILabel _shellStorageTitle;
        [SerializeField]
        private UILabel _mineralStorageTitle;
        [SerializeField]
        private UILabel _mineralMiningTitle;
        [SerializeField]
        private UILabel _microchipStorageTitle;
        [SerializeField]
        private UILabel _energyTitle;
        [SerializeField]
        private UILabel _scienceTitle;

        /// <summary>
        /// Loads the popup prefab from this resource path through PopUpController and draws it at
        /// once, so it never shows empty fields.
        /// </summary>
        public static void Show()
        {
            AsteroidPopup popup = PopUpController.Instance.showPopUp("Base/Buildings/AsteroidPopup").GetComponent<AsteroidPopup>();
            popup.UpdateView();
        }

        /// <summary>
        /// Redraws everything when an observable this popup is registered with notifies it.
        /// </summary>
        public void UpdateData(IObservable data)
        {
            this.UpdateView();
        }

        public void OnClosePressed()
        {
            this.Close();
        }

        private void Close()
        {
            PopUpController.Instance.closePopup();
        }

        /// <summary>
        /// All values come from the static BaseView2 state, not from fields of this popup. This
        /// works only while a base is being shown.
        /// </summary>
        private void UpdateView()
        {
            this._typeName.text = GetAsteroidTypeName(BaseView2.ShownBase.Type);
            this._name.text = BaseView2.ShownBase.Name;
            this._ico.spriteName = AtlasManager.GetBaseIconPicName(BaseView2.ShownBase.Type);
            this._buffs.text = GetAsteroidTypeInfo(BaseView2.ShownBase.Type);
            this._remainingDurationParent.SetActive(BaseView2.ShownBase.Index > 0);
            this.UpdateRemainingDuration();
            // The change-model button appears only if premium variants exist for this asteroid
            // type.
            this._changeModelParent.SetActive(BaseView2.IsPlayersBase && (BuyPremiumAsteroidView.GetPremiumAsteroidVariantsCount(BaseView2.ShownBase.Type) > 0));
            this._extendLifeTimeParent.SetActive(BaseView2.IsPlayersBase && (BaseView2.ShownBase.Index > 0));
            // Counter-espionage depends on the spy flag of the current base in BasesService, not
            // on a property of ShownBase.
            this._counterEspionageParent.SetActive(BaseView2.IsPlayersBase && BaseService<BasesService>.instance.isCurrentBaseContainsSpies);
            this._destroyAsteroidParent.SetActive(BaseView2.IsPlayersBase && (BaseView2.ShownBase.Index > 0));
            this.UpdateBuffables();
        }

        /// <summary>
        /// Redraws the countdown every frame while the popup is active.
        /// </summary>
        private void Update()
        {
            this.UpdateRemainingDuration();
        }

        private void UpdateRemainingDuration()
        {
            if (BaseView2.ShownBase.Index > 0)
            {
                this._remainingDuration.text = GetLocalizedRemainingTime(BaseView2.ShownBase.ExpirationTime);
            }
        }

        /// <summary>
        /// The enum member name fills {0} in the localization key.
        /// </summary>
        public static string GetAsteroidTypeName(BasesConfig.BaseType baseType) => 
            AstroLordsLocalization.getFormat("Asteroids_{0}_title", new object[] { baseType.ToString() });

        /// <summary>
        /// Builds NGUI coloured markup. First comes each buff container's localized text, then two
        /// lines: the count of resource hexes and the total hex count. The total is derived from
        /// the map radius mapMaxLines. "[-]" ends the preceding colour.
        /// </summary>
        public static string GetAsteroidTypeInfo(BasesConfig.BaseType baseType)
        {
            string info = string.Empty;
            List<BuffsContainer> buffs = BasesConfig.Instance.GetBaseConfig(baseType).Buffs;
            if (buffs != null)
            {
                foreach (BuffsContainer container in buffs)
                {
                    info = info + container.GetLocalizedBuffView();
                }
            }
            info = string.Concat(new object[] { info, "[FFFFFF]", AstroLordsLocalization.getValue("RESOURCE_HEXES_COUNT_TITLE"), "[-] [00B4FF]", BasesConfig.Instance.GetBaseConfig(baseType).GetResourcePositions().Count, "\n" });
            info = string.Concat(new object[] { info, "[FFFFFF]", AstroLordsLocalization.getValue("HEXES_COUNT_TITLE"), "[-] [00B4FF]", HexBuilder.GetHexesCountByRadius(BasesConfig.Instance.GetBaseConfig(baseType).mapMaxLines), "\n" });
            return info;
        }

        /// <summary>
        /// No clamping is done, so an expired asteroid yields a negative span for the formatter.
        /// </summary>
        public static string GetLocalizedRemainingTime(long expirationTime)
        {
            long ticks = expirationTime - AppUtils.serverTick;
            return ticks.ToDayHourMinutesSecondsString(3);
        }

        public void OnChangeAsteroidPressed()
        {
            BuyPremiumAsteroidView.Show();
        }

        public void OnExtendLifeTimePressed()
        {
            // The callback ignores the answer and always redraws, so a declined or failed request
            // also refreshes the view.
            ShowExtendLifeTimePrompt(delegate (bool confirmed) {
                this.UpdateView();
            });
        }

        public void OnCounterEspionagePressed()
        {
            SendMissionWithCyborgsPopup.ShowCounterEspionage(BaseView2.ShownBaseId, null);
        }

        public void OnRejectAsteroidPressed()
        {
            ShowRejectAsteroidPrompt(null);
        }

        public void OnAsteroidNameChanged()
        {
            ShowChangeAsteroidNamePrompt(this._name.text, delegate (bool changed) {
                this.UpdateView();
            });
        }

        /// <summary>
        /// The extension duration is put into the question only when the localized text has a {0}
        /// slot. The price is the configured deuterium amount.
        /// </summary>
        public static void ShowExtendLifeTimePrompt(Action<bool> onResponse)
        {
            string question = AstroLordsLocalization.getValue("EXPIRE_SECONDARY_ASTEROID_QUESTION");
            if (question.Contains("{0}"))
            {
                question = string.Format(question, BasesConfig.Instance.ExtendedLifeTime.ToDayHourMinutesSecondsString(3));
            }
            // When confirmed, onResponse goes to BaseController2 to report the server result; a
            // declined prompt reports false directly.
            SpendingConfirmationPopup.Show(delegate (bool confirmed) {
                if (confirmed)
                {
                    BaseController2.ExtendLifeTime(BaseView2.ShownBaseId, onResponse);
                }
                else if (onResponse != null)
                {
                    onResponse(false);
                }
            }, question, BasesConfig.Instance.ExtendedLifeTimePrice.Deuterium, CurrencyType.DEUTERIUM);
        }

        /// <summary>
        /// Works the same way as the extend prompt, but uses the rejected-asteroid lifetime and
        /// passes the configured reject price object as the cost.
        /// </summary>
        public static void ShowRejectAsteroidPrompt(Action<bool> onResponse)
        {
            string question = AstroLordsLocalization.getValue("MAIN_DESTROY_ASTER_CONFIRMATION");
            if (question.Contains("{0}"))
            {
                question = string.Format(question, BasesConfig.Instance.RejectedAsteroidLifeTime.ToDayHourMinutesSecondsString(3));
            }
            SpendingConfirmationPopup.Show(delegate (bool confirmed) {
                if (confirmed)
                {
                    BaseController2.SendDestroyAsteroid(BaseView2.ShownBaseId, onResponse);
                }
                else if (onResponse != null)
                {
                    onResponse(false);
                }
            }, question, BasesConfig.Instance.RejectAsteroidPrice);
        }

        /// <summary>
        /// If the rename price has no quantities, the confirmation popup is skipped and the rename
        /// goes ahead as if confirmed.
        /// </summary>
        public static void ShowChangeAsteroidNamePrompt(string name, Action<bool> onResponse)
        {
            EntityContainer container = BaseClient.GetChangeAsteroidNamePrice();
            if (container.Quantities.Count == 0)
            {
                OnChangeAsteroidNameConfirmed(true, name, onResponse);
            }
            else
            {
                SpendingConfirmationPopup.Show(delegate (bool confirmed) {
                    OnChangeAsteroidNameConfirmed(confirmed, name, onResponse);
                }, AstroLordsLocalization.getValue("GAME_CHANGE_ASTEROID_NAME_CONFIRMATION_QUESTION"), container);
            }
        }

        /// <summary>
        /// Affordability is checked again after confirmation. If the player cannot pay, the
        /// shortage popup opens and false is reported instead of sending the request.
        /// </summary>
        private static void OnChangeAsteroidNameConfirmed(bool confirmed, string name, Action<bool> onResponse)
        {
            if (!confirmed)
            {
                if (onResponse != null)
                {
                    onResponse(false);
                }
            }
            else
            {
                if (!BaseClient.GetChangeAsteroidNamePrice().PlayerHasEnough())
                {
                    Assets.Scripts.GUI.Popups.DeuteriumExchangeGUIScripts.NotEnoughDauterium.ShowPopup();
                    if (onResponse != null)
                    {
                        onResponse(false);
                    }
                }
                else
                {
                    MonoSingleton<BaseClient>.Instance.SendChangeAsteroidName(name, BaseView2.ShownBaseId, onResponse);
                }
            }
        }

        /// <summary>
        /// Fills each figure and its localized title. Mission speed is a multiplier shown as a
        /// rounded percentage, so 1.25 becomes "125%".
        /// </summary>
        private void UpdateBuffables()
        {
            this._peopleStorage.text = BaseView2.ShownBase.GetStorageCapacity(EntityCategory.People).ToString();
            this._minibotStorage.text = BaseView2.ShownBase.GetStorageCapacity(EntityCategory.Minibot).ToString();
            this._shellStorage.text = BaseView2.ShownBase.GetStorageCapacity(EntityCategory.Shell).ToString();
            this._mineralStorage.text = BaseView2.ShownBase.GetStorageCapacity(EntityCategory.Resource).ToString();
            this._mineralMining.text = BaseView2.ShownBase.MineralsIncomePerHour.ToString();
            this._microchipStorage.text = BaseView2.ShownBase.GetStorageCapacity(EntityCategory.Microchip).ToString();
            this._energy.text = BaseView2.ShownBase.EnergyGeneration.ToString();
            this._science.text = BaseView2.ShownBase.ScienceGeneration.ToString();
            this._missionSpeed.text = Mathf.RoundToInt(BaseView2.ShownBase.MissionSpeed * 100f).ToString() + "%";
            // Built fresh on each redraw with the same arguments that OnConstructionPressed uses,
            // so the label and the breakdown popup show the same buffable.
            BuffableLong constractionPerformanceBuffable = ConveyorModel.GetConstractionPerformanceBuffable(BaseView2.ShownPlayer.Id, BaseView2.ShownBase.Id, -1L, EntityType.MainBuilding, BaseView2.ShownBase.MainBuilding.Level, EntityType.PowerPlant);
            this._constructionSpeed.text = constractionPerformanceBuffable.Value.ToString() + "%";
            this._peopleStorageTitle.text = AstroLordsLocalization.getValue("BUFFABLE_PEOPLE_STORAGE_CAPACITY");
            this._minibotStorageTitle.text = AstroLordsLocalization.getValue("BUFFABLE_MINIBOTS_STORAGE_CAPACITY");
            this._shellStorageTitle.text = AstroLordsLocalization.getValue("BUFFABLE_SHELLS_STORAGE_CAPACITY");
            this._mineralStorageTitle.text = AstroLordsLocalization.getValue("BUFFABLE_CRYSTALS_STORAGE_CAPACITY");
            this._mineralMiningTitle.text = AstroLordsLocalization.getValue("BUFFABLE_MINING_SPEED");
            this._microchipStorageTitle.text = AstroLordsLocalization.getValue("BUFFABLE_MICROCHIP_STORAGE_CAPACITY");
            this._energyTitle.text = AstroLordsLocalization.getValue("BUFFABLE_ENERGY_GENERATION");
            this._scienceTitle.text = AstroLordsLocalization.getValue("BUFFABLE_SCIENCE_GENERATION");
        }

        /// <summary>
        /// Opens the breakdown popup for a single buffable. Its entry title is the localized stat
        /// name, the localized "ON" word and the base name joined by spaces, for example "Energy on
        /// Alpha".
        /// </summary>
        private void OnShowBuffablePressed(BuffableNumber buffable, string titleKey)
        {
            string localizedKey = AstroLordsLocalization.getValue(titleKey);
            string buffableTitle = localizedKey + " " + AstroLordsLocalization.getValue("ON") + " " + BaseView2.ShownBase.Name;
            Dictionary<BuffableNumber, string> buffables = new Dictionary<BuffableNumber, string> {
                { 
                    buffable,
                    buffableTitle
                }
            };
            BuffablePopup.Show(localizedKey, string.Empty, buffables, true);
        }

        /// <summary>
        /// The storage buttons pass the base's buff clone for one entity category together with the
        /// title key used on the matching label.
        /// </summary>
        public void OnPeoplePressed()
        {
            this.OnShowBuffablePressed(BaseView2.ShownBase.GetStorageCapacityBuffClone(EntityCategory.People), "BUFFABLE_PEOPLE_STORAGE_CAPACITY");
        }

        public void OnMinibotsPressed()
        {
            this.OnShowBuffablePressed(BaseView2.ShownBase.GetStorageCapacityBuffClone(EntityCategory.Minibot), "BUFFABLE_MINIBOTS_STORAGE_CAPACITY");
        }

        public void OnShellsPressed()
        {
            this.OnShowBuffablePressed(BaseView2.ShownBase.GetStorageCapacityBuffClone(EntityCategory.Shell), "BUFFABLE_SHELLS_STORAGE_CAPACITY");
        }

        public void OnCrystalsPressed()
        {
            this.OnShowBuffablePressed(BaseView2.ShownBase.GetStorageCapacityBuffClone(EntityCategory.Resource), "BUFFABLE_CRYSTALS_STORAGE_CAPACITY");
        }

        public void OnMiningSpeedPressed()
        {
            this.OnShowBuffablePressed(BaseView2.ShownBase.MineralsIncomePerHourBuffClone, "BUFFABLE_MINING_SPEED");
        }

        public void OnMicrochipPressed()
        {
            this.OnShowBuffablePressed(BaseView2.ShownBase.GetStorageCapacityBuffClone(EntityCategory.Microchip), "BUFFABLE_MICROCHIP_STORAGE_CAPACITY");
        }

        public void OnEnergyPressed()
        {
            this.OnShowBuffablePressed(BaseView2.ShownBase.EnergyGenerationBuffClone, "BUFFABLE_ENERGY_GENERATION");
        }

        public void OnSciencePressed()
        {
            this.OnShowBuffablePressed(BaseView2.ShownBase.ScienceGenerationBuffClone, "BUFFABLE_SCIENCE_GENERATION");
        }

        /// <summary>
        /// Uses BUFFABLE_MISSIONS_SPEED, a key that is not used for any label title in
        /// UpdateBuffables.
        /// </summary>
        public void OnMissionsPressed()
        {
            this.OnShowBuffablePressed(BaseView2.ShownBase.MissionSpeedBuffClone, "BUFFABLE_MISSIONS_SPEED");
        }

        public void OnConstructionPressed()
        {
            BuffableLong constractionPerformanceBuffable = ConveyorModel.GetConstractionPerformanceBuffable(BaseView2.ShownPlayer.Id, BaseView2.ShownBase.Id, -1L, EntityType.MainBuilding, BaseView2.ShownBase.MainBuilding.Level, EntityType.PowerPlant);
            this.OnShowBuffablePressed(constractionPerformanceBuffable, "BUFFABLE_CONSTRUCTIONS_SPEED");
        }
    }
}
