/*
 * Exercises the game's network layers from a MonoBehaviour. Start builds a load-balanced
 * connection and a command layer on top of it. Update pumps whichever connections exist each
 * frame, maps keys 1 to 6 to balancer switches and maps Return to a heartbeat with a response
 * callback. Other helpers test login through ALNetwork, hand-framed JSON over a balanced
 * connection, and a disconnect-and-restore cycle on a plain connection. That cycle's outcome is
 * reported through OnConnected, OnRestoringFailed and a flag.
 */
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using Astrolords.Datatypes;
using Assets.Scripts.Utilities;
using UnityEngine;
using System;
using System.Text;

public class NetworkTest : MonoBehaviour
{
    /// <summary>
    /// Set only by TestConnectToDevelOverTCP; Update pumps it each frame while it is non-null.
    /// </summary>
    private NetworkConnection _connection;
    /// <summary>
    /// Set by TestCommandDataToBytes or TestBalancedNetworkConnection, pumped in Update and
    /// switched there with keys 1 to 6.
    /// </summary>
    private BalancedNetworkConnection _balancersConnection;
    /// <summary>
    /// Update reads this field and sends a heartbeat over it when Return is released.
    /// </summary>
    private NetworkCommands _commands;
    /// <summary>
    /// Assigned in the inspector and handed to the two auth managers in GetAuthTypeManager that
    /// take a web login receiver.
    /// </summary>
    [SerializeField]
    private WebLoginReceiver _webLoginListener;
    /// <summary>
    /// Holds the ALNetwork built in TestLoggingIn; the later calls in that method go through
    /// ALNetwork's static members instead.
    /// </summary>
    private ALNetwork _serverConnection;

    public NetworkTest()
    {
        
    }

    void Start()
    {
        // Of the test helpers, only this one runs from Start.
        TestBalancedNetworkConnection();
    }

    void TestLoggingIn(AuthType type)
    {
        // Builds ALNetwork over a host list and two ports, then sets the static auth manager
        // before Connect. The connect callback sends ServerReady whatever its success value.
        _serverConnection = new ALNetwork(new List<string>
        {
            "203.0.113.16",
            "203.0.113.50",
            "203.0.113.63",
        }, 443, 80, true);
        ALNetwork.AuthTypeManager = GetAuthTypeManager(type);
        ALNetwork.Connect(delegate(bool success)
        {
            ALNetwork.Send(new CommandData(ServerCommand.ServerReady));
        });
        // Only LOGIN submits credentials here, with a callback that logs whether they were
        // accepted; any other type does nothing further in this method.
        switch (type)
        {
            case AuthType.LOGIN:
                {
                    ALNetwork.SetLoginPassword("test_user", "PASSWORD_PLACEHOLDER", delegate(bool success1, string error)
                    {
                        Debug.Log("login/pass accepted = " + success1);
                    });
                } break;
            default: { } break;

        }
    }

