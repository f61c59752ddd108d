// Stands in for the Unity engine's low-level drawing (GL), its GUI events and its legacy network player:
// a plain stand-in, not the engine. Nothing is drawn and no GUI event ever arrives.
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace UnityEngine
{
    public static class GL
    {
        public const int LINES = 1;

        public static void Begin(int mode) { }
        public static void End() { }
        public static void Color(Color c) { }
        public static void Vertex3(float x, float y, float z) { }
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
    }

    public enum EventType
    {
        MouseDown,
        MouseUp,
        KeyDown,
        KeyUp,
        Repaint,
        Layout
    }

    public sealed class Event
    {
        public static Event current
        {
            get { return null; }
        }

        public EventType type { get; set; }
        public char character { get; set; }
    }

    public struct NetworkPlayer
    {
        readonly string address;

        internal NetworkPlayer(string address)
        {
            this.address = address;
        }

        public string ipAddress
        {
            get { return address ?? "0.0.0.0"; }
        }
    }

    public static class Network
    {
        /// <summary>This machine's first IPv4 address, or the loopback one where it has none.</summary>
        public static NetworkPlayer player
        {
            get
            {
                IPAddress found = null;
                try
                {
                    found = Dns.GetHostAddresses(Dns.GetHostName())
                        .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a));
                }
                catch (SocketException)
                {
                }
                return new NetworkPlayer((found ?? IPAddress.Loopback).ToString());
            }
        }
    }
}
