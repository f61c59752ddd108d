/*
 * Advances one base per update and sends base-related server commands. Update calls the building,
 * construction, autopausing, income, movement and spoiling controllers in a fixed order, and
 * numbered DebugPanel switches can cut that sequence short at set points. Static state is shared
 * across all bases: a flag that holds back a second starbase-switch sync until the first answer
 * arrives, the time of the last negative-count check, and when each base's pilot count was first
 * seen negative. The Send methods send a CommandData and apply the answer to the current player's
 * models in the callback.
 */
using System.Collections.Generic;
using Assets.Scripts.Clean.Configuration;
using Assets.Scripts.Clean.Controllers;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using AstroLords.Player;

namespace AstroLords.Base
{
  public class BaseController2
  {
    /// <summary>
    /// Both are in server ticks. The delay throttles the negative-count check and also sets how
    /// long a count must stay negative before a sync is sent; the interval pushes the following
    /// sync further out.
    /// </summary>
    private const long NegativeResourcesHackFixDelay = 3000; // ticks
    private const long NegativeResourcesHackFixInterval = 30000; // ticks

    static Dictionary<long, long> _negativePilotsAppearTime = new Dictionary<long, long>();
    private static bool _loadBaseDataSent;
    private static long _prevNegativeFixCheck;

    /// <summary>
    /// Entity types checked for a count below zero; the first negative one found is the one logged.
    /// </summary>
    private static List<EntityType> EntitiesToCheck = new List<EntityType>()
    {
      EntityType.Pilot
    };

    /// <summary>
    /// The argument is cast to BaseModel2, so any other IReadonlyBaseModel implementation throws
    /// InvalidCastException. Each enabled DebugPanel switch skips every step after its check.
    /// </summary>
    public static void Update(IReadonlyBaseModel baseModelInterface)
    {
      if (DebugPanel.GetSwitchEnabled(11))
        return;
      //Update the base.
      BaseModel2 baseModel = (BaseModel2)baseModelInterface;
      for (int buildingInd = 0; buildingInd < baseModel.BuildingsCount; buildingInd++)
      {
        var controller = baseModel.GetBuildingByInd(buildingInd);
        AstroLords.Base.Buildings.BuildingModificationConveyorController.Update(controller);
        FactoryController.Update(controller);
      }
      if (DebugPanel.GetSwitchEnabled(12))
        return;
      UpdateRemovingBySalvage(baseModel);
      ConstructionLineController.Update(baseModel);
      if (DebugPanel.GetSwitchEnabled(13))
        return;
      AutoPausingController.Update(baseModel);
      if (DebugPanel.GetSwitchEnabled(14))
        return;
      MineralsIncomeController.Update(baseModel);
      AstroLords.Base.Buildings.StarbaseController.Update((AstroLords.Base.Buildings.StarbaseModel)baseModel.Starbase);
      if (DebugPanel.GetSwitchEnabled(15))
        return;
      MovementController.Update(baseModel);

      UpdateAsteroidExpired(baseModel);
      if (DebugPanel.GetSwitchEnabled(16))
        return;
      UpdateStarbaseSwitchingState(baseModel);
      SpoilingController.Update(baseModel);
      if (DebugPanel.GetSwitchEnabled(17))
        return;
      UpdateNegativePilotsPreventing(baseModelInterface);
    }

    /// <summary>
    /// Ids are gathered first and removed after the scan, so the index loop does not run while
    /// RemoveBuilding changes the buildings; the list is only allocated when something is salvaged.
    /// </summary>
    private static void UpdateRemovingBySalvage(BaseModel2 baseModel)
    {
      // Removing salvaged buildings.
      List<long> salvaged = null;
      for (int buildingInd = 0; buildingInd < baseModel.BuildingsCount; buildingInd++)
      {
        var building = baseModel.GetBuildingByInd(buildingInd);
        if (building.IsSalvaged)
        {
          if (salvaged == null)
          {
            salvaged = new List<long>();
          }
          salvaged.Add(building.Id);
        }
      }
      if (salvaged != null)
      {
        foreach (var buildingId in salvaged)
        {
          baseModel.RemoveBuilding(buildingId);
        }
      }
    }

