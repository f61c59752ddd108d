/*
 * Keeps a local copy of the auction lots, and the player's credit and tritium counts, in step with
 * the server. GetAuctionData fetches the lots. Update polls every frame and refetches once the
 * soonest-expiring lot has expired or the next lot generation time has passed. MakeBid places
 * bids. Outbid notifications and win commands refund or award resources and trigger a refetch.
 * Init must run first: it creates the map and statistics and subscribes the handlers that Destroy
 * removes.
 */
using System;
using System.Collections.Generic;

using AstroLords.Domain;
using AstroLords.Domain.Auction;
using AstroLords.Commands;
using AstroLords.Commands.Auction;
using AstroLords.Notifications;
using AstroLords.Configs;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Config;

namespace AstroLords.Services
{
    public class AuctionService : BaseService<AuctionService>
    {
        /// <summary>
        /// Raised after a successful bid (OnMakeBid) and after each successful fetch
        /// (OnAuctionUpdate with the lots, then OnAuctionChange).
        /// </summary>
        public static Action<AuctionMakeBidResponse> OnMakeBid;
        public static Action<List<LotInfo>> OnAuctionUpdate;
        public static Action OnAuctionChange;

        private List<LotInfo> _lots;
        private Dictionary<string, LotInfo> _lotsMap;
        private AuctionStatistics _statistics;
        private LotInfo _userLot;
        private LotInfo _shorterLot;
        private string _lastPlayerBidId;

        private bool _isLoading;
        /// <summary>
        /// Starts at long.MaxValue so the generation check in Update cannot fire before the first
        /// fetch sets a real value.
        /// </summary>
        private long _nextGeneration = long.MaxValue;

        private string _makeBidLotId;

