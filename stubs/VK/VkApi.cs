// Stand-in for the VK plug-in (com.playGenesis.VkUnityPlugin): what VKController uses. Nobody
// logs in to VK here: LoggedIn never comes and the current token holds no access token.
using System;
using UnityEngine;

namespace com.playGenesis.VkUnityPlugin
{
    /// <summary>An OAuth token of the VK API.</summary>
    public class VKToken
    {
        public string access_token;
    }

    /// <summary>The VK API entry point.</summary>
    public class VkApi
    {
        private static readonly VkApi TheInstance = new VkApi();
        private static readonly VKToken NoToken = new VKToken();

        public static VkApi VkApiInstance
        {
            get { return TheInstance; }
        }

        /// <summary>The token of the last login; not logged in, so it has no access token.</summary>
        public static VKToken currentToken
        {
            get { return NoToken; }
        }

        /// <summary>Raised when a login completes; never raised here.</summary>
        public event Action LoggedIn;
    }

    /// <summary>Login settings: force a fresh OAuth dialog, revoke the old token.</summary>
    [Serializable]
    public class VkSettings
    {
        public bool forceOAtuh;
        public bool revoke;
    }

    /// <summary>A VK user as the API returns one.</summary>
    public class VKUser
    {
    }

    /// <summary>The plug-in's downloading component.</summary>
    public class Downloader : MonoBehaviour
    {
    }
}
