/*
 * Keeps a rolling list of at most MaxBattleMessagesCount battle text lines and mirrors it into
 * EventInBattleUI views under a UITable. While enabled, it receives chat from the two in-battle
 * channel types through ChatController.OnNewMessage and colors each line by its author's ship.
 * Kill and weapon notices are built from localized templates chosen at random. Every new line
 * trims the oldest, then UpdateView resizes the view pool and rewrites the texts in order. Awake
 * sets the static Instance so other code can post lines.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using Battle;
using Kongregate;

public class BattleMessages : MonoBehaviour {
   public static BattleMessages Instance;
   [SerializeField]
   private UITable _messagesTable;
   [SerializeField]
   private EventInBattleUI _messageUIPrefab;
   //--------------------------------------------------------------------
   private List<EventInBattleUI> _shownMessageViews = new List<EventInBattleUI>();
   private List<string> _messagesToShow = new List<string>();
   [SerializeField]
   private int MaxBattleMessagesCount = 3;
   //--------------------------------------------------------------------
   void Awake()
   {
   	Instance = this;
   	 _messageUIPrefab.gameObject.SetActive(false);
   	AppUtils.AdjustViewsCount(_shownMessageViews, _messagesTable.gameObject, _messageUIPrefab, MaxBattleMessagesCount);
   }
   //--------------------------------------------------------------------
	void OnEnable()
	{
        ChatController.OnNewMessage += ShowChatMessage;
        // Lines queued before a disable are dropped, so UpdateView runs with a count of zero.
        _messagesToShow.Clear();
		UpdateView();
	}
	//--------------------------------------------------------------------
	void OnDisable()
	{
        ChatController.OnNewMessage -= ShowChatMessage;
	}
	//--------------------------------------------------------------------
	private void UpdateView()
	{
		AppUtils.AdjustViewsCount(_shownMessageViews, _messagesTable.gameObject, _messageUIPrefab, _messagesToShow.Count);
		// Indexing _shownMessageViews[i] relies on AdjustViewsCount leaving at least as many views
		// as there are lines.
		for (int i = 0; i < _messagesToShow.Count; i++)
		{
			_shownMessageViews[i].Show(_messagesToShow[i]);
		}
		_messagesTable.RepositionAfterSmallDelay();
	}
	//--------------------------------------------------------------------
	private void ShowChatMessage(ChatMessage message)
	{
		// Lines from other chat channel types are ignored here, such as broadcast or private chat.
		if ((message.SubscriberToMessage.TypeChanel != ChatChanel.ChanelType.AllUsersInBattle) &&(message.SubscriberToMessage.TypeChanel != ChatChanel.ChanelType.BattleTeam))
			return;

		string body = message.Autor.Name + ": " + message.TextMessage;
		Color bodyColor = ReturnColorTeam(message.Autor.Name);
		ShowBattleMessage(body, bodyColor);
	}
	//--------------------------------------------------------------------
	private Color ReturnColorTeam(string name)
	{
		name = name.ToUpper();
		if (BattleInstance.Instance != null)
		{
			if (BattleInstance.Instance.shipManager != null)
			{
				// Dead ships are searched too, so an author whose ship was destroyed keeps their
				// color. The first name match wins. If there is no battle, no ship manager or no
				// match, the line is white.
				foreach (ShipBase ship in BattleInstance.Instance.shipManager.ShipsDeadAndAlive)
				{
					string userName = null;
					if (!string.IsNullOrEmpty(ship.PlayerName))
					{
						userName = ship.PlayerName;
					}
					else
					{
						userName = ship.UserNameOfShip;
					}
					if (userName == name)
					{
						// The local player's own ship is always green, whatever team color it has.
						if (ship == BattleInstance.Instance.shipManager.CurrentShip)
						{
							return Color.green;
						}
						else
						{
							return AppGlobalConstants.GetTeamColor(ship.UserTeam);
						}
					}
				}
			}
		}
		return Color.white;
	}
	//--------------------------------------------------------------------
	// notification
	public void ShowBattleMessage(string body)
	{
		// With the setting off, lines are discarded rather than queued for later.
		if (!GraphicsSettingBehaviour.BattleMessagesOn)
			return;
			
		_messagesToShow.Add(body);
		// Each call adds one line, so removing one keeps the cap. For example, with a cap of 3 and
		// lines A,B,C, adding D leaves B,C,D.
		if (_messagesToShow.Count > MaxBattleMessagesCount)
		{
			_messagesToShow.RemoveAt(0);
		}
		UpdateView();
	}
	//--------------------------------------------------------------------
	// notification
	public void ShowBattleMessage(string body, Color color)
	{
		
		// Wraps the text in NGUI color markup, with the tag from ColorToHex opening it and [-]
		// closing it.
		body = string.Format("[{0}]{1}[-]", AppUtils.ColorToHex(color), body);
		ShowBattleMessage(body);
	}
	//--------------------------------------------------------------------
	public void ShowKillMessage(string killer, string victim)
	{
		// The chosen template receives the killer as {0} and the victim as {1}.
		string baseNotification = AstroLordsLocalization.getValue(GetMessageKeyWithRandomInd("BATTLE_SYSTEM_MESSAGES_KILL_HAPPENED"));
		string message = string.Format(baseNotification, killer, victim);
		ShowBattleMessage(message);
	}
	//--------------------------------------------------------------------
	public void ShowWeaponUsageMessageIfNeeded(string shooter, EntityType shell)
	{
		string key = "BATTLE_SYSTEM_MESSAGES_VISUALIZED_SHELL_TYPES_" + Entity.EntityTypeToName(shell);
		// A per-shell-type localization entry acts as a flag. Only the text TRUE, in any case,
		// lets the notice through.
		string isVisualized = AstroLordsLocalization.getValue(key).ToUpper();
		if (isVisualized != "TRUE")
			return;

		string baseNotification = AstroLordsLocalization.getValue(GetMessageKeyWithRandomInd("BATTLE_SYSTEM_MESSAGES_WEAPON_USED"));
		string message = string.Format(baseNotification, shooter, AstroLordsLocalization.GetCountableTitle(shell));

		ShowBattleMessage(message);
	}
	//--------------------------------------------------------------------
	public void ShowWeaponUsageWithVictimMessageIfNeeded(string shooter, EntityType shell, string victim)
	{
		string isVisualized = AstroLordsLocalization.getValue("BATTLE_SYSTEM_MESSAGES_VISUALIZED_SHELL_TYPES_WITH_VICTIM_" + Entity.EntityTypeToName(shell)).ToUpper();

		if (isVisualized != "TRUE")
			return;

		string baseNotification = AstroLordsLocalization.getValue(GetMessageKeyWithRandomInd("BATTLE_SYSTEM_MESSAGES_WEAPON_USED_WITH_TARGET"));
		string message = string.Format(baseNotification, shooter, AstroLordsLocalization.GetCountableTitle(shell), victim);
		ShowBattleMessage(message);
	}
	//--------------------------------------------------------------------
	private string GetMessageKeyWithRandomInd(string keyWithoutInd)
	{
		// The _COUNT entry gives how many variants exist. For "3", Random.Range with an exclusive
		// upper bound yields key suffix _0, _1 or _2. If the entry does not parse, the fixed
		// fallback string is returned and then used as the lookup key.
		string countString = AstroLordsLocalization.getValue(keyWithoutInd +"_COUNT");
		int count;
		if (!int.TryParse(countString, out count))
			return "No localization for battle events";

		int randomKeyInd = Random.Range(0, count);
		return keyWithoutInd +"_" +randomKeyInd;
	}
};
