/*
 * Sends a Heartbeat command after every 179 seconds of connected, unscaled time. Update counts
 * down and restarts the countdown whenever the connection is down or a heartbeat goes out.
 * ForceSend sends at once if connected and otherwise only restarts the countdown.
 */
using Astrolords.Datatypes;

public class HeartbeatController
{
	const float HeartbeatEps = 1f;
	const float HeartbeatInterval = 179f; // Really it is every 180 seconds, but here we calculate with some additional error

	NetworkCommands _commands;
	/// <summary>
	/// Starts at 0, so the first Update that finds the connection up sends a heartbeat at once
	/// unless Reset ran before.
	/// </summary>
	float RemainingTime;

	public HeartbeatController( NetworkCommands commands )
	{
		_commands = commands;
	}

	public void Update()
	{
		if( !_commands.IsConnected )
		{
			Reset();
		} else
		{
			RemainingTime -= UnityEngine.Time.unscaledDeltaTime;
			if( RemainingTime < 0f )
			{
				Reset();
				_commands.Send(new CommandData(ServerCommand.Heartbeat));
			}
		}
	}

	public void Reset()
	{
		RemainingTime = HeartbeatInterval;
	}

	public void ForceSend()
	{
		this.RemainingTime = -1f;
		Update();
	}
}
