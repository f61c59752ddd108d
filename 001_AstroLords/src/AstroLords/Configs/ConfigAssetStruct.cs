/*
 * Holds one config asset's source, expected type and value; the constructor builds the source Uri
 * from the global config server address.
 */
using System;

namespace AstroLords.Configs
{
    /// <summary>
    /// Config 素材 結構
    /// </summary>
    public struct ConfigAssetStruct
    {
        /// <summary>
        /// 設定檔資料來源
        /// </summary>
        public Uri uri;

        public object assetValue;

        public Type assetType;

        public string ConfigName;

        public ConfigAssetStruct(string uri, Type assetType, object assetValue = null)
        {
            if (!string.IsNullOrEmpty(Assets.Scripts.AstroLords.Config.AppGlobalVariables.ConfigServer))
            {
                // Joins server and path with a slash, so server "S" and path "p" give "S/p"; new
                // Uri throws if the result is not a valid absolute URI.
                string s = string.Format("{0}/{1}",
                                         Assets.Scripts.AstroLords.Config.AppGlobalVariables.ConfigServer,
                                         uri);
                this.uri = new Uri(s);
            }
            else
            {
                // With no server configured, uri stays null.
                this.uri = null;
            }
            // ConfigName keeps the raw relative path whether or not a Uri was built.
            this.ConfigName = uri;
            this.assetType = assetType;
            this.assetValue = assetValue;
        }
    }
}
