/*
 * Formats an observed value as label text of the form prefix, value, slash, unit. It returns null
 * until all configs are downloaded and leaves the prefix out when its localization key field is
 * empty.
 */
using UnityEngine;

public class DerivedLabelObserver : LabelObserverBehaviour 
{
	[SerializeField] string _lineBeginning;
	
	protected override string ConvertValue(object objValue)
	{
		if(!AppFacade.ConfigController.IsDownloadedAllConfigs)
		{
			return null;
		}
		string unitConfig = string.Empty;


		Debug.LogError("Not implem");
		
		if(_lineBeginning != string.Empty)
		{
			return string.Format("{0} {1} / {2}", AstroLordsLocalization.getValue(_lineBeginning), base.ConvertValue(objValue), unitConfig);
		}
		
		return string.Format("{0} / {1}", base.ConvertValue(objValue), unitConfig);
	}
}
