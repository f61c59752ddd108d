/*
 * Static facades that turn game requests into server commands, grouped by area: profile, hangar,
 * bases, trade, radar and auction. Most methods wrap one command object in
 * Command.ExecuteWithUIResponder or Command.Execute and return the AsyncToken, so callers can
 * chain their own responders. Quest activation works differently. It builds raw CommandData, sends
 * it through NetworkCommandsProcessor, and handles the reply in a static callback that reads the
 * quest id back from the original request.
 */
using AstroLords;
using AstroLords.Commands;
using AstroLords.Domain;
using AstroLords.Domain.Diplomacy;
using Astrolords.Datatypes;
using AstroLords.Player;
using AstroLords.Services;
using Assets.Scripts.AstroLords.Net;
using AstroLords.Commands.Auction;
using AstroLords.Commands.OortCloud;

namespace AstroLords.Services
{
    public static class AppService
    {
        /// <summary>
        /// Profile requests: inspecting another user, changing the password and activating quests.
        /// </summary>
        public static class ProfileService
        {
            public static AsyncToken ProfileOtherUserInspect(string interactingUserName)
            {
                return Command.ExecuteWithUIResponder(new ProfileOtherUserInspectCommand(interactingUserName));
            }
            /// <summary>
            /// Sends the same command as ProfileOtherUserInspect, but through Command.Execute
            /// instead of ExecuteWithUIResponder.
            /// </summary>
            public static AsyncToken ProfileOtherUserInspectWithErrors(string interactingUserName)
            {
                return Command.Execute(new ProfileOtherUserInspectCommand(interactingUserName));
            }
            public static AsyncToken ChangeUserPassword(string currentPassword, string newPassword)
            {
                return Command.Execute(new ChangeUserPasswordCommand(currentPassword, newPassword));
            }
            public static void ActivateQuest(long id)
            {
                // The quest id is stored as a long under "id"; the response handler later reads
                // that key from the request data, not from the response.
                var commandData = new CommandData(ServerCommand.ProfileActivateQuest);
                commandData.SetLong("id", id);
                NetworkCommandsProcessor.SendToServer(commandData, OnQuestCardActivatedResponse);
            }
            /// <summary>
            /// Only the QUEST_IS_ALREADY_ACTIVE error produces an alert; any other error gives no
            /// feedback here. On success the player sees the activation alert, and the card with
            /// the requested id is removed from the local player model.
            /// </summary>
            private static void OnQuestCardActivatedResponse(CommandData responseData, CommandData requestData)
            {
                string error = NetworkCommandsProcessor.GetError(responseData);
                if (!string.IsNullOrEmpty(error))
                {
                    if (error == "QUEST_IS_ALREADY_ACTIVE")
                    {
                        PopUpController.Instance.showAlertWithMessageKey("QUEST_IS_ALREADY_ACTIVE");
                    }
                }
                else
                {
                    PopUpController.Instance.showAlertWithMessageKey("QUEST_ACTIVATION_ALERT");
                    int id = requestData.GetInt("id");
                    PlayerModel.CurrPlayer.RemoveCard(id);
                }
            }
        }
        public static class HangarService
        {
            public static AsyncToken StarbaseCompleteRepairing(int baseId)
            {
                return Command.ExecuteWithUIResponder(new StarbaseCompleteRepairingCommand(baseId));
            }
        }
        public static class BaseService
        {
            public static void LoadBaseDatas(Response response = null)
            {
                SyncCommand.Send(null);
            }

            static void OnResourceTransportationResponse(CommandData responseData, CommandData requestData)
            {}

