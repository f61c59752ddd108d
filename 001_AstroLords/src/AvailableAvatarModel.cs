/*
 * Immutable pair of an avatar id and its kind; the kind picks which frame the item view shows.
 */
using UnityEngine;

public class AvailableAvatarModel
{
    public readonly string Id;
    public readonly Types Type;

    public AvailableAvatarModel(string id, Types type)
    {
        Id = id;
        Type = type;
    }

    public enum Types
    {
        Regular,
        Premium,
        Custom
    }
}
