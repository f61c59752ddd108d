using Assets.Scripts.Utilities;
using Astrolords.Datatypes;

namespace AstroLords.Tests
{
    static class ServerData
    {
        /// <summary>A server answer written out as JSON, read the way the client reads what comes in.</summary>
        public static CommandData Json(string json)
        {
            return CommandDataConverter.FromJsonStringToCommandData(json, "test");
        }
    }
}
