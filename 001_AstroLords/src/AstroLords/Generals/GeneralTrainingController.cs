/*
 * Drives training of the current player's lords. Start and cancel requests go straight through
 * NetworkCommandsProcessor, and on success the lord and the deuterium count are updated locally
 * and the caller's callback gets true. Each request stores its callback and lord id in fields that
 * the matching response handler reads back, so only the latest start and the latest cancel are
 * tracked at a time. Update completes every training reported as finished and shows the player an
 * alert for each.
 */
using System;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Domain;
using AstroLords.Player;
using Astrolords.Datatypes;

namespace AstroLords.Generals
{
    using global::Assets.Scripts.AstroLords.Net;

    /// <summary>
    /// Обработчик тренировки генералов
    /// </summary>
    public sealed class GeneralTrainingController
    {
        /// <summary>
        /// Created lazily by Instance on first access.
        /// </summary>
        private static GeneralTrainingController _instance;

        private Action<bool> _onTrainingStarted;

        /// <summary>
        /// Lord id from the latest start request, read back by the start response handler.
        /// </summary>
        private long _lordId;

        /// <summary>
        /// Interval count from the latest start request; passed to StartTraining on success.
        /// </summary>
        private int _intervalsCount;      

        private Action<bool> _onTrainingCanceled;

        /// <summary>
        /// Lord id from the latest cancel request, kept apart from the start fields so a cancel
        /// does not change a pending start.
        /// </summary>
        private long _cancelledLordId;

        public GeneralTrainingController()
        {
        }

        public static GeneralTrainingController Instance
        {
            get { return _instance ?? (_instance = new GeneralTrainingController()); }
        }

        /// <summary>
        /// Обновить состояние тренировки генерала
        /// </summary>
        public void Update()
        {
            // Lords with no training, or with training not yet finished, are skipped; one alert is
            // shown for each lord finished in this pass.
            foreach (var lord in PlayerModel.CurrPlayer.OwnLordsArray)
            {
                if (lord.Training == null) continue;
                if (!lord.Training.IsFinished) continue;

                lord.FinishTraining();
                PopUpController.Instance.showAlertWithMessageKey("HANGAR_TRAINING_FINISHED");
            }
        }

        /// <summary>
        ///Отправить запрос на запуск тренировки 
        /// </summary>
        /// <param name="lord">капитан</param>
        /// <param name="intervalsCount">кол-во интервалов</param>
        /// <param name="OnTrainingStarted">код выполняемый при старте тренировки</param>
        public void SendHangarTraining(LordInfo lord, int intervalsCount, Action<bool> OnTrainingStarted)
        {
            // The callback and the counts are stored before the hunger check, so a response still
            // pending from an earlier call would read these new values.
            _onTrainingStarted = OnTrainingStarted;
            _intervalsCount = intervalsCount;

            _lordId = lord.Id;
            // A hungry lord is rejected locally: no request is sent and the callback gets false.
            if (lord.IsHungry)
            {
                PopUpController.Instance.showAlertWithMessageKey("TRAINING_CANT_START_HUNGRY");
                if (_onTrainingStarted != null)
                    _onTrainingStarted(false);
                return;
            }

            var data = new CommandData(ServerCommand.HangarStartTraining);
            data.SetLong("lordId", _lordId);
            data.SetInt("quantity", intervalsCount);
            // The handler is called with both the reply and the request data that was sent.
            NetworkCommandsProcessor.SendToServer(data, OnSendHangarTrainingResponse);
        }

        /// <summary>
        /// Обработчик ответа сервера на запрос о начале тренировки
        /// </summary>
        private void OnSendHangarTrainingResponse(CommandData responseData, CommandData requestData)
        {
            // Any error code other than None shows an alert keyed by that code and reports false,
            // leaving the lord and the deuterium unchanged.
            var error = NetworkCommandsProcessor.GetError(responseData);
            if (error != AppGlobalConstants.ErrorCodes.None)
            {
                PopUpController.Instance.showAlertWithMessageKey(error);
                if (_onTrainingStarted != null)
                    _onTrainingStarted(false);
                return;
            }

            // The server time in servt becomes the training start time.
            var startedDate = responseData.GetLong("servt");
            LordInfo lord = PlayerModel.CurrPlayer.GetGeneralById(_lordId, false);
            lord.StartTraining(_intervalsCount, startedDate);
            // Deuterium is charged only after the server confirms, using the interval count now
            // stored on the lord's training. Example: with a price of 50 per interval and 4
            // intervals, 200 is subtracted.
            PlayerModel.CurrPlayer.SubtractFromEntitiesCount(EntityType.Deuterium, ConfigLordExperience.Training.PricePerInterval * lord.Training.IntervalsCount);
            if (_onTrainingStarted != null)
                _onTrainingStarted(true);
        }

        /// <summary>
        /// Отправить запрос на отмену тренировки
        /// </summary>
        /// <param name="lord">капитан</param>
        /// <param name="OnTrainingCanceled">код выполняемый при отмене тренировки</param>
        public void SendHangarCancelTraining(LordInfo lord, Action<bool> OnTrainingCanceled)
        {
            _onTrainingCanceled = OnTrainingCanceled;
            _cancelledLordId = lord.Id;
            var data = new CommandData(ServerCommand.HangarCancelTraining);
            data.SetLong("lordId", _cancelledLordId);
            NetworkCommandsProcessor.SendToServer(data, OnSendHangarCancelTrainingResponse);
        }

        /// <summary>
        ///  Обработчик ответа сервера на запрос о отмене тренировки
        /// </summary>
        private void OnSendHangarCancelTrainingResponse(CommandData responseData, CommandData requestData)
        {
            var error = NetworkCommandsProcessor.GetError(responseData);
            if (error != AppGlobalConstants.ErrorCodes.None)
            {
                PopUpController.Instance.showAlertWithMessageKey(error);
                if (_onTrainingCanceled != null)
                    _onTrainingCanceled(false);
                return;
            }

            // Looks the lord up again by the id stored when the cancel request was sent.
            LordInfo lord = PlayerModel.CurrPlayer.GetGeneralById(_cancelledLordId, false);
            // The payback is read and credited before CancelTraining runs, so it comes from the
            // training being cancelled.
            int halfDeuterium = lord.Training.CancelPayback;
            PlayerModel.CurrPlayer.AddToEntitiesCount(EntityType.Deuterium, halfDeuterium);
            lord.CancelTraining();
            if (_onTrainingCanceled != null)
                _onTrainingCanceled(true);
        }
    }
}
