/*
 * Converts a browser-opening tutorial step to and from a CommandData record. Deserialize gets the
 * shared step fields from its caller and reads only the four step-specific keys from data.
 * Serialize writes the same four keys back, plus the Type marker. Both methods must use identical
 * key names, or a saved step will not load again.
 */
using Scripts.Tutorial;
using Astrolords.Datatypes;
using AstroLords.Player;
using AstroLords.Quests;
using AstroLords.Base.Buildings;

using AstroLords;
using AstroLords.Processors;
using AstroLords.Tutorial;
using Assets.Scripts.AstroLords.Processors.CommandProcessors.BaseProcessors;

namespace AstroLords.Tutorial 
{
	public static class TutorialOpenBrowserStepSerializer {
		public const string TypeName = "TutorialOpenBrowserStep";

		public static TutorialOpenBrowserStep Deserialize(string name, bool isMilestone, bool isOptional, bool isFacultative,string onCurrentTipKey,
			Advisors onCurrentTipAdvisor, float duration, CommandData data) {
			string openUrlOnIphone = data.GetString("OpenUrlOnIphone");
			bool isOpenUrlOnIphoneWithControls = data.GetBool("OpenUrlOnIphoneWithControls");
			
			string _callFunctionOnWeb = data.GetString("CallFunctionOnWeb");
			string _callFunctionOnWebWithParametr = data.GetString("CallFunctionOnWebWithParametr");
			
			return new TutorialOpenBrowserStep(name, isMilestone, isOptional, isFacultative,onCurrentTipKey, onCurrentTipAdvisor, openUrlOnIphone, isOpenUrlOnIphoneWithControls, 
				_callFunctionOnWeb, _callFunctionOnWebWithParametr, duration);
		}
		
		public static CommandData Serialize(TutorialOpenBrowserStep step, CommandData data) {
			data.SetString("OpenUrlOnIphone", step.OpenUrlOnIphone);
			data.SetBool("OpenUrlOnIphoneWithControls", step.OpenUrlOnIphoneWithControls);
			
			data.SetString("CallFunctionOnWeb", step.CallFunctionOnWeb);
			data.SetString("CallFunctionOnWebWithParametr", step.CallFunctionOnWebWithParametr);
			// Type marks this record as TutorialOpenBrowserStep when it is read back; it is
			// written into the same data object that the method returns.
			data.SetString("Type", TypeName);
			return data;
		}
	}
}
