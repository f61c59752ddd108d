/*
 * Auction settings built from server command data. Two values are read into public fields. Any
 * keys whose names match AuctionConfigProperty members are copied into a typed property map, which
 * the generic getter and setter then read and write.
 */
using System;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain;
using UnityEngine;

namespace AstroLords.Domain {
    
    [Serializable]
    public sealed class AuctionConfigInfo : BaseDataConfigInfo {
        public string type;
        public int bidStepMinRatioInPercentage;
        public long lotGenerationTimeInterval;
        private int startPricePeUnit;
        
        /// <summary>
        /// Values are stored boxed exactly as the server data held them.
        /// </summary>
        private readonly Dictionary<AuctionConfigProperty, object> _properties = new Dictionary<AuctionConfigProperty, object>();
        public AuctionConfigInfo(CommandData data) {
            type = "Auction config info";
            addPropertiesFromDictionary(data.GetCopyOfDictonary());
            bidStepMinRatioInPercentage = data.GetInt("bidStepMinRatioInPercentage");
            lotGenerationTimeInterval = data.GetLong("lotGenerationTimeInterval");
        }
        
        
        /// <summary>
        /// Keys are matched by exact enum member name. Data keys with no matching member are
        /// ignored, and members with no matching key are simply absent from the map.
        /// </summary>
        private void addPropertiesFromDictionary(Dictionary<string, object> properties) {
            foreach (string propertyName in Enum.GetNames(typeof(AuctionConfigProperty))) {
                AuctionConfigProperty property =
                    (AuctionConfigProperty) (int) Enum.Parse(typeof(AuctionConfigProperty), propertyName);
                if (properties.ContainsKey(propertyName)) {
                    _properties[property] = properties[propertyName];
                }
            }
        }

        /// <summary>
        /// The key is the fixed string set in the constructor, not the type name used by the base
        /// class.
        /// </summary>
        public override object key {
            get { return type; }
        }

        public int StartPricePeUnit {
            get { return GetProperty<int>(AuctionConfigProperty.LOT_TRITIUM_START_PRICE_PER_UNIT); }
            set { SetProperty(AuctionConfigProperty.LOT_TRITIUM_START_PRICE_PER_UNIT, value); }
        }

        /// <summary>
        /// Throws KeyNotFoundException when the property was never supplied, and
        /// InvalidCastException when the boxed value is not exactly T, for example a boxed long
        /// read as int.
        /// </summary>
        public T GetProperty<T>(AuctionConfigProperty property){
            return (T)_properties[property];
        }

        public void SetProperty<T>(AuctionConfigProperty property, T typedValue){
            _properties[property] = typedValue;
        }
        
        private bool ContainsProperty(AuctionConfigProperty property){
            return _properties.ContainsKey(property);
        }
    }
}
