/*
 * Holds one player's entry in a battle lobby, built either from just a lobby id or from a server
 * CommandData record in which most keys are optional. Everything is read-only from outside except
 * the ready and kicked state, which SetReady and SetKicked change after parsing. Status is worked
 * out again on each read from Destroyed, InBattle and IsReady. InBattle in turn reads the shared
 * ArenaModel.JoinedBattle, so the answer depends on which battle is joined at that moment.
 */
using System;
using AstroLords.Domain;
using AstroLords.Net;
using Astrolords.Datatypes;
using RTLib.Tasks;
using Assets.Scripts.Client;
using AstroLords.Player;
using Assets.Scripts.Common.Managers;

namespace Arena
{
    public class BattleLobbyPlayerModel
    {
        public enum StatusInBattle
        {
            NotReady,

            Ready,

            InBattle,
            
            Dead,

            Searching,

            Loading
        }

        public BattleLobbyPlayerModel(string lobbyId)
        {
            LobbyId = lobbyId;
        }

		public BattleLobbyPlayerModel(CommandData data)
		{
		    // username is read without a key check and upper-cased, and ready is also read
		    // unconditionally; all other keys are optional.
		    UserName = data.GetString("username").ToUpper();
			if (data.ContainsKey("teamName"))
				TeamName = data.GetString("teamName");
			IsReady = data.GetBool("ready");

			if (data.ContainsKey("kicked"))
				Kicked = data.GetBool("kicked");

			if (data.ContainsKey("kickedAt"))
				KickedAt = data.GetLong("kickedAt");

			if (data.ContainsKey("avatar"))
				AvatarUrl = data.GetString("avatar");

			if (data.ContainsKey("destroyed"))
				Destroyed = data.GetBool("destroyed");

		    if (data.ContainsKey("state"))
		        ShipStateInBattle = (ShipState) data.GetInt("state");

		    if (data.ContainsKey("lordId"))
		        LordId = data.GetInt("lordId");

		    if (data.ContainsKey("lordType"))
		        TypeLord = (EntityType)data.GetInt("lordType");

		    if (data.ContainsKey("shipType"))
		        TypeShip = (ShipType) data.GetInt("shipType");

		    if (data.ContainsKey("level"))
		        Level = data.GetInt("level");

		    // A missing minibotCurrent becomes -1 rather than the default 0, so a reported 0 can
		    // be told apart from an absent field.
		    if (data.ContainsKey("minibotCurrent"))
		        MinibotCurrent = data.GetInt("minibotCurrent");
		    else 
                MinibotCurrent = -1;

		    if (data.ContainsKey("minibotsLimit"))
		        MinibotsLimit = data.GetInt("minibotsLimit");

            if (data.ContainsKey("owner"))
                IsOwner = data.GetBool("owner");

            if (data.ContainsKey("lobbyId"))
                LobbyId = data.GetString("lobbyId");

            if (data.ContainsKey("name"))
            {
                ShipName = data.GetString("name");
                // When the ship name has more than one space-separated part, the captain name is
                // the first part: "Nova Star" gives "Nova", while "Nova" alone is used whole.
                string[] stringParts = ShipName.Split(' ');
                if (stringParts.Length > 1)
                {
                    CaptainName = stringParts[0];
                }
                else
                {
                    CaptainName = ShipName;
                }
            }
		}

    /// <summary>
    /// Checks run in priority order: a destroyed ship is Dead even if it is also in battle or
    /// ready, and InBattle wins over Ready. Searching and Loading are never returned here.
    /// </summary>
    public StatusInBattle Status
		{
			get {
                if (Destroyed)
                {
                    return StatusInBattle.Dead;
                }

                if (InBattle)
				    return StatusInBattle.InBattle;

			    if (IsReady)
			        return StatusInBattle.Ready;

				return StatusInBattle.NotReady;
			}
		}

		public string UserName { get; private set; }
		public string TeamName { get; private set; }
		public bool IsReady { get; private set; }
		public bool Kicked { get; private set; }
		public long KickedAt { get; private set; }
		public string AvatarUrl { get; private set; }
		public bool Destroyed { get; private set; }
		public ShipState ShipStateInBattle { get; private set; }

		public int LordId { get; private set; }
		public EntityType TypeLord { get; private set; }
		public ShipType TypeShip { get; private set; }

		public int Level { get; private set; }
		public int MinibotCurrent { get; private set; }
		public int MinibotsLimit { get; private set; }

		public bool IsOwner { get; private set; }

	    public string ShipName { get; private set; }

	    public string CaptainName { get; private set; }

	    public string LobbyId { get; private set; }

		public bool InBattle
		{
			get
			{
				// Не обрабатывать read state для paralle_01 и single_01. На этом этапе ArenaModel.JoinedBattle null.
				if (ArenaModel.JoinedBattle == null)
				{
					return false;
				}

				// A player counts as in battle only when the joined battle is of Battle lobby type
				// and the ship state is InBattle or ReadyForBattle.
				return ArenaModel.JoinedBattle.LobbyType == PresetBattleModel.LobbyTypeEnum.Battle
					   &&
						(ShipStateInBattle == ShipState.InBattle || ShipStateInBattle == ShipState.ReadyForBattle);
			}
		}

		/// <summary>
		/// This is an exact, case-sensitive comparison with the current player's name, while
		/// UserName was upper-cased when parsed.
		/// </summary>
		public bool IsCurrent
		{
			get { return UserName == PlayerModel.CurrPlayer.Name; }
		}

		public void SetReady(bool ready)
		{
			IsReady = ready;
		}

		/// <summary>
		/// Marks the player as kicked and stores the given server time, overwriting any kickedAt
		/// value parsed from the record.
		/// </summary>
		public void SetKicked(long servt)
		{
			Kicked = true;
			KickedAt = servt;
		}
    }
}
