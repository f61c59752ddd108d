/*
 * Turns CommandData objects into CRLF-framed JSON sent over a BalancedNetworkConnection, and
 * matches replies to their requests by a messageId field. Send waits out a minimum gap between
 * sends. SendNoTimeouts then stamps an id, writes the JSON, stores the request and its send time,
 * and may start a ResponseWaiter. Incoming bytes are split on CRLF, parsed, and routed through
 * OnCommandDataReceived. That method clears the waiter, fires one-shot listeners keyed by command,
 * and runs the callbacks keyed by messageId. Update must be called each frame: it pumps the
 * connection and resends any request whose waiter deadline has passed, under a fresh id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Utilities;
using Astrolords.Datatypes;
using UnityEngine;

public class NetworkCommands
{
    private BalancedNetworkConnection _connection;

    /// <summary>
    /// The subscription to the connection's raw data event at the end is undone only by Destroy.
    /// </summary>
    public NetworkCommands(BalancedNetworkConnection connection, 
        float waitingTimeout, List<ServerCommand> commandsWithoutResending,
        float minDelayBetweenSending, bool logging)
    {
        SetMinDelayBetweenCommands(minDelayBetweenSending);
        _logging = logging;
        _connection = connection;
        _commandsWithoutResending = commandsWithoutResending;
        SetWaitingCommandsTimeout(waitingTimeout);

        _callbacksByCommand = new Dictionary<ServerCommand, SendToServerResponseDelegate>();
        _callbacksByMessageId = new Dictionary<string, List<SendToServerResponseDelegate>>();
        _sentData = new Dictionary<string, CommandData>();
        _sentDataTimeStamps = new Dictionary<string, float>();
        _connection.OnDataReceived += OnRawDataReceived;
    }

    public delegate void SendToServerResponseDelegate(CommandData responseData, CommandData requestData);

    /// <summary>
    /// Returns response data associated with sent data, sent data, and time from sending to receiving in miliseconds
    /// </summary>
    public event Action<CommandData, CommandData, long> OnDataAsResponseReceived;
    public event Action<CommandData> OnDataReceived;
    public event Action<CommandData> OnDataSent;

    public bool IsConnected { get { return _connection.IsConnected; } }

    private bool _logging;
    public bool Logging
    {
        get { return _logging; }
        // Setting this also switches logging on the underlying connection, while the constructor
        // sets only the local flag.
        set { _logging = value; _connection.Logging = _logging; }
    }

    /// <summary>
    /// One buffer may hold several commands, so each CRLF-terminated piece is parsed on its own.
    /// Empty pieces, such as the tail after the last CRLF, are dropped. With delay emulation on,
    /// each parsed command is handed over after a fixed delay instead of at once.
    /// </summary>
    private void OnRawDataReceived(byte[] bytes, int length)
    {
        var data_text = Encoding.UTF8.GetString(bytes, 0, length);
        var commands = data_text.Split(new string[]{"\r\n"}, StringSplitOptions.RemoveEmptyEntries);

        foreach (var command in commands)
        {
            var data = CommandDataConverter.FromJsonStringToCommandData(command, "parsing command config");

            if (AppGlobalVariables.NETWORK_DELAY_EMULATION_ENABLED)
            {
                MonoBehaviourInstance.ExecuteAfterDelay(AppGlobalVariables.NETWORK_DELAY_EMULATION, () =>
                    OnCommandDataReceived(data));
            }
            else
            {
                OnCommandDataReceived(data);
            }
        }
    }

    /// <summary>
    /// Runs a JSON command through the same handling as received data, without the CRLF split or
    /// delay emulation.
    /// </summary>
    public void EmulateReceivingData(string jsonText)
    {
        var data = CommandDataConverter.FromJsonStringToCommandData(jsonText, "parsing command from emulation");
        OnCommandDataReceived(data);
    }

    public float LastCommandReceivingTime { get; private set; }

    /// <summary>
    /// Order matters here. The waiter is removed before any callback runs, so a reply stops
    /// resending even when no stored request matches it. Command listeners see the reply next, then
    /// the timing event. Only a reply whose messageId matches a stored request clears that request
    /// and runs the per-message callbacks.
    /// </summary>
    private void OnCommandDataReceived(CommandData data)
    {
        if (_logging)
        {
            Debug.Log(string.Format("[{0}] ({1}) Received from {3}: {2}", GetCurrTimeHumanReadable(), data.GetServerCommand(), data.ToJson(), _connection.IP));
        }

        var messageId = data.GetString("messageId");

        // Set for every received command, whether or not it matches a request.
        LastCommandReceivingTime = Time.realtimeSinceStartup;

        if (OnDataReceived != null)
        {
            OnDataReceived(data);
        }

        FinishWaitingResponse(messageId);

        CommandData prevData;
        _sentData.TryGetValue(messageId, out prevData);
        float prevSentTime;
        _sentDataTimeStamps.TryGetValue(messageId, out prevSentTime);

        // Command listeners are one-shot: the entry is removed before invoking, so a listener that
        // adds itself again during the call stays registered for the next reply.
        var command = data.GetServerCommand();
        if (_callbacksByCommand.ContainsKey(command))
        {
            var callback = _callbacksByCommand[command];
            _callbacksByCommand.Remove(command);
            if (callback != null)
                callback(data, prevData);
        }

        // Example: a request stamped at 12.30 s and a reply handled at 12.55 s give 0.25 s,
        // reported as 250 ms.
        var responseTime = ALNetwork.RealtimeSinceStartup - prevSentTime;
        if (OnDataAsResponseReceived != null)
            OnDataAsResponseReceived(data, prevData, (long)(responseTime*1000f));

        if (prevData == null) return;

        // Sent data and its timestamp are removed for every reply, with or without callbacks.
        _sentData.Remove(messageId);
        _sentDataTimeStamps.Remove(messageId);

        // The list is removed before calling, so each callback fires once per reply.
        if (_callbacksByMessageId.ContainsKey(messageId))
        {
            var callbacks = _callbacksByMessageId[messageId];
            _callbacksByMessageId.Remove(messageId);

            if (callbacks != null)
                foreach (var callback in callbacks)
                    if (callback != null)
                        callback(data, prevData);
        }
    }

    /// <summary>
    /// Several handlers for one command are combined into a single multicast delegate; the null
    /// placeholder lets += start the chain.
    /// </summary>
    public void AddCommandListener(ServerCommand command, SendToServerResponseDelegate onCommandReceived)
    {
        if (!_callbacksByCommand.ContainsKey(command))
        {
            _callbacksByCommand.Add(command, null);
        }
        _callbacksByCommand[command] += onCommandReceived;
    }
    
    /// <summary>
    /// Removing the last handler leaves a null entry, which OnCommandDataReceived removes and skips
    /// when that command next arrives.
    /// </summary>
    public void RemoveCommandListener(ServerCommand command, SendToServerResponseDelegate onCommandReceived)
    {
        if (_callbacksByCommand.ContainsKey(command))
        {
            _callbacksByCommand[command] -= onCommandReceived;
        }
    }

    static string GetCurrTimeHumanReadable()
    {
        return DateTime.Now.ToString("dd:MM:yyyy HH:mm:ss:fff");
    }

    /// <summary>
    /// Used only for log text; unlike HidePassword, it leaves the data unchanged.
    /// </summary>
    static string ToLogJson(CommandData data)
    {
        return data.ContainsKey("password") ? "{hidden: contains password}" : data.ToJson();
    }

    /// <summary>
    /// Returns the first key the sent-data dictionary enumerates, or an empty string when nothing
    /// is stored.
    /// </summary>
    public string OldestCommandId 
    { get 
    { 
        var id = string.Empty;

        foreach (var key in _sentData.Keys)
        {
            id = key;
            break;
        }
        return id;
    }}

    public IEnumerable<CommandData> CommandsUnderWaiting { get { return _sentData.Values; } }

    /// <summary>
    /// Returns the send stamp in milliseconds on the ALNetwork clock, or -1 when the id has no
    /// stored stamp, because it was never sent or was already answered.
    /// </summary>
    public long GetSentTime(string commandUnderWaitingMessageId)
    {
        float time;
        if (_sentDataTimeStamps.TryGetValue(commandUnderWaitingMessageId, out time))
            return (long) (1000f*time);

        return -1;
    }

    public void SetMinDelayBetweenCommands(float delay)
    {
        _minDelayBetweenSending = delay;
    }

    /// <summary>
    /// Callbacks are tied to the messageId, so they run only for the reply to this request, or for
    /// the reply to a resend of it.
    /// </summary>
    public void Send(CommandData data, params SendToServerResponseDelegate[] onResponse)
    {
        SendThrottled(() => SendNoTimeouts(data, onResponse));
    }

    /// <summary>
    /// Defers the send until more than the minimum delay has passed since the last send. For
    /// example, a last send at 10.0 s with a 0.2 s delay means it runs once the clock passes 10.2
    /// s.
    /// </summary>
    private void SendThrottled(Action send)
    {
        GameController.ExecuteAfterConditionSatisfied(() => ALNetwork.RealtimeSinceStartup > _lastSendingTime + _minDelayBetweenSending,
            send);
    }

    /// <summary>
    /// Overwrites the password in place, so the data object itself no longer holds it.
    /// </summary>
    public static void HidePassword(CommandData data)
    {
        if (data.ContainsKey("password"))
        {
            data.SetString("password", "Password is hidden");
        }
    }

    /// <summary>
    /// A caller-supplied messageId is kept. Otherwise a new GUID string is written into the data,
    /// so the same object sent again keeps that id.
    /// </summary>
    private bool SendNoTimeouts(CommandData data, params SendToServerResponseDelegate[] onResponse)
    {
        var messageId = data.GetString("messageId", string.Empty);

        if (string.IsNullOrEmpty(messageId))
        {
            var id = Guid.NewGuid();
            messageId = id.ToString();
            data.SetString("messageId", messageId);
        }

        var json = data.ToJson();

        if (_logging)
        {
            Debug.Log(string.Format("[{0}] ({1}) Sent to {3}: {2}", GetCurrTimeHumanReadable(), data.GetServerCommand(), ToLogJson(data), _connection.IP));
        }

        // CRLF ends each command; the receiving side splits on it.
        var buffer = Encoding.UTF8.GetBytes(json + '\r' + '\n');
        var res = _connection.SendData(buffer);

        // Stamped even when the write fails, so throttling also spaces out failed attempts.
        _lastSendingTime = ALNetwork.RealtimeSinceStartup;

        if (onResponse != null && onResponse.Length > 0)
        {
            if (!_callbacksByMessageId.ContainsKey(messageId))
            {
                _callbacksByMessageId.Add(messageId, new List<SendToServerResponseDelegate>());
            }
            foreach (var t in onResponse)
                if (t != null)
                    _callbacksByMessageId[messageId].Add(t);
        }

        // The request is stored whether or not the write succeeded. It therefore still counts as
        // waiting and, when a waiter was started, gets resent after the timeout.
        if (!_sentData.ContainsKey(messageId))
        {
            _sentData.Add(messageId, data);
            _sentDataTimeStamps.Add(messageId, ALNetwork.RealtimeSinceStartup);

            var command = data.GetServerCommand();
            // Resends run with _isResending set, which skips adding a second waiter; the existing
            // waiter gets a new deadline instead.
            if (!_commandsWithoutResending.Contains(command) && !AppGlobalVariables.DoNotResendCommands &&
                !_isResending)
                StartWaitingResponse(messageId, data);
        }
        else
        {
            // When the same id is sent again, only the stored data and its stamp are refreshed,
            // and no new waiter is added.
            _sentData[messageId] = data;
            _sentDataTimeStamps[messageId] = ALNetwork.RealtimeSinceStartup;
        }

        if (!res)
        {
            if(_logging)
                Debug.Log("Send failed");
        }
        else
        {
            if (OnDataSent != null)
                OnDataSent(data);
        }
        return res;
    }

    /// <summary>
    /// Must run every frame, because receiving and resend deadlines advance only here.
    /// </summary>
    public void Update()
    {
        _connection.Update();
        UpdateResendingCommands();
    }

    public void Destroy()
    {
        _connection.OnDataReceived -= OnRawDataReceived;
    }

    public void SetWaitingCommandsTimeout(float timeout)
    {
        _timeout = timeout;
    }

    /// <summary>
    /// Tracks one request awaiting a reply. EndWaitingTime is on Time.time, not on the ALNetwork
    /// clock used for send stamps.
    /// </summary>
    class ResponseWaiter
    {
        public string MessageId;
        public CommandData SentData;
        public float EndWaitingTime;
    }

    private float _minDelayBetweenSending;
    private float _lastSendingTime;
    private float _timeout;
    private Dictionary<ServerCommand, SendToServerResponseDelegate> _callbacksByCommand;
    private Dictionary<string, CommandData> _sentData;
    private Dictionary<string, float> _sentDataTimeStamps;
    private Dictionary<string, List<SendToServerResponseDelegate>> _callbacksByMessageId;
    private List<ServerCommand> _commandsWithoutResending;
    private readonly List<ResponseWaiter> _waiters = new List<ResponseWaiter>();
    private bool _isResending;

    /// <summary>
    /// The deadline is now plus the current timeout, so a later timeout change affects only new or
    /// resent waiters.
    /// </summary>
    private void StartWaitingResponse(string messageId, CommandData sentData)
    {
        var waiter = new ResponseWaiter();
        waiter.MessageId = messageId;
        waiter.SentData = sentData;
        waiter.EndWaitingTime = Time.time + _timeout;

        _waiters.Add(waiter);
    }

    /// <summary>
    /// Removes at most one waiter with this id; an unknown id leaves the list unchanged.
    /// </summary>
    private void FinishWaitingResponse(string messageId)
    {
        for (int i = _waiters.Count - 1; i >= 0; --i)
        {
            if (_waiters[i].MessageId != messageId) continue;

            _waiters.RemoveAt(i);
            break;
        }
    }

    private void UpdateResendingCommands()
    {
        for (int i = _waiters.Count - 1; i >= 0; --i)
        {
            // EndWaitingTime minus the timeout is when the waiter started, so this is the time
            // waited so far. The warning fires only in the frame that crosses 5 s. For example,
            // with a start at 100, a previous frame at 104.98 and this frame at 105.01 (deltaTime
            // 0.03), the values 5.01 > 5 and 4.98 ≤ 5 both hold.
            var elapsedTimeAfterDeadline = Time.time - (_waiters[i].EndWaitingTime - _timeout);
            if (elapsedTimeAfterDeadline > 5f &&
                elapsedTimeAfterDeadline - Time.deltaTime <= 5f)
                Debug.Log(string.Format("[{0}] ({1}) Waiting response longer than {3}s: {2}", GetCurrTimeHumanReadable(),
                    _waiters[i].SentData.GetServerCommand(), ToLogJson(_waiters[i].SentData), 5f));

            // Waiters whose deadline hasn't been reached are skipped; the others are resent and
            // get a new deadline.
            if (_waiters[i].EndWaitingTime > Time.time) continue;

            ResendCommand(_waiters[i]);
        }
    }

    /// <summary>
    /// Resends every waiter now, ignoring deadlines; only requests that got a waiter are included.
    /// </summary>
    public void ResendAllInProcessCommands()
    {
        for (int i = _waiters.Count - 1; i >= 0; --i)
        {
            ResendCommand(_waiters[i]);
        }
    }

    private void ResendCommand(ResponseWaiter waiter)
    {

        Debug.Log(string.Format("[{0}] ({1}) Command response not received, resending: {2}", GetCurrTimeHumanReadable(),
            waiter.SentData.GetServerCommand(), ToLogJson(waiter.SentData)));

        // setting new messageId for new command
        var prevMessageId = waiter.MessageId;
        // A fresh id lets a late reply to the old id be told apart from the resend's reply, and
        // the waiter follows the new id.
        waiter.SentData.Remove("messageId");
        waiter.SentData.SetString("messageId", Guid.NewGuid().ToString());
        var newMessageId = waiter.SentData.GetString("messageId");
        waiter.MessageId = newMessageId;

        // The flag is set around the throttled send itself, so SendNoTimeouts sees it and the
        // new id gets no second waiter; this one keeps tracking it.
        var sentData = waiter.SentData;
        SendThrottled(() =>
        {
            _isResending = true;
            SendNoTimeouts(sentData);
            _isResending = false;
        });
        // The deadline is reset at once, although the throttled send may run later.
        waiter.EndWaitingTime = Time.time + _timeout;

        List<SendToServerResponseDelegate> handlers;
        // Per-message callbacks move to the new id so they fire on the resend's reply; a reply to
        // the old id no longer finds them.
        if (_callbacksByMessageId.TryGetValue(prevMessageId, out handlers))
        {
            _callbacksByMessageId.Remove(prevMessageId);
            _callbacksByMessageId.Add(newMessageId, handlers);
        }
    }
}