    /// <summary>
    /// An ExpirationTime of 0 means no expiry. The sync fires on the one update where the remaining
    /// time has just dropped below the notification interval: with an interval of 1000 and a tick
    /// delta of 50, remaining 990 passes (990 &lt; 1000 and 1040 &gt;= 1000), and the next update
    /// at 940 fails the second test.
    /// </summary>
    private static void UpdateAsteroidExpired(IReadonlyBaseModel baseModel)
    {
      if (baseModel.ExpirationTime == 0)
       return;

      long remainingTimeBeforeExpirating = baseModel.ExpirationTime - AppGlobalVariables.ServerTick;
      if (remainingTimeBeforeExpirating < BasesConfig.Instance.LifetimeExpireUINotificationInterval
       && remainingTimeBeforeExpirating + AppGlobalVariables.ServerTickDelta >= BasesConfig.Instance.LifetimeExpireUINotificationInterval)
      {
        SyncCommand.SendUpdateUserStorage();
      }
    }

    /// <summary>
    /// Zero and long.MaxValue both mean no switch is pending. The static flag holds back further
    /// sends, for every base, until OnResponse clears it.
    /// </summary>
    private static void UpdateStarbaseSwitchingState(IReadonlyBaseModel baseModel)
    {
      if (_loadBaseDataSent)
        return;

      long switchingEndTime = baseModel.Starbase.Switch.SwitchingEndTime;
      if (switchingEndTime == 0
       || switchingEndTime == long.MaxValue
       || switchingEndTime >= AppGlobalVariables.ServerTick)
        return;

      // A full sync's answer is not read in battle or while another player's bases are shown, so
      // none is sent then: each answer would clear the flag and send the next at once.
      if (BattleClient.BattleEntered || BaseView2.ShownPlayer != PlayerModel.CurrPlayer)
        return;

      _loadBaseDataSent = true;
      SyncCommand.Send(OnResponse);
    }

    private static void OnResponse(Astrolords.Datatypes.CommandData responseData, Astrolords.Datatypes.CommandData requestData)
    {
      _loadBaseDataSent = false;
    }

    /// <summary>
    /// Alien and player inspections use different server commands and different keys for the name;
    /// the answer creates or updates that player's model before onResponse runs.
    /// </summary>
    public static void SendInspectBase(string playerName, bool isAlien, System.Action onResponse)
    {
      Astrolords.Datatypes.CommandData requestData;
      if (isAlien)
      {
        requestData = new Astrolords.Datatypes.CommandData(Astrolords.Datatypes.ServerCommand.DiplomacyGetAlienInspectionData);
        requestData.SetString("playerName", playerName);
      }
      else
      {
        requestData = new Astrolords.Datatypes.CommandData(Astrolords.Datatypes.ServerCommand.DiplomacyGetInspectionData);
        requestData.SetString("interactingUserName", playerName);
      }

      NetworkCommandsProcessor.SendToServer(requestData, (responseData, reqData) => OnInspectResponse(responseData, playerName, onResponse));
    }

    private static void OnInspectResponse(Astrolords.Datatypes.CommandData responseData, string playerName, System.Action onResponse)
    {
      PlayerModelDeserializer.CreateOrUpdateAnotherPlayer(responseData, playerName);

      if (onResponse != null)
        onResponse.Invoke();
    }

    /// <summary>
    /// On a server error onResponse gets false and nothing changes locally. Otherwise the expiry
    /// becomes the server time from the answer plus the rejected-asteroid lifetime, and the reject
    /// price is subtracted for that base.
    /// </summary>
    public static void SendDestroyAsteroid(long baseId, System.Action<bool> onResponse)
    {
      Astrolords.Datatypes.CommandData requestData = new Astrolords.Datatypes.CommandData(Astrolords.Datatypes.ServerCommand.BaseRejectAction);
      requestData.SetLong("baseId", baseId);

      NetworkCommandsProcessor.SendToServer(requestData, (responseData, reqData) =>
      {
        if (NetworkCommandsProcessor.ShowErrorIfExists(responseData))
        {
          if (onResponse != null)
            onResponse(false);

          return;
        }

        long servt = responseData.GetLong("servt");
        PlayerModel.CurrPlayer.GetBaseModel(baseId).ChangeExpirationTime(servt + BasesConfig.Instance.RejectedAsteroidLifeTime);

        BasesConfig.Instance.RejectAsteroidPrice.SubtractFromPlayer(baseId, PlayerModel.CurrPlayer.Id);

        if (onResponse != null)
          onResponse(true);
      });
    }

