/*
 * Holds where a mission is headed. MissionDestinationInfo runs the virtual ApplyCommandData from
 * its data constructor, skips null data, and parses nothing itself. The exploration subclass reads
 * a hex id, index and location, and resolves a sector number through the current player's radar.
 * The base subclass reads the target username, player type and base, and can write them back out
 * as command data.
 */
using System;
using Astrolords.Datatypes;
using AstroLords.Domain.OortCloud;
using AstroLords.OortCloud;
using AstroLords.Config;
using AstroLords.Domain.Base;
using AstroLords.Domain.Diplomacy;
using AstroLords.Base;
using AstroLords.Player;
using AstroLords.Services;

namespace AstroLords.Domain.Missions
{

    /**
  * Stores info about mission destinationn.
  */
    public class ExplorationDestinationInfo : MissionDestinationInfo
    {
        /**
         * Hex id on the OortCloud.
         */
        public long id;
        /**
         * Index of the hex on the OortCloud.
         */
        [Obsolete]
        public int index;
        /**
         * Hex location in Oort Cloud.
         */
        public BaseLocationInfo location;
        /**
         * Base id from where exploration was send.
         */
        private long _baseId;

        public ExplorationDestinationInfo(CommandData data, long baseId)
            : base(data)
        {
            // This is assigned after the base constructor has already run ApplyCommandData, which
            // does not use it; only GetSectorIndex reads it later.
            _baseId = baseId;
        }

        public override void ApplyCommandData(CommandData data) {
            base.ApplyCommandData(data);
            id = data.GetInt("id");
            index = data.GetInt("index");
            location = new BaseLocationInfo(data.GetCommandData("location"));
        }

        public string getLocalizeDestination
        {
            get
            {
                // Example: hex index 7 gives the localized sector word, a space and "7"; when the
                // hex is off radar, the out-of-radar text replaces the number.
                return AstroLordsLocalization.getValue("SECTOR") + " " + GetSectorIndexString();
            }
        }


        public string getFormatedLocation
        {
            get
            {
                return location.getFormatedLocation;
            }
        }

        /**
         * Obtain sector index if available.
         */
        public int GetSectorIndex()
        {
            // The result stays -1 unless the current player exists, owns a base with this id whose
            // radar can be shown and has contents, and that radar holds a hex with this id.
            int result = -1;
            if (PlayerModel.CurrPlayer != null)
            {
                IReadonlyBaseModel baseModel = PlayerModel.CurrPlayer.GetBaseModel(_baseId);
                if (baseModel != null && baseModel.Starbase.RadarCanBeShown)
                {
                    RadarModel radarContents = baseModel.Starbase.RadarContents;
                    if (radarContents != null)
                    {
                        RadarModel.Hex hex = radarContents.GetHexById(id);
                        if (hex != null)
                        {
                            result = hex.Index;
                        }
                    }
                }
            }

            return result;
        }

        /**
         * Obtain sector index string if available.
         * Else return the out-of-radar text.
         */
        public string GetSectorIndexString()
        {
            int index = GetSectorIndex();
            // -1 is the only value treated as not found.
            if (index != -1)
            {
                return index.ToString();
            }
            else
            {
                return AstroLordsLocalization.getValue("HEX_OUT_OF_RADAR");
            }
        }
    }

    /**
  * Represents information about source and destination.
  */
    public class MissionDestinationBaseInfo : MissionDestinationInfo
    {
        /**
       * Destination player name.
       */
        public string username;
        /**
         * Destination player name.
         */
        public string originalUserName;
        /**
       * Destination base info.
       */
        public BaseInfo destinationBase;

        public PlayerType playerType;

        public MissionDestinationBaseInfo(string username)
        {
            this.username = username;
            // originalUserName keeps the name as first given, so later changes to username do not
            // affect it.
            this.originalUserName = username;
        }

        public MissionDestinationBaseInfo(string username, long baseId, PlayerType playerType = PlayerType.USER) : this(username)
        {
            // Only the id is known here, so the base name is an empty string.
            this.destinationBase = new BaseInfo(string.Empty, baseId);
            this.playerType = playerType;
        }

        public MissionDestinationBaseInfo(string username, BaseInfo destinationBase) : this(username)
        {
            this.destinationBase = destinationBase;
        }

        public MissionDestinationBaseInfo(CommandData data)
            : base(data)
        {
        }

        public override void ApplyCommandData(CommandData data)
        {
            base.ApplyCommandData(data);
            // Names from data are upper-cased, which matches the upper-cased owner names stored by
            // MissionInfo.
            username = data.GetString("username").ToUpper();
            originalUserName = username;
            // This is null when the data has no "base" entry.
            destinationBase = data.getTypeOrNull<BaseInfo>("base");

            // Without the key, playerType keeps the value it already had.
            if (data.ContainsKey("playerType"))
            {
                playerType = EnumUtils.parse<PlayerType>(data.GetInt("playerType"));
                username = username;
            }
        }

        public CommandData commandData
        {
            get
            {
                // destinationBase is read for both the nested base and its id, so it must be set
                // before this property is used.
                CommandData result = new CommandData();
                result.SetString("username", username);
                result.SetCommandData("base", destinationBase.commandData);
                result.SetLong("baseId", destinationBase.id);
                result.SetInt("playerType", (int)playerType);
                return result;
            }
        }
    }

    /**
 * Base class for mission destination info.
 */
    public class MissionDestinationInfo : DomainObject, AstroLords.Commands.ICommandAdapter
    {

        protected MissionDestinationInfo()
        {
        }

        public MissionDestinationInfo(CommandData data)
            : this()
        {
            // Null data leaves the object at its defaults.
            if (data == null)
            {
                return;
            }
            ApplyCommandData(data);
        }

        /// <summary>
        /// Parses nothing; subclasses override it and call it first.
        /// </summary>
        public virtual void ApplyCommandData(CommandData data) {
        }
    }
}
