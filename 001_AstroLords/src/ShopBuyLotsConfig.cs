/*
 * Keeps shop lot command data. Instance is set only by Init, which fetches the registered config
 * from ConfigController, not by the constructor.
 */
using Astrolords.Datatypes;
using AstroLords.Configs;
using AstroLords.Domain;

public class ShopBuyLotsConfig : BaseDataConfigInfo
{
    public static ShopBuyLotsConfig Instance;

    private CommandData _data;

    public ShopBuyLotsConfig(CommandData data) : base(data)
    {
        _data = data;
    }

    public static void Init()
    {
        var configController = ConfigController.Instance;
        Instance = configController.getConfig<ShopBuyLotsConfig>();
    }
}
