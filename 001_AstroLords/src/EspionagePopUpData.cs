/*
 * Holds the espionage pop-up data: the target user's war bases, the player's bases with spies, and
 * the chosen target base. The user name is available raw through getUserName or localized for the
 * player type through userName.
 */
using System.Collections.Generic;
using AstroLords.Configs;
using AstroLords.Domain.Base;
using AstroLords.Domain.Diplomacy;
using AstroLords.Services;

public class EspionagePopUpData
{
    public readonly List<WarBaseInfo> bases;
	public List<ExtendedBaseInfo> basesWithSpies;
	public WarBaseInfo currentBaseInfo;

    private string _userName;
	public PlayerType playerType;

	public EspionagePopUpData(string userName, List<WarBaseInfo> bases, List<ExtendedBaseInfo> basesWithSpies = null, PlayerType playerType = PlayerType.USER, WarBaseInfo currentBaseWithSpies = null)
	{
        _userName = userName;
        this.bases = bases;
		this.basesWithSpies = basesWithSpies;
		// The first war base is the default, and a given currentBaseWithSpies replaces it. With an
		// empty list and no override the result is null. bases must not be null.
		this.currentBaseInfo = bases.Count > 0 ? bases[0] : null;
		this.currentBaseInfo = currentBaseWithSpies != null ? currentBaseWithSpies : this.currentBaseInfo;
		this.playerType = playerType;
	}

    

    public string userName
    {
	    get 
        {
	    	return DiplomacyService.GetLocalizedUsername(_userName,playerType);
	    }
    }

    public string getUserName
    {
	    get 
	    {
	    	return _userName;
	    }
    }

    /// <summary>
    /// Returns the name of the first base with access level 4, or an empty string if none has it.
    /// </summary>
    public string getFourthAccessAsteroidName
    {
        get 
        {
            foreach(var baseInfo in bases)
            {
                if(baseInfo.accessLevel == 4)
                {
                    return baseInfo.name;
                }
            }

            return string.Empty;
        }
    }
}
