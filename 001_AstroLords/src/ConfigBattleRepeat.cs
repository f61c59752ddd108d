/*
 * Repeat-battle settings published through the static Instance. The constructor ignores its data
 * and always sets InitialLimit to 10.
 */
using Astrolords.Datatypes;
using AstroLords.Domain;

public class ConfigBattleRepeat : BaseDataConfigInfo {
    
    public static ConfigBattleRepeat Instance { get; private set; }

    public ConfigBattleRepeat(CommandData data) : base(data) {
        Instance = this;
        InitialLimit = 10;
    }

    
    public int InitialLimit { get; private set; }
}
