/*
 * Keeps a TLS-over-TCP client connection, optionally deflate-compressed, and turns it into events
 * for connecting, disconnecting, restoring and received data. Connect runs its crossdomain policy
 * check and blocking TCP connect on a background thread, then does the TLS handshake on the main
 * thread and sets IsConnected. Update, called each frame, folds socket state and read failures
 * into IsConnected and reads any waiting data until a CRLF ends the buffer. Changes of IsConnected
 * raise the events. An unplanned disconnect starts a chain of restore attempts to the last address
 * until one succeeds or the tries run out.
 */
using System;
using System.Net.Security;
using System.Net.Sockets;
using UnityEngine;
using System.Security.Cryptography.X509Certificates;
using ICSharpCode.SharpZipLib.Zip.Compression;
using Assets.Scripts.Utilities;

public class NetworkConnection
{
    public event Action<byte[], int> OnDataReceived;
    public event Action OnConnected;
    public event Action OnConnectionRestored;
    public event Action OnDisconnected;
    public event Action OnRestoringFailed;

    // io
    private const int MaxReceivedBytes = 1024*1024*5;
    // The most plain text one TLS record carries: each read asks for at least this much, so the TLS
    // stream keeps none of a record back once the socket is read empty.
    private const int MaxTlsRecordBytes = 16384;

    private TcpClient _connection;
    private SslStream _sslStream;
    private bool _logging;
    private bool _zip;

    /// <summary>
    /// Start of the current Connect call on the ALNetwork clock, read by ConnectionProgress.
    /// </summary>
    private float _startConnectnigTimestamp;

    /// <summary>
    /// Set by Disconnect and cleared after a successful handshake. While set, the disconnect path
    /// neither starts restore attempts nor reports restore failure.
    /// </summary>
    private bool _disconnectedManually;
    private byte[] _receivedDataBuffer = new byte[MaxReceivedBytes];
    private byte[] _unzippedBytes = new byte[MaxReceivedBytes];

    private Inflater _decompresser;

    /// <summary>
    /// Realtime at which a drop of TcpClient.Connected was first seen, or -1 when no drop is being
    /// timed.
    /// </summary>
    private float _disconnectionTime = -1;
    /// <summary>
    /// Seconds a drop must last before it counts; 1 unless changed by
    /// SetDisconnectionAdmittingTimeout.
    /// </summary>
    private float _disconnectionAdmittingTimeout = 1;
    /// <summary>
    /// Debounced form of TcpClient.Connected that stays true for the admitting timeout after the
    /// socket reports a drop.
    /// </summary>
    private bool _TCPClientConnectedWithDisconnectionTimeout;
    private int _restoreConnectionRemainingTriesCount;
    private float _currReconnectTimestamp;

    /// <summary>
    /// While any of these three flags is set, IsConnected is forced false; the successful handshake
    /// clears them.
    /// </summary>
    private bool _socketReadFailed = false;
    private bool _socketReadZeroPackages = false;
    private bool _internetUnavailable = false;

    public NetworkConnection(float connectionTimeout, 
        int restoreConnectionTriesCount, 
        bool zip,
        bool logging)
    {
        _logging = logging;
        ConnectionTimeout = connectionTimeout;
        RestoreConnectionTriesCount = restoreConnectionTriesCount;
        _zip = zip;
    }

