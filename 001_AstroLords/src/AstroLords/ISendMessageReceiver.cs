/*
 * Exposes the Unity GameObject that receives messages.
 */
using UnityEngine;

namespace AstroLords
{
    public interface ISendMessageReceiver
    {
        GameObject receiver { get; }
    }
}
