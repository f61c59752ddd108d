/// <summary>
/// Storage slot kinds; MINIBOTS is 0, so it is the default value.
/// </summary>
public enum StorageSlotCategory {
	MINIBOTS,
	ROCKETS,
	LASERS,
	CONSTRUCTIONS,
	EXTRICATION
}
