/*
 * Keeps a rolling 30-second log of commands sent to the server, answered by it and pushed from it,
 * and turns that log into a text summary of counts, estimated sizes and response waiting times.
 * Entries are appended with the current server tick. Each public call first drops entries older
 * than the window from the front of the list, which relies on ticks never going backwards between
 * appends. GetCommandStatistics groups the surviving entries by kind and by command type.
 */
using System.Collections.Generic;
using System.Text;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Extension;

public class CommandsStatistics
{
    /// <summary>
    /// Window length in the same units as AppGlobalVariables.ServerTick, which the report text
    /// treats as milliseconds.
    /// </summary>
    const long RememberingDuration = 30000; // 30 sec

    enum Type { Sent, Response, Notification }

    class CommandContainer
    {
        public CommandData data;
        public long ResponseWaitingTime;
        public long Timestamp;
        public Type type;
    }

    static List<CommandContainer> _recentCommands = new List<CommandContainer>();

    public static void OnCommandSent(CommandData data)
    {
        RemoveOutdated();

        CommandContainer com = new CommandContainer();
        com.data = data;
        // -1 marks an entry with no waiting time; only Response entries carry a real one.
        com.ResponseWaitingTime = -1;
        com.Timestamp = AppGlobalVariables.ServerTick;
        com.type = Type.Sent;

        _recentCommands.Add(com);
    }

    public static void OnCommandReceived(CommandData data, long waitingResponseDuration)
    {
        RemoveOutdated();

        CommandContainer com = new CommandContainer();
        com.data = data;
        com.Timestamp = AppGlobalVariables.ServerTick;

        // A negative waiting duration means the message was not a reply to a request, so it is
        // stored as a notification; zero or more makes it a response.
        if (waitingResponseDuration < 0)
        {
            com.ResponseWaitingTime = -1;
            com.type = Type.Notification;
        }
        else
        {
            com.ResponseWaitingTime = waitingResponseDuration;
            com.type = Type.Response;
        }

        _recentCommands.Add(com);
    }

    public static string GetCommandStatistics()
    {
        RemoveOutdated();

        int cntSent = 0;
        int cntResponse = 0;
        int cntNotification = 0;

        long sizeSent = 0;
        long sizeResponse = 0;
        long sizeNotification = 0;

        Dictionary<ServerCommand, int> sendCommands = new Dictionary<ServerCommand, int>();
        Dictionary<ServerCommand, long> sendCommandsSize = new Dictionary<ServerCommand, long>();

        Dictionary<ServerCommand, int> receivedCommands = new Dictionary<ServerCommand, int>();
        Dictionary<ServerCommand, long> receivedCommandsSize = new Dictionary<ServerCommand, long>();
        Dictionary<ServerCommand, long> receivedCommandsWaitingTime = new Dictionary<ServerCommand, long>();

        Dictionary<ServerCommand, int> notifiedCommands = new Dictionary<ServerCommand, int>();
        Dictionary<ServerCommand, long> notifiedCommandsSize = new Dictionary<ServerCommand, long>();

        foreach (var com in _recentCommands)
        {
            var type = com.data.GetServerCommand();

            // Size is an estimate: the JSON text length times two bytes per character. A
            // 50-character payload counts as 100 bytes, however it is encoded on the wire.
            int bytesPerChar = 2;
            long dataSize = com.data.ToJson().Length * bytesPerChar;

            switch (com.type)
            {
                case Type.Sent:
                    cntSent++;
                    sizeSent += dataSize;

                    if (!sendCommands.ContainsKey(type))
                    {
                        sendCommands.Add(type, 0);
                        sendCommandsSize.Add(type, 0);
                    }
                    sendCommands[type]++;
                    sendCommandsSize[type] += dataSize;

                    break;

                case Type.Response:
                    cntResponse++;
                    sizeResponse += dataSize;

                    if (!receivedCommands.ContainsKey(type))
                    {
                        receivedCommands.Add(type, 0);
                        receivedCommandsSize.Add(type, 0);
                        receivedCommandsWaitingTime.Add(type, 0);
                    }
                    receivedCommands[type]++;
                    receivedCommandsSize[type] += dataSize;
                    receivedCommandsWaitingTime[type] += com.ResponseWaitingTime;

                    break;

                case Type.Notification:
                    cntNotification++;
                    sizeNotification += dataSize;

                    if (!notifiedCommands.ContainsKey(type))
                    {
                        notifiedCommands.Add(type, 0);
                        notifiedCommandsSize.Add(type, 0);
                    }
                    notifiedCommands[type]++;
                    notifiedCommandsSize[type] += dataSize;

                    break;
            }
        }

        long averageWaiting = 0;
        // Iterates over a copy of the keys because the loop writes back into the dictionary. Each
        // total is added to the overall sum before it is divided, so the overall figure averages
        // per response, not per command type. Example: one type answered after 10 and 20 and
        // another after 31 give per-type averages of 15 and 31, and an overall (10+20+31)/3 = 20
        // with integer division.
        foreach (var type in new List<ServerCommand>(receivedCommands.Keys))
        {
            averageWaiting += receivedCommandsWaitingTime[type];
            receivedCommandsWaitingTime[type] /= receivedCommands[type];
        }
        // Prevents division by zero when the window holds no responses; the overall average then
        // stays 0.
        if (cntResponse > 0)
        {
            averageWaiting /= cntResponse;
        }

        StringBuilder result = new StringBuilder();
        result.AppendFormat("Commands statistics in last {0} msec: there where\n", RememberingDuration);
        result.AppendFormat("sent {0} commands, total size {1} bytes\n", cntSent, sizeSent);
        foreach (var type in sendCommands.Keys)
        {
            result.AppendFormat("cmd = {0}, count = {1}, total size = {2}\n", type, sendCommands[type], sendCommandsSize[type]);
        }
        result.AppendFormat("received {0} commands, total size {1} bytes, average waiting = {2}\n", cntResponse, sizeResponse, averageWaiting);
        foreach (var type in receivedCommands.Keys)
        {
            result.AppendFormat("cmd = {0}, count = {1}, total size = {2}, average waiting = {3}\n", type, receivedCommands[type], receivedCommandsSize[type], receivedCommandsWaitingTime[type]);
        }
        result.AppendFormat("was notified with {0} commands, total size {1} bytes\n", cntNotification, sizeNotification);
        foreach (var type in notifiedCommands.Keys)
        {
            result.AppendFormat("cmd = {0}, count = {1}, total size = {2}\n", type, notifiedCommands[type], notifiedCommandsSize[type]);
        }
        return result.ToString();
    }

    private static void RemoveOutdated()
    {
        // Removes from the front only while the oldest entry is older than the window. At tick
        // 40000, an entry stamped 9999 goes because 9999+30000 < 40000, while one stamped 10000
        // stays.
        while (_recentCommands.Count > 0 && _recentCommands[0].Timestamp + RememberingDuration < AppGlobalVariables.ServerTick)
        {
            _recentCommands.RemoveAt(0);
        }
    }
}
