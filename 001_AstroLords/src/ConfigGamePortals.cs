using System;
using Astrolords.Datatypes;
using UnityEngine;
using AstroLords.Domain;
using Assets.Scripts.AstroLords.Config;
using System.Collections.Generic;

public class ConfigGamePortals: BaseDataConfigInfo
{
    /// <summary>
    /// Конфиг для данного фронта
    /// </summary>
    public class ConfigGamePortal
    {
        /// <summary>
        /// Ссылка на кошелек
        /// </summary>
        public readonly string WithdrawTritiumURL;
        /// <summary>
        /// Ссылка на промокоды (Легаси)
        /// </summary>
        public readonly string PromocodesSellingLink;
        /// <summary>
        /// (Только для телефона). Ссылка на вики
        /// </summary>
        public readonly string WikiURL;
        /// <summary>
        /// (Только для телефона). Ссылка на раздел с помощью по оплатам (Ссылка в кнопочке "?")
        /// </summary>
        public readonly string HelpWithPaymentsURL;
        /// <summary>
        /// Ссылка на оплату в синей валюте. Требует замены параметра {0} на authKey
        /// </summary>
        public readonly string PaymentURL;
        /// <summary>
        /// Ссылка на политику конфиденциальности
        /// </summary>
        public readonly string PrivacyPolicyURL;
        /// <summary>
        /// Ссылка на условия использования (пользовательское соглашение)
        /// </summary>
        public readonly string TermsAndConditionsURL;
        /// <summary>
        /// Ссылка для обращения в саппорт
        /// </summary>
        public readonly string SupportURL;
        /// <summary>
        /// Ссылка на форум
        /// </summary>
        public readonly string ForumURL;
        /// <summary>
        /// Ссылка на оплату стратигумом в Стиме. Требует замены параметра {0} на authKey
        /// </summary>
        public readonly string PaymentSteamURL;

        /// <summary>
        /// Required links are read directly; WithdrawTritiumURL is left null when absent, unlike
        /// the promocode link, which becomes empty.
        /// </summary>
        public ConfigGamePortal(CommandData data)
        {
            WikiURL = data.GetString("WikiURL");
            HelpWithPaymentsURL = data.GetString("HelpWithPaymentsURL");
            PaymentURL = data.GetString("PaymentURL");
            
            if (data.ContainsKey("WithdrawTritiumURL"))
            {
                WithdrawTritiumURL = data.GetString("WithdrawTritiumURL");
            }

            PrivacyPolicyURL = data.GetString("PrivacyPolicyURL");
            TermsAndConditionsURL = data.GetString("TermsAndConditionsURL");
            SupportURL = data.GetString("SupportURL");
            ForumURL = data.GetString("ForumURL");


            if (data.ContainsKey("PromocodesSellingLink"))
            {
                PromocodesSellingLink = data.GetString("PromocodesSellingLink");
            }
            else
            {
                PromocodesSellingLink = string.Empty;
            }

            if(data.ContainsKey("PaymentSteamURL"))
            {
                PaymentSteamURL = data.GetString("PaymentSteamURL");
            }
            else
            {
                // Players without an explicit Steam link get this default; {0} still has to be
                // filled with the authKey.
                PaymentSteamURL = "https://shop.example/shop/steam/?authKey={0}";
            }
        }
    }


    static ConfigGamePortals _instance;

    /// <summary>
    /// Конфиги на каждый фронт
    /// </summary>
    Dictionary<GamePortal, ConfigGamePortal> _configs;
    /// <summary>
    /// Фронт данного игрока
    /// </summary>
    GamePortal _playersPortal;

    public ConfigGamePortals(CommandData data) : base(data)
    {
        _instance = this;

        _configs = new Dictionary<GamePortal, ConfigGamePortal>();
        CommandData portalsData = data.GetCommandData("GamePortals");

        // Keys that do not name a GamePortal value are ignored, so the config can list portals
        // this client does not know.
        foreach (var key in portalsData.GetKeys())
        {
            if (Enum.IsDefined(typeof(GamePortal), key))
            {
                GamePortal portal = (GamePortal) Enum.Parse(typeof(GamePortal), key);
                _configs.Add(portal, new ConfigGamePortal(portalsData.GetCommandData(key)));
            }
        }
    }

    /// <summary>
    /// Must run after the constructor; an unknown portal is only logged, and GetCurr will then
    /// throw.
    /// </summary>
    public static void SetPortal(GamePortal playersPortal)
    {
        _instance._playersPortal = playersPortal;

        if(!_instance._configs.ContainsKey(playersPortal))
        {
            Debug.LogError(string.Format("Game portal {0} not found in configs", playersPortal.ToString()));
        }
    }

    /// <summary>
    /// Valid only after SetPortal has picked a portal that exists in the config.
    /// </summary>
    public static ConfigGamePortal GetCurr()
    {
        GamePortal portal = _instance._playersPortal;
        return _instance._configs[portal];
    }
}
