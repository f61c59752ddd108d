/*
 * Records the stretches of a battle in which the lag reported by the network client exceeds a
 * configured threshold, and mails one report per stretch when the battle ends. The controller
 * calls OnStart when the battle client wakes, Update each frame while running, and OnFinish once
 * it stops. OnStart creates the list that Update fills and OnFinish reads, so it must come first.
 * Each freeze snapshots the oldest pending command, the recent command statistics and the server
 * tick. It also fires a heartbeat, and the reply to that heartbeat later stores how long it took.
 */
using UnityEngine;

public class BattleFreezeLogger : ProblemLogger
{
    private class FreezeDesc
    {
        public int Duration;
        public string CommandId;
        public string CommandsStatistics;
        public long Timestamp;
        public long HeartbeatDelay;
    }

    private bool _freezedNow;
    private FreezeDesc _currFreeze;
    private System.Collections.Generic.List<FreezeDesc> _freezes;

    public override string Name { get { return "Battle freeze log"; } }

    public override bool ShouldBeStarted
    {
        get { return BattleClient.Awaken; }
    }

    public override bool ShouldBeFinished
    {
        get { return !BattleClient.Awaken; }
    }

    /// <summary>
    /// Draws two buttons that run a route trace or a ping to the server address and write the
    /// output to the Unity log. Because it uses GUILayout, it must be called from an OnGUI pass.
    /// </summary>
    public static void OnGUI()
    {
        GUILayout.BeginHorizontal();

        if (GUILayout.Button("tracert"))
        {
            LogCommand("tracert -d " + ALNetwork.IP);
        }

        if (GUILayout.Button("ping"))
        {
            LogCommand("ping " + ALNetwork.IP);
        }

        GUILayout.EndHorizontal();
    }

    private static void LogCommand(string command)
    {
        if (!IsSafeCommand(command))
        {
            Debug.Log("Command rejected: unexpected characters");
            return;
        }

        var logText = CommandPromptInteraction.RunCmd(command);
        Debug.Log(logText);
    }

    private static bool IsSafeCommand(string command)
    {
        foreach (char ch in command)
        {
            if (!char.IsLetterOrDigit(ch) && ch != ' ' && ch != '.' && ch != ':' && ch != '-')
                return false;
        }
        return true;
    }

    public override void OnStart()
    {
        base.OnStart();

        Assets.Scripts.Client.NetworkClient.Instance.ClearWaitingTimes();

        _freezedNow = false;
        _currFreeze = new FreezeDesc();
        _freezes = new System.Collections.Generic.List<FreezeDesc>();
    }

    public override void Update()
    {
        base.Update();

        // checking for freeze
        int lag = Assets.Scripts.Client.NetworkClient.Instance.CalcLag();

        if (ConfigGeneralVisualization.Instance.FreezeTreshold < lag)
        {
            if (!_freezedNow)
            {
                // new freeze
                _freezedNow = true;
                _currFreeze = new FreezeDesc();
                _currFreeze.CommandId = ALNetwork.OldestCommandId;
                _currFreeze.CommandsStatistics = CommandsStatistics.GetCommandStatistics();
                _currFreeze.Timestamp = Assets.Scripts.AstroLords.Config.AppGlobalVariables.ServerTick;

                // The reply callback writes into the FreezeDesc object of this freeze, even if the
                // freeze has ended by the time the reply arrives.
                var freeze = _currFreeze;
                Assets.Scripts.AstroLords.Net.NetworkCommandsProcessor.SendToServer(
                    new Astrolords.Datatypes.CommandData(Astrolords.Datatypes.ServerCommand.Heartbeat),
                    (responseData, requestData) => { freeze.HeartbeatDelay = Assets.Scripts.AstroLords.Config.AppGlobalVariables.ServerTick - freeze.Timestamp; });

                _freezes.Add(_currFreeze);
            }
            // Duration holds the largest lag seen during the freeze, not the summed time: lags of
            // 600, 900 and 700 give 900.
            _currFreeze.Duration = Mathf.Max(lag, _currFreeze.Duration);
        }
        else
        {
            if (_freezedNow)
            {
                _freezedNow = false;
                // A new empty object is used so later writes do not change the stored freeze.
                _currFreeze = new FreezeDesc();
            }
        }
    }

    public override string OnFinish()
    {
        base.OnFinish();

        if (_freezes.Count == 0)
        {
            return string.Empty;
        }

        int cnt = 0;
        foreach (var freeze in _freezes)
        {
            // Reports are numbered from one, so the second of three is headed #2/3. Each report is
            // sent as its own message, and the method returns an empty string whether or not
            // anything was sent.
            string logmess = string.Format("Battle freeze report (#{0}/{1})\n", cnt + 1, _freezes.Count);
            logmess += string.Format(
                "{6}, freeze duration = {0}ms at servt(battle module)={4}, IP={1}, heartbeat delay={5}, command = {2}\ncommands stats:\n{3}\n",
                freeze.Duration, ALNetwork.IP, freeze.CommandId, freeze.CommandsStatistics, freeze.Timestamp, freeze.HeartbeatDelay,
                ServerErrorMessagePopup.GetMetadataForMessageToDevelopers());

            ProblemLoggerController.SendToDevelopers(Name, logmess);

            cnt++;
        }

        return string.Empty;
    }
}