        private Action _onMakeBidResponse;
        public override void Init()
        {
            base.Init();
            _lotsMap = new Dictionary<string, LotInfo>();
            _statistics = new AuctionStatistics();
        
            NotificationManager.NotificationReceived += OnOutBidLot;
            // Handler registration is deferred by one frame through ExecuteAtNextFrame; Destroy
            // defers unregistration the same way.
            MonoBehaviourInstance.ExecuteAtNextFrame(() =>
            {
                CommandProcessor.Instance.RegisterHandler(Astrolords.Datatypes.ServerCommand.AuctionWinNotification, new CommandHandler<AuctionWinNotification>(OnWinLot));
            });
        }
        public override void Dealloc()
        {
            Destroy();
            base.Dealloc();
        }
        public void Destroy()
        {
            NotificationManager.NotificationReceived -= OnOutBidLot;
            MonoBehaviourInstance.ExecuteAtNextFrame(() =>
            {
                CommandProcessor.Instance.UnregisterHandler(Astrolords.Datatypes.ServerCommand.AuctionWinNotification);
            });
        }
        protected override void Update()
        {
            base.Update();

            // _isLoading blocks new requests until the pending fetch ends, in either the success
            // handler or the fault handler.
            if (_isLoading)
                return;

            if (null != _shorterLot && _shorterLot.expireAt < AppGlobalVariables.ServerTick)
            {
                _isLoading = true;
                GetAuctionData();
            }

            if (_nextGeneration < AppGlobalVariables.ServerTick)
            {
                _isLoading = true;
                GetAuctionData();
            }
        }
        public void GetAuctionData()
        {
            // These flags are cleared when the fetch is sent, so callers that set them must do so
            // after calling this, as OnWinLot and OnOutBidLot do.
            _statistics.outBid = false;
            _statistics.win = false;

            AppService.AuctionService.GetAuctionCommand().AddResponder<AuctionGetCommandResponse>((response) =>
            {
                _lots = response.lots;
                _lotsMap = response.lotsMap;
                // Next generation = configured interval + the server's last update time, e.g.
                // 60000 + 1000000 = 1060000; Update refetches once ServerTick passes that value.
                _nextGeneration = ConfigController.Instance.auctionConfigByKey("Auction config info").lotGenerationTimeInterval + response.lastUpdateTime;

                CalculateNearestLot();

                if ((null != OnAuctionUpdate))
                    OnAuctionUpdate(_lots);

                if ((null != OnAuctionChange))
                    OnAuctionChange();

                _isLoading = false;
            }, (exception) =>
            {
                _isLoading = false;
            });
        }
        public void MakeBid(LotInfo lot, int lotBid, Action onResponse)
        {
            // When AuctionConstants.DoWeHaveOurBet is true, a bid is refused with an alert unless
            // the lot's last bid belongs to the player; the callback still runs.
            if(AuctionConstants.DoWeHaveOurBet)
            if(lot.lastBid == null || !lot.lastBid.isMyOne)
            {
                PopUpController.Instance.showAlertWithMessageKey("AUCTION_CANT_BID_ALERT");

                if(onResponse != null)
                    onResponse();
                
                return;
            }

            // Only one bid is tracked at a time: a later call replaces the stored callback and lot
            // id.
            _onMakeBidResponse = onResponse;
            _makeBidLotId = lot.lotId;
        
            AppService.AuctionService.MakeBidCommand(lot.lotId, lotBid).AddResponder<AuctionMakeBidResponse>(OnBidSuccess, OnBidFail);
        }
        void OnBidFail(ServiceException exception)
        {
            if(_onMakeBidResponse != null)
            {
                _onMakeBidResponse();
                _onMakeBidResponse = null;
            }
        }
        void OnBidSuccess(AuctionMakeBidResponse transitionResponse)
        {
            if(_onMakeBidResponse != null)
            {
                _onMakeBidResponse();
                _onMakeBidResponse = null;
            }

            // The player's previous bid on their current lot is refunded before the new bid is
            // charged, e.g. an old bid of 100 and a new bid of 150 leave credits 50 lower.
            if( _userLot != null )
                PlayerModel.CurrPlayer.AddToEntitiesCount(EntityType.Credits, _userLot.lastBid.bid);

            PlayerModel.CurrPlayer.SubtractFromEntitiesCount(EntityType.Credits, transitionResponse.responseCommand.lotBid);
            _lastPlayerBidId = _makeBidLotId;
            GetAuctionData();

            if ((null != OnMakeBid))
                OnMakeBid(transitionResponse);
        }
        public AuctionStatistics statistics
        {
            get { return _statistics; }
        }
        void OnWinLot(AuctionWinNotification notification)
        {
            NotificationManager.PushNotification(new Notification(notification.Data));

            // Tritium is added only when the won lot is the one the player last bid on.
            if (!string.IsNullOrEmpty(_lastPlayerBidId) && _lastPlayerBidId.Equals(notification.lotId))
                PlayerModel.CurrPlayer.AddToEntitiesCount(EntityType.Tritium, notification.tritiy);

            _userLot = null;
            _lastPlayerBidId = string.Empty;
            GetAuctionData();
            _statistics.outBid = false;
            _statistics.win = true;
        }
        void CalculateNearestLot()
        {
            _userLot = null;
            _shorterLot = null;

            // With no lots the loop below does not run, and both fields stay null.
            if (_lots.Count > 0)
                _shorterLot = _lots[0];

            for (int i = 0; i < _lots.Count; i++)
            {
                if (_lots[i].expireAt < _shorterLot.expireAt)
                    _shorterLot = _lots[i];

                if (null != _lots[i].lastBid && _lots[i].lastBid.isMyOne)
                {
                    _userLot = _lots[i];
                    _lastPlayerBidId = _userLot.lotId;
                }
            }
        }
        void OnOutBidLot(Notification notification)
        {
            if (!notification.IsAuction)
                return;

            AuctionNotification auctionNotification = notification as AuctionNotification;
            string lotId = auctionNotification.LotId;

            if (!_lotsMap.ContainsKey(lotId))
                return;

            // Returns credits equal to the lot's last bid as held in the current map, before the
            // refetch below replaces that map.
            PlayerModel.CurrPlayer.AddToEntitiesCount(EntityType.Credits, _lotsMap[lotId].lastBid.bid);
            GetAuctionData();
            _statistics.outBid = true;
            _statistics.win = false;
        }
    }
}
