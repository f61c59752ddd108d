/*
 * Parses localized display data for quests: title, description, advisor, icon, and optional
 * pointers to a science level, building level or bullet type. QuestsLocalizationConfig converts
 * the JSON to CommandData and builds one QuestViewConfig per "quests" entry, filling placeholders
 * for missing fields, and stores them by name. QuestViewConfig.Visible combines the entry's
 * "visible" flag with per-quest settings from QuestsVisualizationConfig, which are fetched lazily
 * on the first call, and with an offerwall check. QuestsVisualizationConfig.Instance must
 * therefore exist before any quest's visibility is first queried. A lookup of an unknown name
 * returns a placeholder that is never visible.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Utilities;
using AstroLords.Configs;
using AstroLords.Domain;
using UnityEngine;

namespace AstroLords.Quests
{
    /// <summary>
    /// Names a science level by category, name and level, as read from a quest's
    /// "associatedScience" entry.
    /// </summary>
    public class PointerToScience
    {
        public readonly TreeScienceType Type;
        public readonly string Name;
        public readonly int Level;

        public PointerToScience(TreeScienceType type, string name, int level)
        {
            Type = type;
            Name = name;
            Level = level;
        }
    }

    /// <summary>
    /// Names a building type and level, as read from a quest's "associatedBuilding" entry.
    /// </summary>
    public class PointerToBuilding
    {
        public readonly EntityType BuildingType;
        public readonly int Level;

        public PointerToBuilding(EntityType buildingType, int level)
        {
            BuildingType = buildingType;
            Level = level;
        }
    }

    /// <summary>
    /// Names a bullet entity type, as read from a quest's "associatedBullet" entry.
    /// </summary>
    public class PointerToBullet
    {
        public readonly EntityType BulletType;

        public PointerToBullet(EntityType bulletType)
        {
            BulletType = bulletType;
        }
    }

    public class QuestViewConfig
    {
        public readonly string Name;
        private readonly bool _localizationExists;
        /// <summary>
        /// The first Visible call fills both of these fields. A null _hiddenStatuses means they
        /// have not been loaded yet.
        /// </summary>
        private bool _hiddenByPlatform;
        private List<QuestStatus> _hiddenStatuses;

        public readonly string Title;
        public readonly string Description;
        public readonly string AssociatedPicURL;
        public readonly PointerToScience AssociatedScience;
        public readonly PointerToBuilding AssociatedBuilding;
        public readonly PointerToBullet AssociatedBullet;

        public readonly Advisors Advisor;
        /// <summary>
        /// Unlike the other display fields, this one is not readonly and can be changed after
        /// construction.
        /// </summary>
        public string AssociatedPicName;
        public readonly string AssociatedPicAtlasName;

        /// <summary>
        /// Only the constructor's optional arguments set these lists, and the parser in this file
        /// never passes them, so they are null for parsed quests.
        /// </summary>
        public readonly ArrayList StringFieldsForSubstitution;
        public readonly ArrayList EntityTypeFieldsForSubstitution;

        public QuestViewConfig(string name, string title, string description, string associatedPicURL, PointerToScience associatedScience,
            PointerToBuilding associatedBuilding, PointerToBullet associatedBullet, Advisors advisor, string AssociatedPicName, string AssociatedPicAtlasName,
            bool visible = true, ArrayList stringFieldsForSubstitution = null, ArrayList entityTypeFieldsForSubstitution = null)
        {
            Name = name;
            Title = title;
            Description = description;
            AssociatedPicURL = associatedPicURL;
            AssociatedScience = associatedScience;
            AssociatedBuilding = associatedBuilding;
            AssociatedBullet = associatedBullet;
            Advisor = advisor;
            this.AssociatedPicName = AssociatedPicName;
            this.AssociatedPicAtlasName = AssociatedPicAtlasName;
            // The "visible" flag from the data is stored as _localizationExists. The placeholder
            // for unknown quests passes false here.
            _localizationExists = visible;

            StringFieldsForSubstitution = stringFieldsForSubstitution;
            EntityTypeFieldsForSubstitution = entityTypeFieldsForSubstitution;
        }

        public bool LocalizationExists { get { return _localizationExists; } }
        
        /// <summary>
        /// The checks run in this order: lazy load, the visible flag and platform hiding, the
        /// offerwall, then the hidden statuses. For example, a visible quest that is not hidden on
        /// this platform and is not an offer still returns false when currStatus is in its hidden
        /// list.
        /// </summary>
        public bool Visible(QuestStatus currStatus)
        {
            if (_hiddenStatuses == null)
            {
                // GetHiddenStatuses always returns a list, so this load runs once per instance.
                InitIsHidden();
            }

            if (!_localizationExists || _hiddenByPlatform)
            {
                return false;
            }

            // A quest that the offerwall treats as an offer is never shown in this view.
            if (ConfigOfferwall.Instance.IsOffer(Name))
            {
                return false;
            }

            if (_hiddenStatuses.Contains(currStatus))
            {
                return false;
            }

            return true;
        }

        private void InitIsHidden()
        {
            _hiddenStatuses = QuestsVisualizationConfig.Instance.GetHiddenStatuses(Name);
            _hiddenByPlatform = QuestsVisualizationConfig.Instance.IsHiddenOnCurrPlatform(Name);
        }
    }

    public class QuestsLocalizationConfig : LocalizationConfig
    {
        public static QuestsLocalizationConfig Instance { get; private set; }

        private Dictionary<string, QuestViewConfig> _questsViewConfigs;

        public QuestsLocalizationConfig(ConfigAssetStruct assetStruct, string jsonData) : base(assetStruct, jsonData)
        {
            Instance = this;
            // The JSON is converted here independently of the base constructor, which also
            // receives it.
            CommandData data = CommandDataConverter.FromJsonStringToCommandData(jsonData, assetStruct.ConfigName);
            ArrayList questsList = data.GetArray("quests");
            _questsViewConfigs = new Dictionary<string, QuestViewConfig>();

            foreach (CommandData questData in questsList)
            {
                // These placeholders remain for any field that the entry omits.
                string name = "no name";
                string title = "no title";
                string description = "no description";
                string exAtlasName = "no pic";
                string exPicName = "no pic";
                bool visible = true;

                if (questData.ContainsKey("visible"))
                {
                    visible = questData.GetBool("visible");
                }

                Advisors advisor = Advisors.MAIN;

                if (questData.ContainsKey("name"))
                {
                    name = questData.GetString("name");
                }

                if (questData.ContainsKey("title"))
                {
                    title = questData.GetString("title");
                }

                if (questData.ContainsKey("description"))
                {
                    description = questData.GetString("description");
                }

                if (questData.ContainsKey("type"))
                {
                    // Enum.Parse throws if "type" is not an Advisors name. When "type" is absent,
                    // the advisor is MAIN.
                    advisor = (Advisors)Enum.Parse(typeof(Advisors), questData.GetString("type"));
                }

                string associatedServerURL = null;
                // Outside the mobile UI, the atlas, picture name and URL each come from their own
                // optional key. In the mobile UI they come from a "mobilePic" object, where a
                // missing field becomes an empty string. If "mobilePic" is absent, the "no pic"
                // names and a null URL remain.
                if (!AppGlobalVariables.MobileUI)
                {
                    if (questData.ContainsKey("iconFromClientAtlas"))
                    {
                        exAtlasName = questData.GetString("iconFromClientAtlas");
                    }
                    if (questData.ContainsKey("iconFromClientPicName"))
                    {
                        exPicName = questData.GetString("iconFromClientPicName");
                    }
                    if (questData.ContainsKey("iconFromServerURL"))
                    {
                        associatedServerURL = questData.GetString("iconFromServerURL");
                    }
                }
                else
                {
                    CommandData picData = questData.GetCommandDataOrNull("mobilePic");
                    if (picData != null)
                    {
                        exAtlasName = picData.GetString("AtlasName", string.Empty);
                        exPicName = picData.GetString("PicName", string.Empty);
                        associatedServerURL = picData.GetString("URL", string.Empty);
                    }
                }

                PointerToScience scienceData = null;
                if (questData.ContainsKey("associatedScience"))
                {
                    CommandData questScienceData = questData.GetCommandData("associatedScience");
                    // Category, name and level are all required inside "associatedScience", and an
                    // unknown category makes Enum.Parse throw.
                    TreeScienceType scienceCategory = (TreeScienceType) Enum.Parse(typeof (TreeScienceType), questScienceData.GetString("category"));
                    string scienceName = questScienceData.GetString("name");
                    int scienceLevel = questScienceData.GetInt("level");
                    scienceData = new PointerToScience(scienceCategory, scienceName, scienceLevel);
                }

                PointerToBuilding buildingData = null;
                if (questData.ContainsKey("associatedBuilding"))
                {
                    CommandData questBuildingData = questData.GetCommandData("associatedBuilding");
                    // The building type is resolved through Entity.NameToEntityType, while the
                    // bullet type below is parsed directly with Enum.Parse.
                    EntityType type = Entity.NameToEntityType(questBuildingData.GetString("type"));
                    int buildingLevel = questBuildingData.GetInt("level");
                    buildingData = new PointerToBuilding(type, buildingLevel);
                }

                PointerToBullet bulletData = null;
                if (questData.ContainsKey("associatedBullet"))
                {
                    CommandData questBulletData = questData.GetCommandData("associatedBullet");
                    EntityType type = (EntityType)Enum.Parse(typeof(EntityType), questBulletData.GetString("type"));
                    bulletData = new PointerToBullet(type);
                }
                // The substitution lists are not passed, so they default to null.
                QuestViewConfig questViewConfig = new QuestViewConfig(name, title, description, associatedServerURL, scienceData, buildingData, bulletData, advisor, exPicName, exAtlasName, visible);
                if (_questsViewConfigs.ContainsKey(name))
                {
                    // A duplicate is logged and skipped here. The first entry with the name is
                    // kept.
                    Debug.Log("_questsViewConfigs has duplicate key " + name);
                    continue;
                }
                _questsViewConfigs.Add(name, questViewConfig);
            }
        }

        /// <summary>
        /// An unknown name returns a new placeholder on each call. Its visible flag is false, so
        /// Visible always returns false for it.
        /// </summary>
        public QuestViewConfig GetQuestConfig(string questName)
        {
            if (_questsViewConfigs.ContainsKey(questName))
            {
                return _questsViewConfigs[questName];
            }

            return new QuestViewConfig("NoName", "No title", "No description", string.Empty, null, null, null, Advisors.MAIN, "no pic", "no pic atlas", false);
        }
    }
}