            /// <summary>
            /// Before the command is built, each resource's quantity is replaced by
            /// SpoilingController.PreSpoil's result for the source base.
            /// </summary>
            public static AsyncToken BaseTransportResources(long sourceBaseId, long destinationBaseId, System.Collections.Generic.List<ResourceInfo> resources, bool improved, float tax)
            {
                foreach(ResourceInfo info in resources)
                {
                    info.SetQuantity(SpoilingController.PreSpoil(info.quantity, info.type, sourceBaseId));
                }

                // The returned token already holds a BareCommandDataResponder bound to
                // OnResourceTransportationResponse, queued ahead of any responder the caller adds.
                return Command.ExecuteWithUIResponder(new BaseTransportResourcesCommand(sourceBaseId, destinationBaseId, resources, improved, tax)).AddResponder(new BareCommandDataResponder(OnResourceTransportationResponse, null));
            }
        }
        /// <summary>
        /// Market operations: each method passes its arguments unchanged into one command and
        /// returns the token from ExecuteWithUIResponder.
        /// </summary>
        public static class TradeService
        {
            public static AsyncToken TradeGetMarket()
            {
                return Command.ExecuteWithUIResponder(new TradeGetMarketCommand());
            }
            public static AsyncToken TradeMakePurchase(long quantity, long lotId, string username, long baseId, long playerBaseId, EntityType type)
            {
                return Command.ExecuteWithUIResponder(new TradeMakePurchaseCommand(quantity, lotId, username, baseId, playerBaseId, type));
            }
            public static AsyncToken TradeAddMarketLot(long baseId, int quantity, int price, EntityType type)
            {
                return Command.ExecuteWithUIResponder(new TradeAddMarketLotCommand(baseId, quantity, price, type));
            }
            public static AsyncToken TradeCancelMarketLot(long baseId, long lotId, EntityType type, long quantity)
            {
                return Command.ExecuteWithUIResponder(new TradeCancelMarketLotCommand(baseId, lotId, type, quantity));
            }
            public static AsyncToken TradeIncreaseAutoPurchaseSlotLimit()
            {
                return Command.ExecuteWithUIResponder(new TradeIncreaseAutoPurchaseSlotLimitCommand());
            }
            /// <summary>
            /// packSize defaults to 1 and is passed to the command together with quantity and
            /// price.
            /// </summary>
            public static AsyncToken TradeAddAutoPurchaseSlot(long baseId, long quantity, long price, EntityType type, long packSize = 1)
            {
                return Command.ExecuteWithUIResponder(new TradeAddAutoPurchaseSlotCommand(baseId, quantity, price, type, packSize));
            }
            public static AsyncToken TradeCancelAutoPurchaseSlot(long baseId, long slotId)
            {
                return Command.ExecuteWithUIResponder(new TradeCancelAutoPurchaseSlotCommand(baseId, slotId));
            }
            public static AsyncToken TradeIncreaseExtraSlotsQuantity(long baseId)
            {
                return Command.ExecuteWithUIResponder(new TradeIncreaseExtraLotsQuantityCommand(baseId));
            }
            public static AsyncToken TradeFakeSet(long baseId)
            {
                return Command.ExecuteWithUIResponder(new TradeFakeSetCommand(baseId));
            }
        }

        public static class RadarService
        {
            /// <summary>
            /// Sent with Command.Execute rather than ExecuteWithUIResponder, unlike most requests
            /// in this class.
            /// </summary>
            public static AsyncToken RadarGetActualBasesState(long baseId, long targetBaseId, PlayerType playerType, string playerName)
            {
                return Command.Execute(new RadarGetActualBasesStateCommand(baseId, targetBaseId, playerType, playerName));
            }
        }
        /// <summary>
        /// Low-level auction requests; the AuctionService behaviour wraps these with local credit
        /// bookkeeping and refresh logic.
        /// </summary>
        public static class AuctionService
        {
            public static AsyncToken GetAuctionCommand()
            {
                return Command.ExecuteWithUIResponder(new AuctionGetCommand());
            }
            /// <summary>
            /// The lot id is a string and the bid an int, matching what AuctionService.MakeBid
            /// passes.
            /// </summary>
            public static AsyncToken MakeBidCommand(string lotId, int lotBid)
            {
                return Command.ExecuteWithUIResponder(new AuctionMakeBidCommand(lotId, lotBid));
            }
        }
    }
}
