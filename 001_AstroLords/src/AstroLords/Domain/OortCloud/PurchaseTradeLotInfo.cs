/*
 * A lot on offer for purchase, adding the upper-cased name of the selling user, that user's base
 * info, an expiry time, a local or global flag and the time left until expiry.
 */
using System;
using Astrolords.Datatypes;
using AstroLords.Configs;
using AstroLords.Domain.Base;
using Assets.Scripts.AstroLords.Config;

namespace AstroLords.Domain.OortCloud
{
    public class PurchaseTradeLotInfo : BaseTradeLotInfo
    {
        public string username;
        public readonly BaseInfo baseInfo;
        public readonly long expireAt;
        
        public readonly bool IsLocal;
        
        public PurchaseTradeLotInfo(CommandData commandData) : base(commandData)
        {
            username = commandData.GetString("username").ToUpper();
            baseInfo = new BaseInfo(commandData.GetCommandData("base"));
            expireAt = commandData.GetLong("expireAt");
            
            // When the global key is missing, IsLocal keeps its default of false and the lot
            // counts as global.
            if (commandData.ContainsKey("global"))
            {
                IsLocal = !commandData.GetBool("global");
            }
        }

        /// <summary>
        /// Treats expireAt and the server tick as milliseconds: 90,000 ms left gives a DateTime
        /// whose time of day is 00:01:30, and an expired lot gives DateTime.MinValue, which is zero
        /// ticks.
        /// </summary>
        public DateTime timeLeft
        {
            get
            {
                if (expireAt - AppGlobalVariables.ServerTick > 0)
                {
                    return new DateTime(
                        TimeSpan.FromMilliseconds(Math.Abs(expireAt - AppGlobalVariables.ServerTick)).Ticks);
                }
                return DateTime.MinValue;
            }
        }
    }
}