    public bool Logging { get { return _logging; } set { _logging = value; } }
    /// <summary>
    /// Fraction of ConnectionTimeout elapsed since Connect began, not clamped. With a 10 s timeout,
    /// 2.5 s in gives 0.25, and the value passes 1 after the timeout.
    /// </summary>
    public float ConnectionProgress { get { return (ALNetwork.RealtimeSinceStartup - _startConnectnigTimestamp) / ConnectionTimeout; } }
    /// <summary>
    /// Returns at once. onResponse runs on a background thread for policy or TCP failures, and on
    /// the main thread after the handshake.
    /// </summary>
    public void Connect(string ip, int port, int policyPort, Action<bool> onResponse)
    {
        if (_logging)
            Debug.Log(string.Format("TCP Started connecting to {0}:{1}", ip, port));

        _startConnectnigTimestamp = ALNetwork.RealtimeSinceStartup;

        Action tryConnectToIpAction = () =>
        {
            IsConnecting = true;
            IP = ip;
            Port = port;
            PolicyPort = policyPort;
            // The timeout is passed in milliseconds, so a 5 s ConnectionTimeout becomes 5000.
            var policy_check_res = CrossdomainPolicyController.LoadCrossdomain(IP, PolicyPort, (int)(ConnectionTimeout*1000f));

            if (!policy_check_res)
            {
                IsConnecting = false;

                if (_logging)
                    Debug.Log("NetworkConnection.Connect failed. Crossdomain policy check not passed.");

                if (onResponse != null)
                    onResponse(false);

                return;
            }

            // Closes any previous client and TLS stream before replacing them, and clears the
            // debounced connected flag.
            CloseStreams();

            // init connection
            _connection = new TcpClient();
            // One-second socket timeouts bound blocking reads and writes, and NoDelay sends small
            // commands without waiting to batch them.
            _connection.SendTimeout = 1000;
            _connection.ReceiveTimeout = 1000;
            _connection.NoDelay = true;
            _sslStream = null;

            if (_logging)
                Debug.Log("TCP connect started");

            try
            {
                _connection.Connect(ip, port);
            }
            catch (Exception e)
            {
                IsConnecting = false;

                if (_logging)
                    Debug.Log("NetworkConnection.Connect failed. Wrong or non-responsive adress = " + ip + ":" + port + " exception = " + e.Message);

                if (onResponse != null)
                    onResponse(false);

                return;
            }

            if (_logging)
                Debug.Log("TCP connect succeeded");

            // IsConnecting covers only the policy check and the TCP connect; it is already false
            // during the handshake.
            IsConnecting = false;

            // ssl - call in main thread, NetworkStream constructor is a member of MarshalByRefObject class and must be run only in main thread
            MonoBehaviourInstance.ExecuteInMainThread(() =>
            {
                try
                {
                    _sslStream = new SslStream(_connection.GetStream(), false);
                    _sslStream.AuthenticateAsClient(ip);
                }
                catch (Exception e)
                {
                    if (_logging)
                        Debug.Log("NetworkConnection.Connect failed. TLS handshake error, exception = " + e.Message);

                    // The closed objects stay referenced, but CloseStreams clears the debounced
                    // flag, so the next UpdateIsConnected reports not connected.
                    CloseStreams();

                    if (onResponse != null)
                        onResponse(false);

                    return;
                }

                // init vars
                _socketReadFailed = false;
                _socketReadZeroPackages = false;
                _internetUnavailable = false;
                _disconnectedManually = false;
                // Each successful connection refills the restore budget.
                _restoreConnectionRemainingTriesCount = RestoreConnectionTriesCount;

                if (_zip)
                {
                    // A new Inflater per connection makes decompression state start fresh with the
                    // new stream.
                    _decompresser = new Inflater();
                    AstrolordsArchivator.InitDeflater();
                }

                // Setting IsConnected here raises OnConnected before onResponse runs.
                if (_connection.Connected)
                    IsConnected = true;

                if (onResponse != null)
                    onResponse(IsConnected);
            });
        };

        // BeginInvoke runs the delegate on a thread-pool thread. EndInvoke in the completion
        // callback finishes the async call and rethrows any exception from it there.
        tryConnectToIpAction.BeginInvoke((asyncResult) =>
        {
            tryConnectToIpAction.EndInvoke(asyncResult);
        },
        null);
    }

    /// <summary>
    /// Marks the drop as manual before IsConnected goes false, so CallOnDisconnected neither
    /// restores nor reports restore failure.
    /// </summary>
    public void Disconnect()
    {
        if (_logging)
            Debug.Log(string.Format("TCP Started disconnecting from ip {0}:{1}", IP, Port));
        _disconnectedManually = true;
        CloseStreams();
        _sslStream = null;
        _connection = null;
        IsConnected = false;
    }

    /// <summary>
    /// Leaves the fields set; callers that want them gone set them to null afterwards.
    /// </summary>
    private void CloseStreams()
    {
        if (_sslStream != null)
            _sslStream.Close();

        if (_connection != null)
            _connection.Close();

        _TCPClientConnectedWithDisconnectionTimeout = false;
    }

    /// <summary>
    /// Closes the streams without marking the drop manual, so the next UpdateIsConnected reports a
    /// loss and the restore path runs as for a real drop.
    /// </summary>
    public void DebugEmulateDisconnect()
    {
        CloseStreams();
    }

    /// <summary>
    /// Returns false without writing while disconnected. A failed write sets IsConnected false,
    /// which raises OnDisconnected and may start restoring.
    /// </summary>
    public bool SendData(byte[] data)
    {
        if (!IsConnected)
        {
            if (_logging)
                Debug.Log("NetworkConnection.SendData failed, IsConnected=false");

            return false;
        }

        int length = 0;

        if (_zip)
        {
            // The compressed length can be shorter than the returned array, so only Length bytes
            // are written.
            var zipInfo = AstrolordsArchivator.ZipBytes(data);
            data = zipInfo.ArrayByte;
            length = zipInfo.Length;
        }
        else
        {
            length = data.Length;
        }

        try
        {
            _sslStream.Write(data, 0, length);
            _sslStream.Flush();
        }


        catch (Exception ex)
        {
            if (_logging)
                Debug.Log("NetworkConnection.SendData failed, exception = " + ex);

            IsConnected = false;
            return false;
        }

        return true;
    }

