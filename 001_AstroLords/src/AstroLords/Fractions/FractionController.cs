/*
 * Handles the player's faction: requests to change faction, a debug immediate change, applying
 * faction data from the server, and periodic checks. A successful change request starts a timed
 * switch on the local model and deducts its price. Update then completes the switch once server
 * time reaches the end time, and removes expired bonuses and penalties. UpdateFraction rebuilds a
 * player's FractionModel from server data.
 */
using System;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Commands;
using AstroLords.Domain;
using AstroLords.Player;
using AstroLords.Buffs;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;


namespace AstroLords.Fractions
{
    public class FractionController
    {
        public static void SendChangeFraction(string targetFractionName, Action<bool> onResponse = null)
        {
            // Maturity is checked when sending; the same flag picks both the duration and the
            // price in the reply handler.
            bool fractionsMature = ScienceRequirements.Satisfied(FractionsConfig.Instance.FractionMaturityReguirements);

            var requestData = new CommandData(ServerCommand.ChageFraction);
            requestData.SetString("fraction", targetFractionName);
            NetworkCommandsProcessor.SendToServer(requestData,
                (responseData, passedRequestData) =>
                {
                    bool isSuccess = NetworkCommandsProcessor.GetSuccess(responseData);
                    if (!NetworkCommandsProcessor.ShowErrorIfExists(responseData))
                    {
                        // The end time counts from the server time in the reply, not from local
                        // time.
                        long endTime = responseData.GetLong("servt") + FractionsConfig.Instance.GetChangingSettings(fractionsMature).Duration;
                        PlayerModel.CurrPlayer.Fraction.StartChangeFraction(targetFractionName, endTime);

                        EntityContainer cost = FractionsConfig.Instance.GetChangingSettings(fractionsMature).Price;
                        // The change price is taken from the player's first base.
                        cost.SubtractFromPlayer(PlayerModel.CurrPlayer.GetBaseIdByIndex(0), PlayerModel.CurrPlayer.Id, false);
                    }

                    // The callback runs with the success flag whether or not an error was shown.
                    if (onResponse != null)
                    {
                        onResponse(isSuccess);
                    }
                });
        }

        public static void DebugSendChangeFractionImmediately(string targetFractionName, Action<bool> onResponse = null)
        {
            var requestData = new CommandData(ServerCommand.ChageFractionDebug);
            requestData.SetString("fraction", targetFractionName);
            requestData.SetString("username", PlayerModel.CurrPlayerName);
            NetworkCommandsProcessor.SendToServer(requestData,
                (responseData, passedRequestData) =>
                {
                    bool isSuccess = NetworkCommandsProcessor.GetSuccess(responseData);
                    if (!NetworkCommandsProcessor.ShowErrorIfExists(responseData))
                    {
                        // After a successful debug change, the callback waits until the fraction
                        // has been re-synced from the server; on error it is called at once.
                        SyncCommand.SendUpdateFraction((responseData2, passedRequestData2) =>
                            {
                                if (onResponse != null)
                                {
                                    onResponse(isSuccess);
                                }
                            });
                    }
                    else if (onResponse != null)
                    {
                        onResponse(isSuccess);
                    }
                });
        }

        /// <summary>
        /// Runs both time checks; each reads the current player and ServerTick.
        /// </summary>
        public static void Update()
        {
            UpdateChangeFraction();
            UpdateAftereffectsExpiring();
        }

        private static void UpdateChangeFraction()
        {
            if (!PlayerModel.CurrPlayer.Fraction.IsChanging)
            {
                return;
            }
            // Nothing happens until the change's end time is at or before server time.
            if (PlayerModel.CurrPlayer.Fraction.ChangeFractionEndTime > AppGlobalVariables.ServerTick)
            {
                return;
            }

            // Change fraction
            PlayerModel.CurrPlayer.Fraction.CompleteChangeFraction();
            PlayerShortInfoManager.UpdateOwnFraction(PlayerModel.CurrPlayer.Fraction.Name);
        }

        public static void UpdateFraction(CommandData data, long playerId)
        {
            CommandData fractionData = data.GetCommandData("fraction");
            string fractionName = fractionData.GetString("fraction");

            // Without a future faction, the name stays empty and the change time stays at
            // long.MaxValue, so no pending change can fall due.
            string futureFractionName = string.Empty;
            long futureFractionChangeAt = long.MaxValue;
            if (fractionData.ContainsKey("futureFraction"))
            {
                futureFractionName = fractionData.GetString("futureFraction");
                futureFractionChangeAt = fractionData.GetLong("futureFractionChangeAt");
            }

            var penaltiesFractions = new List<FractionModel.AttackAfterEffect>();
            if (fractionData.ContainsKey("fractionPenalty"))
            {
                var penaltiesData = fractionData.GetArray("fractionPenalty");
                foreach (CommandData penaltyData in penaltiesData)
                {
                    penaltiesFractions.Add(new FractionModel.AttackAfterEffect(penaltyData, FractionsConfig.BuffType.PENALTY));
                }
            }

            var bonusesFractions = new List<FractionModel.AttackAfterEffect>();
            if (fractionData.ContainsKey("fractionBonus"))
            {
                var bonusesData = fractionData.GetArray("fractionBonus");
                foreach (CommandData bonusData in bonusesData)
                {
                    bonusesFractions.Add(new FractionModel.AttackAfterEffect(bonusData, FractionsConfig.BuffType.BONUS));
                }
            }

            // 0 means no block time was sent.
            long fractionBlockedTill = 0;
            if (fractionData.ContainsKey("fractionBlockedTill"))
            {
                fractionBlockedTill = fractionData.GetLong("fractionBlockedTill");
            }

            var fractionModel = new FractionModel(fractionName, futureFractionName, futureFractionChangeAt, penaltiesFractions, bonusesFractions, fractionBlockedTill);
            // The model for the given player id is replaced, while the own faction shown in short
            // info is updated from the same name.
            PlayerModel.GetPlayer(playerId).UpdateFraction(fractionModel);

            PlayerShortInfoManager.UpdateOwnFraction(fractionName);
        }

        private static void UpdateAftereffectsExpiring()
        {
            FractionModel.AttackAfterEffect outdatedAftereffect = null;

            // Bonuses and penalties are checked when at least one of either exists. A penalty found
            // there replaces any expired bonus found first.
            if (PlayerModel.CurrPlayer.Fraction.BonusesFractions.Count > 0 || PlayerModel.CurrPlayer.Fraction.PenaltiesFractions.Count > 0)
            {
                foreach (var attackAfterEffect in PlayerModel.CurrPlayer.Fraction.BonusesFractions)
                {
                    if (attackAfterEffect.EndTime <= AppGlobalVariables.ServerTick)
                    {
                        outdatedAftereffect = attackAfterEffect;
                        break;
                    }
                }
                foreach (var attackAfterEffect in PlayerModel.CurrPlayer.Fraction.PenaltiesFractions)
                {
                    if (attackAfterEffect.EndTime <= AppGlobalVariables.ServerTick)
                    {
                        outdatedAftereffect = attackAfterEffect;
                        break;
                    }
                }
            }

            // At most one expired aftereffect is removed per call, so several expired ones take as
            // many calls; the fraction buffs are rebuilt after each removal.
            if (outdatedAftereffect != null)
            {
                PlayerModel.CurrPlayer.Fraction.RemoveAftereffect(outdatedAftereffect);
                BuffsController.UpdateFractionBuffs(PlayerModel.CurrPlayer.Id);
            }
        }
    }
}