    /// <summary>
    /// Returns a fresh manager for each known AuthType. An unlisted type yields null, which
    /// TestLoggingIn still assigns to ALNetwork.AuthTypeManager.
    /// </summary>
    AuthTypeManager GetAuthTypeManager(AuthType type)
    {
        switch(type)
        {
            case AuthType.LOGIN: { return new LoginPassAuthManager(); }
            case AuthType.TWITTER: { return new TwitterAuthManager(); }
            case AuthType.VK: { return new VKAuthManager(); }
            case AuthType.FACEBOOK: { return new FBAuthManager(); }
            case AuthType.GOOGLE: { return new GoogleAuthManager(); }
            case AuthType.DEVICE: { return new DeviceIDAuthManager(); }
            case AuthType.RALMETEC: { return new RALMETECAuthManager(); }
            case AuthType.STEAM: { return new SteamAuthManager(); }
            case AuthType.EVVITRA: { return new EvvitraAuthManager(_webLoginListener); }
            case AuthType.GAMEXP: { return new GameXPAuthManager(_webLoginListener); }
            default: { return null; }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The connection objects advance only through these per-frame Update calls.
        if(_connection != null)
        {
            _connection.Update();
        }

        if(_balancersConnection != null)
        {
            _balancersConnection.Update();
            // GetKeyUp fires once per release, so each key press causes one switch; keys 1 to 6
            // map to balancer indices 0 to 5.
            if (Input.GetKeyUp(KeyCode.Alpha1))
            {
                _balancersConnection.ChangeBalancer(0);
            }
            if (Input.GetKeyUp(KeyCode.Alpha2))
            {
                _balancersConnection.ChangeBalancer(1);
            }
            if (Input.GetKeyUp(KeyCode.Alpha3))
            {
                _balancersConnection.ChangeBalancer(2);
            }
            if (Input.GetKeyUp(KeyCode.Alpha4))
            {
                _balancersConnection.ChangeBalancer(3);
            }
            if (Input.GetKeyUp(KeyCode.Alpha5))
            {
                _balancersConnection.ChangeBalancer(4);
            }
            if (Input.GetKeyUp(KeyCode.Alpha6))
            {
                _balancersConnection.ChangeBalancer(5);
            }
        }

        if(_commands != null)
        {
            // The callback passed to Send logs the response that is matched to this request.
            if(Input.GetKeyUp(KeyCode.Return))
            {
                var data = new CommandData(ServerCommand.Heartbeat);
                _commands.Send(data, (responseData, requestData) =>
                {
                    Debug.Log("Response by messageId received, json = \n" + responseData.ToJson());
                });
                Debug.Log("sent heartbeat command");
            }
        }
    }

    private void TestSendingCommandDataAndCallbacks()
    {
        // This connection is reachable only through _commands, so Update's balancer pumping and
        // key switching do not apply to it.
        var connection = new BalancedNetworkConnection(new List<string>
        {
            "203.0.113.16",
            "203.0.113.50",
            "203.0.113.63"
        }, 443, 80, 300, true, true);
        _commands = new NetworkCommands(connection, 45, new List<ServerCommand>(), 0f, false);
        // After connecting, this shows both response routes. A heartbeat with its own callback,
        // then a Login sent without a callback but caught by a listener registered for that
        // command, then a second heartbeat.
        connection.Connect(success =>
        {
            var data = new CommandData(ServerCommand.Heartbeat);
            _commands.Send(data, (responseData, requestData) =>
            {
                Debug.Log("Response by messageId received, json = \n" + responseData.ToJson());
            });
            Debug.Log("sent heartbeat command");
            _commands.AddCommandListener(ServerCommand.Login, (responseData, requestData) =>
            {
                Debug.Log("Response by command received, json = \n" + responseData.ToJson());
            });
            var data2 = new CommandData(ServerCommand.Login);
            _commands.Send(data2);
            Debug.Log("sent Login command");
            var data3 = new CommandData(ServerCommand.Heartbeat);
            _commands.Send(data3, (responseData, requestData) =>
            {
                Debug.Log("Response by messageId received, json = \n" + responseData.ToJson());
            });
            Debug.Log("sent heartbeat command again");
        });
    }

    private void TestCommandDataToBytes(bool zip)
    {
        // Skips NetworkCommands and writes raw bytes; zip is passed straight through as the fifth
        // constructor argument.
        _balancersConnection = new BalancedNetworkConnection(new List<string>
                                            {
                                                "203.0.113.16",
                                                "203.0.113.50",
                                                "203.0.113.63"
                                            }, 443, 80, 300, zip, true);
        _balancersConnection.Connect(success =>
        {
            Debug.Log("Balancer connected");
            // Each received buffer is decoded as UTF-8 and split on CRLF, and every non-empty
            // piece is parsed as one command. For example, two JSON objects each followed by CRLF
            // yield two parsed commands.
            _balancersConnection.OnDataReceived += (receivedBytes, receivedBytesLength) =>
            {
                Debug.Log(string.Format("data received, length = {0}", receivedBytesLength));
                var jsonString = System.Text.Encoding.UTF8.GetString(receivedBytes, 0, receivedBytesLength);
                var tExpressionsArray = jsonString.Split(new[] { "\r\n" }, System.StringSplitOptions.RemoveEmptyEntries);
                foreach (var tExpression in tExpressionsArray)
                {
                    var commandDataReceived = CommandDataConverter.FromJsonStringToCommandData(tExpression,
                                                                   "parsing command config");
                    Debug.Log("Received json = \n" + commandDataReceived.ToJson());

                }
            };
            // Two heartbeats are sent, 2 s and 6 s after connecting. Each is built by hand with
            // cmd as the Heartbeat value, a fresh GUID string as messageId, and a CRLF terminator
            // to match the framing parsed above.
            MonoBehaviourInstance.ExecuteAfterDelay(2f, () =>
            {
                var data = new CommandData();
                data.SetInt("cmd", (int)ServerCommand.Heartbeat);
                var messageId = Guid.NewGuid();
                data.SetString("messageId", messageId.ToString());
                var bytes = Encoding.UTF8.GetBytes(data.ToJson() + '\r' + '\n');
                // SendData returns false when the bytes were not sent; in that case nothing is
                // logged.
                var success2 = _balancersConnection.SendData(bytes);
                if(success2)
                {
                    Debug.Log("Test heartbeat command sent");
                }
            });
            MonoBehaviourInstance.ExecuteAfterDelay(6f, () =>
            {
                var data = new CommandData();
                data.SetInt("cmd", (int)ServerCommand.Heartbeat);
                var messageId = Guid.NewGuid();
                data.SetString("messageId", messageId.ToString());
                var bytes = Encoding.UTF8.GetBytes(data.ToJson() + '\r' + '\n');
                var success2 = _balancersConnection.SendData(bytes);
                if (success2)
                {
                    Debug.Log("Test heartbeat command sent second time");
                }
            });
        });
    }

    private void TestBalancedNetworkConnection()
    {
        // The list holds fifteen entries: three addresses followed by twelve host names that
        // repeat three distinct names. Keys 1 to 3 therefore select an address and keys 4 to 6
        // select a name.
        _balancersConnection = new BalancedNetworkConnection(new List<string>
                                            {
                                                "203.0.113.16",
                                                "203.0.113.50",
                                                "203.0.113.63",
                                                "some-non-existant-ip1",
                                                "some-non-existant-ip2",
                                                "some-non-existant-ip3",
                                                "some-non-existant-ip1",
                                                "some-non-existant-ip2",
                                                "some-non-existant-ip3",
                                                "some-non-existant-ip1",
                                                "some-non-existant-ip2",
                                                "some-non-existant-ip3",
                                                "some-non-existant-ip1",
                                                "some-non-existant-ip2",
                                                "some-non-existant-ip3"
                                            }, 443, 80, 300, false, true);
        // Built over the same connection, so Return in Update sends heartbeats through the
        // balancer being switched.
        _commands = new NetworkCommands(_balancersConnection, 45, new List<ServerCommand>(), 0f, true);
        _balancersConnection.Connect(success =>
        {
            Debug.Log("Balancer connected");
        });
    }

    private void TestNetworkConnection()
    {
        // Connects, subscribes to restore and connect events only after the first success, sends a
        // test buffer, then starts the reconnect test with no callback. A failed connect stops the
        // chain.
        TestConnectToDevelOverTCP(success =>
        {
            if (!success)
            {
                return;
            }
            _connection.OnRestoringFailed += OnRestoringFailed;
            _connection.OnConnected += OnConnected;
            TestSendingData(success2 =>
            {
                TestReconnectSuccessfull(null);
            });
        });
    }

    private void TestConnectToDevelOverTCP(Action<bool> onResponse)
    {
        _connection = new NetworkConnection(2f, 10, false, true);
        // The callback both logs the outcome and forwards it, so onResponse sees the same success
        // value.
        _connection.Connect("203.0.113.39", 80, 443, success =>
        {
            if (success)
            {
                Debug.Log("--------------TestConnectToDevelOverTCP success-----------");
            }
            else
            {
                Debug.Log("--------------TestConnectToDevelOverTCP failed-----------");
            }

            if (onResponse != null)
            {
                onResponse(success);
            }
        });
    }

    private void TestSendingData(Action<bool> onResponse)
    {
        byte[] bytes = new byte[100];
        // The byte counter requires Length to stay at or below 255; here it writes values 0 to 99.
        for (byte i = 0; i < bytes.Length; i++)
        {
            bytes[i] = i;
        }

        // The send result is reported synchronously to onResponse; no server reply is awaited.
        var success = _connection.SendData(bytes);
        if(success)
        {
            Debug.Log("--------------TestSendingData success-----------");
        }
        else
        {
            Debug.Log("--------------TestSendingData failed-----------");
        }

        if(onResponse != null)
        {
            onResponse(success);
        }
    }

    /// <summary>
    /// True while a reconnect test is in progress, so the connect and restore-failure handlers act
    /// only during a test.
    /// </summary>
    bool _IsTestReconnectSuccessfull;
    /// <summary>
    /// Held until the test finishes, then cleared before it is invoked.
    /// </summary>
    private Action<bool> _onTestReconnectSuccessfullResponse;

    private void TestReconnectSuccessfull(Action<bool> onResponse)
    {
        // The flag and callback are set before the emulated disconnect, so any event raised during
        // or after that call reaches the finish handler.
        _IsTestReconnectSuccessfull = true;
        _onTestReconnectSuccessfullResponse = onResponse;
        _connection.DebugEmulateDisconnect();
    }

    /// <summary>
    /// When the connection is restored, another 100-byte buffer is sent, and the test's result
    /// becomes that send's success.
    /// </summary>
    private void OnTestReconnectSuccessfullFinished(bool success)
    {
        if(success)
        {
            byte[] bytes = new byte[100];
            for (byte i = 0; i < bytes.Length; i++)
            {
                bytes[i] = i;
            }

            success = _connection.SendData(bytes);
            
        }
        // Cleared before reporting, so later connect events do not finish the same test twice.
        _IsTestReconnectSuccessfull = false;

        if (success)
        {
            Debug.Log("--------------TestReconnectSuccessfull success-----------");
        }
        else
        {
            Debug.Log("--------------TestReconnectSuccessfull failed-----------");
        }
        // The callback is taken and nulled before it runs, so it fires at most once even if it
        // starts a new test.
        var onResponse = _onTestReconnectSuccessfullResponse;
        _onTestReconnectSuccessfullResponse = null;
        if (onResponse != null)
        {
            onResponse(success);
        }
    }

    /// <summary>
    /// A failed restore ends a running reconnect test as failed.
    /// </summary>
    private void OnRestoringFailed()
    {
        if(_IsTestReconnectSuccessfull)
        {
            OnTestReconnectSuccessfullFinished(false);
        }
    }

    /// <summary>
    /// A reconnect during a test ends it as restored.
    /// </summary>
    private void OnConnected()
    {
        if (_IsTestReconnectSuccessfull)
        {
            OnTestReconnectSuccessfullFinished(true);
        }
    }
}