    public void Update()
    {
        UpdateIsConnected();
        ReceiveDataIfExists();
    }

    /// <summary>
    /// Reads one CRLF-terminated batch per call and hands it to OnDataReceived; partial data keeps
    /// the loop reading until the terminator arrives.
    /// </summary>
    private void ReceiveDataIfExists()
    {
        if (!IsConnected)
            return;

        // Polled each frame; returns at once so an idle frame does not block on the read timeout.
        // Reads take whole records (MaxTlsRecordBytes), so what the socket holds is all that waits.
        if (_connection.Available == 0)
            return;

        int decompressedLength = 0;
        int compressedLength = 0;
        // Starts with room for two records. For example, at position 20000 in 32768 bytes only
        // 12768 remain, below 16384, so the array doubles to 65536 before the read.
        byte[] readByteArray = new byte[MaxTlsRecordBytes*2];
        int position = 0;
        int zeroCounter = 0;

        // read until received message ends with \r\n
        do
        {
            int currentDecompressedLength;
            try
            {
                if (readByteArray.Length - position < MaxTlsRecordBytes)
                    readByteArray = UpByteArray(readByteArray);

                compressedLength = _sslStream.Read(readByteArray, position, readByteArray.Length - position);

                if (_zip)
                {
                    // The inflater is given only the bytes just read, from the old position
                    // onward.
                    _decompresser.SetInput(readByteArray, position, compressedLength);
                }

                position += compressedLength;

                if (_zip)
                {
                    // The output buffer doubles only when completely full, so Inflate always has
                    // space to write.
                    if (decompressedLength == _unzippedBytes.Length)
                        _unzippedBytes = UpByteArray(_unzippedBytes);

                    currentDecompressedLength = _decompresser.Inflate(_unzippedBytes, decompressedLength, _unzippedBytes.Length - decompressedLength);
                }
                else
                {
                    // Without compression the read buffer itself becomes the output, so
                    // decompressedLength counts raw bytes read.
                    _unzippedBytes = readByteArray;
                    currentDecompressedLength = compressedLength;
                }
            }
            catch (Exception ex)
            {
                // A read exception marks the connection failed, and UpdateIsConnected then drops
                // IsConnected. The partial data is discarded.
                _socketReadFailed = true;
                Debug.Log("Socket read failed, exception = " + ex.Message);
                return;
            }

            // More than 50 rounds yielding nothing set a flag that UpdateIsConnected turns into a
            // disconnect.
            if (currentDecompressedLength == 0)
            {
                zeroCounter++;

                if (zeroCounter > 50)
                {
                    _socketReadZeroPackages = true;
                    return;
                }
            }

            decompressedLength += currentDecompressedLength;
        }
        while (decompressedLength < 2 || _unzippedBytes[decompressedLength - 1] != '\n' || _unzippedBytes[decompressedLength - 2] != '\r');
        // parse data

        if (OnDataReceived != null)
            OnDataReceived(_unzippedBytes, decompressedLength);
    }

    /// <summary>
    /// Doubles capacity and keeps the existing bytes at the same offsets.
    /// </summary>
    static byte[] UpByteArray(byte[] inputArray)
    {
        var newArray = new byte[inputArray.Length*2];
        Buffer.BlockCopy(inputArray, 0, newArray, 0, inputArray.Length);
        return newArray;
    }

    public void SetDisconnectionAdmittingTimeout(float delay)
    {
        _disconnectionAdmittingTimeout = delay;
    }

    /// <summary>
    /// Example with a 1 s admitting timeout: a drop first seen at 50.0 only records the time.
    /// Frames up to 51.0 keep the flag true, and the first frame after 51.0 clears it and resets
    /// the timer.
    /// </summary>
    void UpdateTCPClientDisconnectTimeout()
    {
        if (_connection == null)
            return;

        bool connected = false;

        // Any exception while reading Connected counts as not connected.
        try
        {
            connected = _connection.Connected;
        }
        catch
        {
        }

        if (_TCPClientConnectedWithDisconnectionTimeout && !connected)
        {
            if (_disconnectionTime < 0)
            {
                _disconnectionTime = UnityEngine.Time.realtimeSinceStartup;
            }
            else if (_disconnectionTime + _disconnectionAdmittingTimeout < UnityEngine.Time.realtimeSinceStartup)
            {
                _disconnectionTime = -1;
                _TCPClientConnectedWithDisconnectionTimeout = false;
            }
        }
        else
        {
            _TCPClientConnectedWithDisconnectionTimeout = connected;
        }
    }