    /// <summary>
    /// The check runs at most once per delay for all bases together. A sync is sent once a base's
    /// count was first seen negative more than the delay ago; the stored time then moves Interval
    /// ticks ahead, so with 3000 and 30000 the next sync for that base comes more than 33000 ticks
    /// later.
    /// </summary>
    private static void UpdateNegativePilotsPreventing(IReadonlyBaseModel baseModelInterface)
    {
      if (_prevNegativeFixCheck + NegativeResourcesHackFixDelay > AppGlobalVariables.ServerTick)
        return;
      _prevNegativeFixCheck = AppGlobalVariables.ServerTick;

      bool isNegative = false;
      EntityType negativeType = EntityType.None;
      foreach (EntityType type in EntitiesToCheck)
      {
        if (baseModelInterface.EntitiesCountOnBase(type) < 0)
        {
          isNegative = true;
          negativeType = type;
          break;
        }
      }

      if (!isNegative)
        return;

      if (!_negativePilotsAppearTime.ContainsKey(baseModelInterface.Id))
      {
        _negativePilotsAppearTime.Add(baseModelInterface.Id, AppGlobalVariables.ServerTick);
      }

      if (_negativePilotsAppearTime[baseModelInterface.Id] + NegativeResourcesHackFixDelay < AppGlobalVariables.ServerTick)
      {
        UnityEngine.Debug.Log(string.Format("Hackfixing negative {0} on base id={1} ", negativeType.ToString(), baseModelInterface.Id));
        SyncCommand.SendUpdateBaseStorage(baseModelInterface.Id);

        _negativePilotsAppearTime[baseModelInterface.Id] = AppGlobalVariables.ServerTick + NegativeResourcesHackFixInterval;
      }
    }

    /// <summary>
    /// The extension is added to the base's current expiry, not to server time. On failure the
    /// server's error key is shown as an alert; onResponse gets the success value either way.
    /// </summary>
    public static void ExtendLifeTime(long baseId, System.Action<bool> onResponse)
    {
      Astrolords.Datatypes.CommandData requestData = new Astrolords.Datatypes.CommandData(Astrolords.Datatypes.ServerCommand.BaseExtendLifeTime);
      requestData.SetLong("baseId", baseId);

      NetworkCommandsProcessor.SendToServer(requestData, (responseData, reqData) =>
      {
        bool success = NetworkCommandsProcessor.GetSuccess(responseData);

        if (success == true)
        {
          IReadonlyBaseModel baseModel = AstroLords.Player.PlayerModel.CurrPlayer.GetBaseModel(baseId);
          long newTime = baseModel.ExpirationTime + BasesConfig.Instance.ExtendedLifeTime;
          baseModel.ChangeExpirationTime(newTime);

          BasesConfig.Instance.ExtendedLifeTimePrice.SubtractFromPlayer(-1, PlayerModel.CurrPlayer.Id);
        }
        else
        {
          PopUpController.Instance.showAlertWithMessageKey(NetworkCommandsProcessor.GetError(responseData));
        }

        if (onResponse != null)
          onResponse(success);
      });
    }

    public static void OnPlayerCapturedAsteroid(Astrolords.Datatypes.CommandData data)
    {
      SyncCommand.SendUpdateEverything();      
    }

    public static void OnPlayersAsteroidCaptured(Astrolords.Datatypes.CommandData data)
    {
      SyncCommand.SendUpdateEverything();
    }

    /// <summary>
    /// Lost spies are read from the nested battleLog when it exists, else from the top level; a
    /// base id of -1 or a count of 0 or less leaves the base unchanged.
    /// </summary>
    public static void OnIncomingEspionageArrived(Astrolords.Datatypes.CommandData data)
    { 
      string baseName = data.GetString("baseName", string.Empty);


      Astrolords.Datatypes.CommandData battleLog = data.GetCommandDataOrNull("battleLog");
      Astrolords.Datatypes.CommandData dataCommand = battleLog ?? data;

      int lostedSpies = dataCommand.GetInt("lostedSpies", 0);

      long baseId = PlayerModel.CurrPlayer.GetBaseIdByName(baseName);
      if (baseId != -1 && lostedSpies > 0)
        PlayerModel.CurrPlayer.GetBaseModel(baseId).SubtractEntitiesCountOnBase(EntityType.Spy, lostedSpies);
    }
  }
}
