/*
 * Value type naming a preset slot by captain and index. A slot counts as existing only when it has
 * a non-empty name.
 */
using UnityEngine;

public struct PresetModel
{
    public PresetModel(string name, int index, long captainId)
        : this()
    {
        Name = name;
        Index = index;
        CaptainId = captainId;
    }

    public string Name { get; set; }

    public int Index { get; private set; }

    public long CaptainId { get; private set; }

    public bool Exists
    {
        get
        {
            return !Name.IsNullOrEmpty();
        }
    }
}
