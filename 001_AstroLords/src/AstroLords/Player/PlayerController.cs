/*
 * Runs the per-frame update for the current player: each of its bases is updated in turn, then
 * base locations are synced with the server at most once per hour of server time. Debug switches
 * can stop the pass early, and no sync is sent while a battle is entered.
 */
using AstroLords.Base;
using AstroLords.Base.Buildings;
using Assets.Scripts.AstroLords;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Services;

namespace AstroLords.Player
{
    public class PlayerController
    {
        private const long UpdateLocationInterval = 3600000;  // 1 H = 3 600 000 miliseconds

        public PlayerController()
        {
        }

        public static void Update()
        {
            if (PlayerModel.CurrPlayer != null)
            {
                UpdatePlayer(PlayerModel.CurrPlayer);
            }

            DebugLog();
        }

        private static void UpdatePlayer(PlayerModel currPlayer)
        {
            // With this switch on, no base is updated and no sync is sent for this frame.
            if (DebugPanel.GetSwitchEnabled(eDebugSwitches.ReplayToTimer2))
                return;

            foreach (IReadonlyBaseModel baseModel in currPlayer.Bases)
            {
                BaseController2.Update(baseModel);
                if (DebugPanel.GetSwitchEnabled(eDebugSwitches.ReplayToTimer1))
                    return;
            }

            if (currPlayer == PlayerModel.CurrPlayer)
            {
                UpdateBasesMovement();
            }
        }

        private static void DebugLog()
        {
        }

        private static void UpdateBasesMovement()
        {
            // Current player is in battle, do not update
            if (BattleClient.BattleEntered)
                return;

            // Fires only when the latest tick step crossed an hour boundary. Example: a tick of
            // 7,200,500 divided by 3,600,000 gives 2; the previous tick of 7,199,500 (delta 1,000)
            // gives 1; 2 > 1, so one sync is sent.
            if (AppGlobalVariables.ServerTick / UpdateLocationInterval > (AppGlobalVariables.ServerTick - AppGlobalVariables.ServerTickDelta) / UpdateLocationInterval)
            {
                SyncCommand.SendUpdateBasesLocations(null);
            }
        }
    }
}