    /// <summary>
    /// Also requires both stream objects, so Disconnect, which sets them to null, drops the
    /// connection even before the debounce runs out.
    /// </summary>
    void UpdateIsConnected()
    {
        UpdateTCPClientDisconnectTimeout();

        bool TCPClientIsConnected;

        try
        {
            TCPClientIsConnected = (_connection != null) && _sslStream != null && _TCPClientConnectedWithDisconnectionTimeout;
        }
        catch
        {
            TCPClientIsConnected = false;
            Debug.Log("_connection.Connected thrown an error.");
        }

        IsConnected = TCPClientIsConnected && !_socketReadFailed && !_socketReadZeroPackages && !_internetUnavailable;
    }

    public string IP { get; private set; }
    public int Port { get; private set; }
    public int PolicyPort { get; private set; }
    public float ConnectionTimeout { get; private set; }
    public float RestoreConnectionProgress
    {
        get
        {
            if (!IsRestoringConnection)
                return 0;

            float progress = Mathf.Clamp01((ALNetwork.RealtimeSinceStartup - _currReconnectTimestamp) / ConnectionTimeout);

            // Example with 3 tries: during the first attempt 2 remain, giving progress/3; during
            // the second 1 remains, giving (1 + progress)/3.
            return (RestoreConnectionTriesCount - _restoreConnectionRemainingTriesCount - 1 + progress) / RestoreConnectionTriesCount;
        }
    }

    public int RestoreConnectionTriesCount { get; private set; }

    /// <summary>
    /// Tries to restore connection to last used ip.
    /// Can be interrupted by Disconnect() method.
    /// </summary>
    private void StartRestoringConnection()
    {
        if (_logging)
            Debug.Log("NetworkConnection.StartRestoringConnection tries count = " + _restoreConnectionRemainingTriesCount);

        IsRestoringConnection = true;
        // The budget is spent before the attempt, so reaching 0 remaining after a failure ends
        // restoring.
        _restoreConnectionRemainingTriesCount -= 1;
        _currReconnectTimestamp = ALNetwork.RealtimeSinceStartup;

        Connect(IP, Port, PolicyPort, (success) =>
        {
            if (success)
            {
                IsRestoringConnection = false;

                if (OnConnectionRestored != null)
                    OnConnectionRestored();
            }
            else
            {
                if (_restoreConnectionRemainingTriesCount <= 0)
                {
                    IsRestoringConnection = false;
                    CallOnRestoringFailed();
                }
                else
                {
                    // Failure may be reported on a background thread, so the retry is scheduled
                    // from the main thread. It waits until ConnectionTimeout has passed since this
                    // attempt started, spacing attempts at least that far apart.
                    MonoBehaviourInstance.ExecuteInMainThread(() =>
                    {
                        GameController.ExecuteAfterConditionSatisfied(
                            () => ALNetwork.RealtimeSinceStartup - _currReconnectTimestamp > ConnectionTimeout,
                            StartRestoringConnection);
                    });

                }
            }
        });
    }

    private bool _isConnected;
    public bool IsConnected
    {
        get { return _isConnected; }
        set
        {
            // Events fire only on a change, so repeated settings of the same value from
            // UpdateIsConnected raise nothing.
            if (_isConnected == value) return;
            _isConnected = value;

            if (_logging)
                Debug.Log("NetworkConnection.IsConnected set to " + _isConnected);

            if (_isConnected)
            {
                CallOnConnected();
            }
            else
            {
                CallOnDisconnected();
            }
        }
    }

    public bool IsConnecting { get; private set; }
    public bool IsRestoringConnection { get; private set; }

    private void CallOnConnected()
    {
        if (_logging)
            Debug.Log(string.Format("NetworkConnection.OnConnected to ip {0}:{1}", IP, Port));

        if (OnConnected != null)
            OnConnected();
    }

    private void CallOnDisconnected()
    {
        if (_logging)
            Debug.Log(string.Format("NetworkConnection.OnDisconnected from ip {0}:{1}", IP, Port));

        bool restoring = false;

        // Restoring starts before OnDisconnected is raised, so handlers see IsRestoringConnection
        // already true.
        if (_restoreConnectionRemainingTriesCount > 0 && !_disconnectedManually)
        {
            StartRestoringConnection();
            restoring = true;
        }

        if (OnDisconnected != null)
            OnDisconnected();

        // With no tries left after an unplanned drop, failure is reported right after
        // OnDisconnected.
        if (!restoring && !_disconnectedManually)
        {
            CallOnRestoringFailed();
        }
    }

    private void CallOnRestoringFailed()
    {
        if (_logging)
            Debug.Log(string.Format("NetworkConnection.OnRestoringFailed from ip {0}:{1}", IP, Port));

        if (OnRestoringFailed != null)
            OnRestoringFailed();
    }
}
