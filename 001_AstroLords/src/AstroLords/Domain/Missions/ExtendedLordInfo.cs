/*
 * Extends a lord with its owner's name and player type. When the given id is the current player's,
 * the name comes from the data (upper-cased) or from the current player, and the id is swapped for
 * the one PlayerModel returns for that name, which may add the player. The base parse then runs
 * with that id. The player type is read only for known lords whose data carries the key, and
 * otherwise keeps its earlier value.
 */
using System;
using Astrolords.Datatypes;
using AstroLords.Base;
using AstroLords.Domain.Diplomacy;
using AstroLords.Player;

namespace AstroLords.Domain.Missions
{
    public class ExtendedLordInfo : LordInfo
    {

        public PlayerType playerType;
        public string _playerName;

        public ExtendedLordInfo(LordInfo lord, string playerName, long playerId, PlayerType playerType) : base(playerId)
        {
            UpdateFrom(lord);
            this.playerType = playerType;
            _playerName = playerName;
        }

        public ExtendedLordInfo(CommandData data, long playerId) : base(data, playerId) { }

        public string playerName {
            get {
                return _playerName;
            }
        }

        public override void ApplyCommandData(CommandData data, long playerId) {
            if (playerId == PlayerModel.CurrPlayer.Id) {
                string playerName = PlayerModel.CurrPlayerName;
                if (data.ContainsKey("playerName")) {
                    playerName = data.GetString("playerName").ToUpper();
                }

                _playerName = playerName;
                playerId = PlayerModel.GetPlayerAddIfNotExists(playerName).Id;
            }
            base.ApplyCommandData (data, playerId);

            if (IsUnknown) {
                return;
            }
            
            if (data.ContainsKey("playerType")) {
                playerType = EnumUtils.parse<PlayerType>(data.GetInt("playerType"));
            }
        }
        
        public string ownerName
        {
            get
            {
                return playerName;
            }
        }
    }
}
