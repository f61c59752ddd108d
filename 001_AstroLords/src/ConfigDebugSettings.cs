/*
 * Builds, from the optional "LoggedCommandsForPlayers" array, a map from player name to the server
 * commands to log for that player. Each entry pairs a list of player names with integer command
 * codes, which are cast to ServerCommand. IsCommandLoggingEnabled returns false when no instance
 * has been built or the player has no entry.
 */
using System.Collections.Generic;
using AstroLords.Domain;
using Astrolords.Datatypes;

public class ConfigDebugSettings : BaseDataConfigInfo
{
    public static ConfigDebugSettings Instance { get; private set; }

    public ConfigDebugSettings(CommandData data) : base(data)
    {
        Instance = this;

        _loggedCommandsByPlayerName = new Dictionary<string, List<ServerCommand>>();

        var loggedCommands = data.GetArray("LoggedCommandsForPlayers", null);
        if(loggedCommands != null)
        {
            foreach (CommandData item in loggedCommands)
            {
                var playerNames = item.GetArray("PlayerNames", null);
                var cmds = item.GetArray("Commands", null);

                // Entries lacking either array are skipped rather than failing the load.
                if(playerNames == null || cmds == null)
                {
                    continue;
                }

                List<ServerCommand> loggedCommandsForPlayer = new List<ServerCommand>();
                foreach(int cmd in cmds)
                {
                    loggedCommandsForPlayer.Add((ServerCommand)cmd);
                }

                foreach(string playerName in playerNames)
                {
                    // All names in one entry share the same list instance. Dictionary.Add throws
                    // if a name appears again, whether in this entry or an earlier one.
                    _loggedCommandsByPlayerName.Add(playerName, loggedCommandsForPlayer);
                }
            }
        }
    }

    public static bool IsCommandLoggingEnabled(string playerName, ServerCommand cmd)
    {
        if(Instance == null)
        {
            return false;
        }

        List<ServerCommand> loggeedCommandsForPlayer;
        if(!Instance._loggedCommandsByPlayerName.TryGetValue(playerName, out loggeedCommandsForPlayer))
        {
            return false;
        }

        return loggeedCommandsForPlayer.Contains(cmd);
    }

    Dictionary<string, List<ServerCommand>> _loggedCommandsByPlayerName;
}
