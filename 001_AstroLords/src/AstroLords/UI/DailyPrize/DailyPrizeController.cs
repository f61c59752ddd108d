/*
 * Drives the daily prize flow on the client. It turns server daily-bonus data into the current
 * day, prize list and multiplier state, and shows the prize popup. It sends reroll, collect,
 * next-day and multiply requests and reports their results through static events. The lazily
 * created singleton exists only while logged in, and its constructor caches DailyRewardConfig and
 * subscribes to the network responses. DeserializeDailyBonus is the entry point for fresh data,
 * and collecting grants every prize with TotalMultiplier before clearing the day.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Player;

namespace AstroLords.UI.DailyPrize
{
    public class DailyPrizeController
    {
        private static DailyPrizeController _instance;

        public static event Action<List<DailyPrizeView.Prize>> OnRollPrizesReceived;
        public static event Action<List<DailyPrizeView.Prize>> OnRerollPrizesReceived;
        public static event Action OnNotEnoughResourcesForRoll;
        public static event Action OnBonusCollected;
        public static event Action<List<DailyPrizeView.Prize>> OnNextDayActivated;
        public static event Action OnNotEnoughResourcesForActivateNextDay;

        List<DailyPrizeView.Prize> _currentPrizes;
        /// <summary>
        /// -1 means no day is loaded; a successful collect resets it to this value.
        /// </summary>
        int _currentDay = -1;
        bool _dailyBonusDeserialized;
        public bool InitialRollPerformed;

        /// <summary>
        /// -1 together with a count of 0 means no multiplier is chosen.
        /// </summary>
        int _currMultiplierInd;
        /// <summary>
        /// TotalMultiplier raises the chosen multiplier to the power of this count.
        /// </summary>
        int _currAccessMultipliersCount;//if enabled multiplier and have got next access

        public static DailyPrizeController Instance
        {
            get
            {
                if (_instance == null)
                {
					// Returns null instead of creating an instance when not logged in, so callers
					// must handle a null Instance.
					if (!Assets.Scripts.Base.Logic.BaseModel.LoggedIn)
						return null;

                    _instance = new DailyPrizeController();
                }

                return _instance;
            }
        }

        DailyPrizeController()
        {
            // Must run before any multiplier lookup, because TotalMultiplier and the multiply
            // response read DailyRewardConfig.Instance.
            DailyRewardConfig.Init();

            SubscribeHandlers();
        }

        void ShowDailyPrizeWindow()
        {
            // The popup is opened only if it is not already open; the view is refreshed with the
            // current prizes and day either way.
            if (!DailyPrizeView.Opened)
            {
                PopUpController.Instance.showPopUp("DailyPrize/DailyPrizePopup");
            }

            DailyPrizeView.Instance.Show(_currentPrizes, _currentDay);
        }

        public static void OnLogout()
        {
            // Only drops the cached instance. The network subscriptions made in the constructor
            // are removed by UnsubscribeHandlers, not here.
            _instance = null;
        }

        public void SendDailyBonusRerollRequest()
        {
            Assets.Scripts.AstroLords.Net.NetworkCommandsProcessor.Instance.SendDailyBonusRerollRequest();
        }

        public void SendDailyBonusCollectRequest(NetworkCommands.SendToServerResponseDelegate onResponse)
        {
            Assets.Scripts.AstroLords.Net.NetworkCommandsProcessor.Instance.SendDailyBonusCollectRequest(onResponse);
        }

        public void SendDailyBonusActivateNextDayRequest()
        {
            Assets.Scripts.AstroLords.Net.NetworkCommandsProcessor.Instance.SendDailyBonusActivateNextDayRequest();
        }

        void SubscribeHandlers()
        {
            Assets.Scripts.AstroLords.Net.NetworkCommandsProcessor.Instance.OnGetDailyBonusRerollResponse += OnGetDailyBonusRerollResponse;
            Assets.Scripts.AstroLords.Net.NetworkCommandsProcessor.Instance.OnGetDailyBonusCollectResponse += OnGetDailyBonusCollectResponse;
            Assets.Scripts.AstroLords.Net.NetworkCommandsProcessor.Instance.OnGetDailyBonusActivateNextDayResponse += OnGetDailyBonusActivateNextDayResponse;
            Assets.Scripts.AstroLords.Net.NetworkCommandsProcessor.Instance.OnGetDailyBonusAddDaysDebugResponse += OnGetDailyBonusAddDaysDebugResponse;
        }

        public void UnsubscribeHandlers()
        {
            Assets.Scripts.AstroLords.Net.NetworkCommandsProcessor.Instance.OnGetDailyBonusRerollResponse -= OnGetDailyBonusRerollResponse;
            Assets.Scripts.AstroLords.Net.NetworkCommandsProcessor.Instance.OnGetDailyBonusCollectResponse -= OnGetDailyBonusCollectResponse;
            Assets.Scripts.AstroLords.Net.NetworkCommandsProcessor.Instance.OnGetDailyBonusActivateNextDayResponse -= OnGetDailyBonusActivateNextDayResponse;
            Assets.Scripts.AstroLords.Net.NetworkCommandsProcessor.Instance.OnGetDailyBonusAddDaysDebugResponse -= OnGetDailyBonusAddDaysDebugResponse;
        }

        public void DeserializeDailyBonus(Astrolords.Datatypes.CommandData data)
        {
            // Data with no keys leaves all state as it was and shows nothing.
            if (data.GetKeys().Length == 0)
                return;

            _currentDay = data.GetInt("day");
            _currentPrizes = ParsePrizes(data);
            ParseMultipliers(data);

            // The deserialized flag is set only for a real day, but the window is still scheduled
            // when the day is -1.
            if (_currentDay != -1)
            {
                _dailyBonusDeserialized = true;
            }

            DelayAndShowDailyPrizeWindow();
        }

        void DelayAndShowDailyPrizeWindow()
        {
            // The window is shown from a callback that GameController runs once popups are
            // initialized, not immediately.
            GameController.Instance.WaitForPopupsInitedAndCall(() =>
            {
                ShowDailyPrizeWindow();
            });
        }

        void OnGetDailyBonusRerollResponse(CommandData data)
        {
            bool success = data.GetBool("success");

            if (!success)
            {
                // On failure, an error string present in the response is shown as an alert by its
                // message key. The not-enough-resources event fires for every failure, with or
                // without an error.
                if (data.ContainsKey("error"))
                {
                    string error = data.GetString("error");
                    PopUpController.Instance.showAlertWithMessageKey(error);
                    Debug.Log("GetDailyBonusRerollResponse returned error = " + error);
                }

                if (OnNotEnoughResourcesForRoll != null)
                {
                    OnNotEnoughResourcesForRoll();
                }
            }
            else
            {
                _currentPrizes = ParsePrizes(data);

                if (OnRerollPrizesReceived != null)
                {
                    OnRerollPrizesReceived(_currentPrizes);
                }
            }
        }

        void OnGetDailyBonusCollectResponse(CommandData data)
        {
            bool success = data.GetBool("success");

            // The error is only logged; the success flag alone decides whether prizes are granted.
            if (data.ContainsKey("error"))
            {
                string error = data.GetString("error");
                Debug.Log("GetDailyBonusCollectResponse returned error = " + error);
            }

            if (success)
            {
                if (_currentPrizes != null)
                {
                    foreach (var prize in _currentPrizes)
                    {
                        // Every prize is granted with the same TotalMultiplier. The multiplier
                        // count itself is not reset by collecting.
                        prize.GiveToPlayer(TotalMultiplier);
                    }
                }

                if (OnBonusCollected != null)
                {
                    OnBonusCollected();
                }
                // After collection no prizes or day remain until new data arrives.
                _currentPrizes = null;
                _currentDay = -1;
            }
        }

        void OnGetDailyBonusActivateNextDayResponse(CommandData data)
        {
            bool success = data.GetBool("success");

            if (!success)
            {
                if (data.ContainsKey("error"))
                {
                    string error = data.GetString("error");
                    PopUpController.Instance.showAlertWithMessageKey(error);
                    Debug.Log("GetDailyBonusActivateNextDayResponse returned error = " + error);
                }

                if (OnNotEnoughResourcesForActivateNextDay != null)
                {
                    OnNotEnoughResourcesForActivateNextDay();
                }
            }
            else
            {
                // Reuses the full deserialization, which also schedules the deferred window. The
                // window is then shown directly here as well.
                DeserializeDailyBonus(data);

                if (OnNextDayActivated != null)
                {
                    OnNextDayActivated(_currentPrizes);
                }

                ShowDailyPrizeWindow();
            }

            Debug.Log("GetDailyBonusActivateNextDayResponse");
        }

        void OnGetDailyBonusAddDaysDebugResponse(CommandData data)
        {
            bool success = data.GetBool("success");
            Debug.Log("daily bonus prizes = \n" + data.ToJson());

            if (data.ContainsKey("error"))
            {
                string error = data.GetString("error");
                Debug.Log("GetDailyBonusAddDaysDebugResponse returned error = " + error);
            }
            else
            {
                Debug.Log("debug open next day success = " + success);
            }
        }

        List<DailyPrizeView.Prize> ParsePrizes(CommandData data)
        {
            // Each slot is expected to hold exactly one prize: either a counted entity quantity or
            // an identifiable item.
            ArrayList slots = data.GetArray("dailyGiftSlots");
            List<DailyPrizeView.Prize> result = new List<DailyPrizeView.Prize>();

            int i = 0;
            foreach (CommandData slot in slots)
            {
                CommandData resourcedata = slot.GetCommandData("resources");

                EntityContainer resource = new EntityContainer(resourcedata, true);

                DailyPrizeView.Prize parsedPrize = null;

                // When a slot holds more than one entry, the error is logged and the last one
                // parsed wins. Identifiables are parsed after counted quantities, so an
                // identifiable would win.
                foreach (var type in resource.Quantities.Keys)
                {
                    if (parsedPrize != null)
                    {
                        Debug.LogError("Received multiple daily prizes per slot from server, this is not allowed");
                    }

                    parsedPrize = new DailyPrizeView.EnumeratedPrize(type, resource.GetQuantityInEntityType(type));
                }

                foreach (var nonEnumerated in resource.Identifiables)
                {
                    if (parsedPrize != null)
                    {
                        Debug.LogError("Received multiple daily prizes per slot from server, this is not allowed");
                    }

                    parsedPrize = new DailyPrizeView.IdentifiablePrize(nonEnumerated);
                }

                // A slot with nothing in it still adds null, so the list keeps one entry per slot.
                if (parsedPrize == null)
                {
                    Debug.LogError("Daily prize not found");
                }

                result.Add(parsedPrize);
                i++;
            }

            return result;
        }

        public int TotalMultiplier
        {
            get
            {
                // A count of zero or less gives 1 without touching the config, so index -1 is
                // never looked up. Otherwise the multiplier is raised to the count and rounded;
                // for example, multiplier 2 with count 3 gives 8.
                if (_currAccessMultipliersCount <= 0)
                    return 1;
                return Mathf.RoundToInt(Mathf.Pow(DailyRewardConfig.Instance.GetMultiplier(_currMultiplierInd), _currAccessMultipliersCount));
            }
        }

        public int CurrMultiplierInd { get { return _currMultiplierInd; } }
        public int MultiplierCount { get { return _currAccessMultipliersCount; } }

        void ParseMultipliers(CommandData data)
        {
            // index and count arrive together, and count is read whenever index exists. Without
            // index the state resets to no multiplier.
            if (data.ContainsKey("index"))
            {
                _currMultiplierInd = data.GetInt("index");
                _currAccessMultipliersCount = data.GetInt("count");
            }
            else
            {
                _currMultiplierInd = -1;
                _currAccessMultipliersCount = 0;
            }
        }

        public void MultiplyPrize(int ind, Action<bool, bool> onMultiplyResponse)
        {
            // Once a multiplier has been applied at least once, only the same index may be
            // multiplied again. Asking to switch reports (false, false) without sending anything.
            if (_currAccessMultipliersCount > 0 && ind != _currMultiplierInd)
            {
                Debug.LogError("Cant switch multipliers when one is activated");
                onMultiplyResponse(false, false);
                return;
            }

            // Set before sending because OnMultiplyResponse prices the step by this index. It is
            // not restored if the server answers with an error.
            _currMultiplierInd = ind;

            var sendData = new CommandData(ServerCommand.DailyGiftMultiply);
            sendData.SetInt("index", ind);
            // Requests the next step count; for example, a current count of 1 sends 2.
            sendData.SetInt("count", _currAccessMultipliersCount + 1);

            Assets.Scripts.AstroLords.Net.NetworkCommandsProcessor.SendToServer(sendData, (responseData, requestData) => OnMultiplyResponse(responseData, requestData, onMultiplyResponse));
        }

        void OnMultiplyResponse(CommandData responseData, CommandData requestData, Action<bool, bool> onMultiplyResponse)
        {
            // When ShowErrorIfExists returns true, the callback gets (false, false) and no price
            // is deducted.
            if (Assets.Scripts.AstroLords.Net.NetworkCommandsProcessor.ShowErrorIfExists(responseData))
            {
                if (onMultiplyResponse != null)
                    onMultiplyResponse(false, false);

                return;
            }

            // The chosen multiplier's deuterium price is deducted locally whether or not the
            // multiply succeeded.
            int price = DailyRewardConfig.Instance.GetMultiplierPrice(_currMultiplierInd).Deuterium;
            PlayerModel.CurrPlayer.SubtractFromEntitiesCount(EntityType.Deuterium, price);

            bool multiplied = responseData.GetBool("multiplied");

            // A successful step raises the count by one, and a failed one drops it to 0 so
            // TotalMultiplier falls back to 1. For example, multiplier 2 at count 1 gives 4 after
            // success and 1 after failure.
            if (multiplied)
            {
                _currAccessMultipliersCount++;
            }
            else
            {
                _currAccessMultipliersCount = 0;
            }

            // The second argument is true whenever the server answered without an error.
            if (onMultiplyResponse != null)
            {
                onMultiplyResponse(multiplied, true);
            }
        }
    }
}
