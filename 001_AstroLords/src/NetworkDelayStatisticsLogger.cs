/*
 * Collects average response waiting times per server IP and per command, and carries them across
 * sessions in PlayerPrefs. OnCommandReceived feeds single samples to AddLog, and SaveToPlayerPrefs
 * writes the table as a delimited string. LoadSendAndClearData reads that string back, reports it
 * through SendData, deletes the keys and resets the table. AddLog needs StatisticsByCommandByIP
 * allocated first, which only LoadSendAndClearData does.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using UnityEngine;

public class NetworkDelayStatisticsLogger : MonoBehaviour
{
    private const bool Enabled = false;
    /// <summary>
    /// Values are in seconds, on the same scale as the Time.time stamps kept in _prevSavingTime and
    /// _prevSendingTime: 60 s between saves and 60 * 60 = 3600 s between reports.
    /// </summary>
    private const float SavingInterval = 60f;
    private const float SendingInterval = 60 * 60f;

    private static float _prevSavingTime;
    private static float _prevSendingTime;

    private static bool _onLoginSubscribed = false;

    private static bool _enabled = false;

    /// <summary>
    /// Running mean of waiting time in seconds, together with the number of samples it covers.
    /// </summary>
    private class CommandStatistics
    {
        public double AverageWaiting;
        public long Count;
    }

    /// <summary>
    /// The outer key is the server IP string; the inner key is the numeric server command.
    /// </summary>
    private static Dictionary<string, Dictionary<long, CommandStatistics>> StatisticsByCommandByIP;
    private static long _statisticsAverageServerTime;

    public static void OnLoginCommandResponseReceived(CommandData data)
    {
        // Removes itself from OnLogin, so one subscription triggers this handler a single time.
        NetworkCommandsProcessor.Instance.OnLogin -= OnLoginCommandResponseReceived;
    }

    public static void OnLoginSceneLoaded()
    {
    }

    public static void Update()
    {
    }

    public static void OnLogout()
    {
    }

    private static void ClearData()
    {
        if (StatisticsByCommandByIP != null)
        {
            StatisticsByCommandByIP.Clear();
        }
        // Restarts the period the report covers at the current server tick, which is sent as
        // "servt".
        _statisticsAverageServerTime = AppGlobalVariables.ServerTick;
    }

    private static void LoadSendAndClearData()
    {
        // A fresh table is allocated even when nothing is saved, so later AddLog calls have
        // somewhere to write.
        StatisticsByCommandByIP = new Dictionary<string, Dictionary<long, CommandStatistics>>();
        if (PlayerPrefs.HasKey("StatisticsAverageServerTime") && PlayerPrefs.HasKey("CommandsWaitingStatistics"))
        {
            _statisticsAverageServerTime = (long) PlayerPrefs.GetFloat("StatisticsAverageServerTime");
            string statisticsData = PlayerPrefs.GetString("CommandsWaitingStatistics");
            // Saved format: entries "ip:cmd|ms|count,cmd|ms|count" joined by ';'. An empty string
            // splits into one empty entry and fails the pair check.
            string[] statisticsDataByIP = statisticsData.Split(';');
            foreach (var dataByIP in statisticsDataByIP)
            {
                string[] pair = dataByIP.Split(':');
                if (pair.Length != 2)
                {
                    Debug.Log("statisticsDataText error, value = " + statisticsData);
                    // Returning here leaves the keys in PlayerPrefs, sends nothing and skips
                    // ClearData.
                    return;
                }
                string ip = pair[0];
                string[] dataByCommand = pair[1].Split(',');
                foreach (var commandData in dataByCommand)
                {
                    string[] values = commandData.Split('|');
                    // Milliseconds become seconds and the saved count weights the sample; for
                    // example, "7|1500|3" adds three samples of 1.5 s for command 7. A non-numeric
                    // field makes Parse throw.
                    AddLog(ip, Int64.Parse(values[0]), Int64.Parse(values[1]) * 0.001f, Int32.Parse(values[2]));
                }
            }
            PlayerPrefs.DeleteKey("StatisticsAverageServerTime");
            PlayerPrefs.DeleteKey("CommandsWaitingStatistics");
            // The keys are deleted before sending, so the same data is not reported again on the
            // next load.
            SendData();
        }
        ClearData();
    }

    private static void SendData()
    {
        var data = new CommandData();
        if (!string.IsNullOrEmpty(AppGlobalVariables.CurrentLogin))
        {
            data.SetString("Login", AppGlobalVariables.CurrentLogin);
        }
        else
        {
            data.SetString("Login", "not set");
        }
        data.SetLong("servt", _statisticsAverageServerTime);

        var cmdsByIP = new CommandData();
        foreach (var ipData in StatisticsByCommandByIP)
        {
            var cmdData = new CommandData();
            foreach (var cmdStat in ipData.Value)
            {
                var statData = new CommandData();
                statData.SetLong("count", cmdStat.Value.Count);
                // Converts seconds back to whole milliseconds, truncated: 1.2345 s becomes 1234.
                statData.SetLong("time", (long) (cmdStat.Value.AverageWaiting * 1000));
                cmdData.SetCommandData(cmdStat.Key.ToString(), statData);
            }
            cmdsByIP.SetCommandData(ipData.Key, cmdData);
        }
        data.SetCommandData("IP", cmdsByIP);

        ProblemLoggerController.SendToDevelopers("Commands waiting time report", data.ToJson(), null);
        _prevSendingTime = Time.time;
    }

    private static void SaveToPlayerPrefs()
    {
        if (StatisticsByCommandByIP == null)
        {
            return;
        }
        // The tick is stored as a float and read back with a cast to long.
        PlayerPrefs.SetFloat("StatisticsAverageServerTime", _statisticsAverageServerTime);
        var buildr = new StringBuilder();
        var firstIp = true;
        foreach (var ipData in StatisticsByCommandByIP)
        {
            if (firstIp)
            {
                firstIp = false;
            }
            else
            {
                buildr.Append(";");
            }
            buildr.Append(ipData.Key + ":");
            var firstCmd = true;
            foreach (var cmdStat in ipData.Value)
            {
                if (firstCmd)
                {
                    firstCmd = false;
                }
                else
                {
                    buildr.Append(",");
                }
                // Writes the same layout that LoadSendAndClearData parses; command 7 averaging 1.5
                // s over 3 samples becomes "7|1500|3".
                buildr.AppendFormat("{0}|{1}|{2}", cmdStat.Key, (long) (cmdStat.Value.AverageWaiting * 1000), cmdStat.Value.Count);
            }
        }
        PlayerPrefs.SetString("CommandsWaitingStatistics", buildr.ToString());
        _prevSavingTime = Time.time;
    }

    private static void OnCommandReceived(CommandData data, CommandData requestData, long delay)
    {
        var command = (long) data.GetServerCommand();
        // A command with no request is a server push, not a response, so it carries no waiting
        // time.
        if (requestData == null) // It`s not a response
        {
            return;
        }
        // delay is taken as milliseconds and stored as seconds. The sample is filed under the IP
        // currently in ALNetwork.IP.
        var waitingTime = delay * 0.001f;
        var currIP = ALNetwork.IP;
        AddLog(currIP, command, waitingTime, 1);
    }

    private static void AddLog(string currIP, long cmd, double waitingTime, int count)
    {
        if (!StatisticsByCommandByIP.ContainsKey(currIP))
        {
            StatisticsByCommandByIP.Add(currIP, new Dictionary<long, CommandStatistics>());
        }
        if (!StatisticsByCommandByIP[currIP].ContainsKey(cmd))
        {
            StatisticsByCommandByIP[currIP].Add(cmd, new CommandStatistics());
        }
        var curStat = StatisticsByCommandByIP[currIP][cmd];
        // Weighted running mean: an average of 2.0 over 3 samples plus one 4.0 sample gives (6 +
        // 4) / 4 = 2.5. A zero count on a new entry divides 0 by 0 and yields NaN.
        curStat.AverageWaiting = curStat.AverageWaiting * curStat.Count + waitingTime * count;
        curStat.Count += count;
        curStat.AverageWaiting /= curStat.Count;
    }
}
