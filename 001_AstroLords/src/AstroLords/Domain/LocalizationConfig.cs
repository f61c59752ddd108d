/*
 * Config built from a JSON asset whose constructor registers that whole JSON as a localization
 * language, passing an empty string as the last argument.
 */
namespace AstroLords.Domain
{
    public class LocalizationConfig : BaseJsonConfigInfo
    {
        protected LocalizationConfig()
        {

        }

        public LocalizationConfig(Configs.ConfigAssetStruct assetStruct, string jsonData) : base(assetStruct, jsonData)
        {
            AstroLordsLocalization.addLanguage((string)assetStruct.assetValue, jsonData, assetStruct.ConfigName, string.Empty);
        }
    }
}
