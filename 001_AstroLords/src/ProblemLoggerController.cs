/*
 * Moves a set of problem loggers through start, per-frame update and finish, and sends their
 * reports to the developers as a server mail command. Separately, it keeps a list of named
 * timestamps for timing code sections. Init must run before OnLogin, which adds the freeze logger
 * when the config enables it. Update does nothing until Init has run.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Net;
using Astrolords.Datatypes;

public class ProblemLoggerController
{
    static List<ProblemLogger> _loggers;

    public static void Init()
    {
        _loggers = new List<ProblemLogger>();
    }

    public static void OnLogin()
    {
        if (ConfigGeneralVisualization.Instance.LogFreezes)
        {
            // Each call adds another logger, so repeated logins without a new Init register one
            // more instance each time.
            _loggers.Add(new BattleFreezeLogger());
        }
    }

    public static void SendToDevelopers(string theme, string report, NetworkCommands.SendToServerResponseDelegate onComplete = null)
    {
        var mailData = new CommandData(ServerCommand.SendMailToDevelopers);
        mailData.SetString("theme", theme);
        mailData.SetString("body", report);

        NetworkCommandsProcessor.SendToServer(mailData, onComplete);
        Debug.Log("Sending message to developers\n"+theme+"\n"+report);
    }

    public static void Update()
    {
        if (_loggers == null)
            return;

        // Each logger changes at most one phase per call. On the frame it starts, its Update is
        // not run. While it is running, Update comes before the finish check, so its last frame is
        // still recorded.
        foreach (var logger in _loggers)
        {
            if (logger.InProgress)
            {
                logger.Update();
                if (logger.ShouldBeFinished)
                {
                    logger.OnFinish();
                }
            }
            else
            {
                if (logger.ShouldBeStarted)
                {
                    logger.OnStart();
                }
            }
        }
    }

    static List<float> _performanceLogTimeStamps = new List<float>();
    static List<string> _performanceLogTimeStampNames = new List<string>();

    public static void PerformanceLogReset()
    {
        _performanceLogTimeStamps.Clear();
        _performanceLogTimeStampNames.Clear();
    }

    public static void PerformanceLogAddTimestamp(object mark)
    {
        // The two lists grow in step, so index i of the names matches index i of the times.
        _performanceLogTimeStampNames.Add(mark.ToString());
        _performanceLogTimeStamps.Add(Time.realtimeSinceStartup);
    }

    public static void PerformanceLogWrite()
    {
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        // Reports each consecutive pair of marks. Pairs with the same two names are merged into
        // the first occurrence, and later repeats are skipped. Example: marks A,B,A,B at 0,1,3,4 s
        // print A=>B duration = 2 in 1 entries, then B=>A duration = 2. combinedCnt counts only
        // the repeats, not the first pair.
        for (int i = 0; i < _performanceLogTimeStamps.Count - 1; i++)
        {
            bool combinedWithPrevious = false;
            float combinedDuration = 0;
            int combinedCnt = 0;
            for (int j = 0; j < _performanceLogTimeStamps.Count-1; j++)
            {
                if (j == i)
                    continue;

                if (_performanceLogTimeStampNames[i] == _performanceLogTimeStampNames[j] && _performanceLogTimeStampNames[i+1] == _performanceLogTimeStampNames[j+1])
                {
                    if (j < i)
                    {
                        combinedWithPrevious = true;
                        break;
                    }
                    else
                    {
                        combinedDuration += _performanceLogTimeStamps[j + 1] - _performanceLogTimeStamps[j];
                        combinedCnt++;
                    }
                }
            }

            if (!combinedWithPrevious)
            {
                if (combinedCnt == 0)
                {
                    builder.AppendLine(string.Format("{0}=>{1} duration = {2}", _performanceLogTimeStampNames[i], _performanceLogTimeStampNames[i + 1], _performanceLogTimeStamps[i + 1] - _performanceLogTimeStamps[i]));
                }
                else
                {
                    combinedDuration += _performanceLogTimeStamps[i + 1] - _performanceLogTimeStamps[i];
                    builder.AppendLine(string.Format("{0}=>{1} duration = {2} in {3} entries", _performanceLogTimeStampNames[i], _performanceLogTimeStampNames[i + 1], combinedDuration, combinedCnt));
                }
            }
        }
        Debug.Log(builder.ToString());
    }
}
