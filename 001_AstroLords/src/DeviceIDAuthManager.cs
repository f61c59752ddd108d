using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

/// <summary>
/// Signs in by this device's own id, so the account is tied to the device and needs no entry.
/// </summary>
public class DeviceIDAuthManager : AuthTypeManager
{
	// ============================================================================
	public override AuthType Type
	{
		get { return AuthType.DEVICE; }
	}

	// ============================================================================
	public override bool StartAuthenticate( System.Action<bool, string> onResponse )
	{
		if( !base.StartAuthenticate(onResponse) )
			return false;

		SendLogin();
		return true;
	}

	// ============================================================================
	protected override void AddLoginCommandData( CommandData data )
	{
		data.SetString("deviceId", SystemInfo.deviceUniqueIdentifier);
	}
}
