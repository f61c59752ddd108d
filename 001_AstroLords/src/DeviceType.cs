/// <summary>
/// Device platforms: IOS 0 and ANDROID 1, so an unset DeviceType reads as IOS.
/// </summary>
public enum DeviceType
{
	IOS,
	ANDROID
}
