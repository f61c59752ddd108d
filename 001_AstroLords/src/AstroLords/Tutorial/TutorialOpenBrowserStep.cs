/*
 * A tutorial step that calls a named JavaScript function in the hosting web page through
 * Application.ExternalCall and then completes immediately. Its fields, edited in OnEditingGUI and
 * copied by Clone, also hold a URL and a controls flag labelled for iPhone. The step is always
 * accessible, so becoming current is enough to trigger the call.
 */
using Astrolords.Datatypes;
using AstroLords.Quests;
using UnityEngine;



namespace AstroLords.Tutorial
{
    public class TutorialOpenBrowserStep : TutorialStep
    {
        public string OpenUrlOnIphone;
        public bool OpenUrlOnIphoneWithControls;
        public string CallFunctionOnWeb;
        public string CallFunctionOnWebWithParametr; 

        public TutorialOpenBrowserStep(string name, bool isMilestone, bool isOptional, bool isFacultative,
                                  string onCurrentTipKey, Advisors onCurrentTipAdvisor, string openUrlOnIphone, bool openUrlOnIphoneWithControls,
                                  string callFunctionOnWeb, string callFunctionOnWebWithParametr, float duration)
            : base(name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAdvisor, duration)
        {
            OpenUrlOnIphone = openUrlOnIphone;
            OpenUrlOnIphoneWithControls = openUrlOnIphoneWithControls;
            CallFunctionOnWeb = callFunctionOnWeb;
            CallFunctionOnWebWithParametr = callFunctionOnWebWithParametr;
        }


        /// <summary>
        /// Static, so a single value is shared by every instance. Besides its initializer, the
        /// StepShowed setter is the only code here that writes it.
        /// </summary>
        private static bool _stepShowed = false;

        public override TutorialStep Clone()
        {
            return new TutorialOpenBrowserStep(Name, IsMilestone, IsOptional, IsFacultative, OnCurrentTipKey, OnCurrentTipAdvisor, OpenUrlOnIphone, OpenUrlOnIphoneWithControls,CallFunctionOnWeb, CallFunctionOnWebWithParametr, Duration);
        }

        public override string DefaultDebugName
        {
            get { return string.Format("Open browser page "); }
        }

        public override bool IsAccessible
        {
            get { return true; }
        }

        public override void OnEditingGUI()
        {
            base.OnEditingGUI();
            GUILayout.BeginVertical();
            GUILayout.BeginHorizontal();
            GUILayout.Label("URL on iPhone");
            OpenUrlOnIphone = GUILayout.TextField(OpenUrlOnIphone);
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            OpenUrlOnIphoneWithControls = GUILayout.Toggle(OpenUrlOnIphoneWithControls, "With Controls");
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            GUILayout.Label("Name of the function on Web");
            CallFunctionOnWeb = GUILayout.TextField(CallFunctionOnWeb);
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            GUILayout.Label("Parametr for function on Web");
            CallFunctionOnWebWithParametr = GUILayout.TextField(CallFunctionOnWebWithParametr);
            GUILayout.EndHorizontal();
            GUILayout.EndVertical();
        }

        /// <summary>
        /// Write-only property with no getter.
        /// </summary>
        public static bool StepShowed
        {
            set 
            { 
                _stepShowed = value; 
            }
        }

        public override void OnBecameCurrentStep()
        {
            base.OnBecameCurrentStep();
            UnityEngine.Debug.Log("SHOW VIDEO");
            // Passes the function name and a single string parameter to the page. The call happens
            // each time the step becomes current.
            Application.ExternalCall(CallFunctionOnWeb, CallFunctionOnWebWithParametr);
            // Completion is reported right after the call, without waiting for any result from the
            // page.
            TutorialController.PlayedChapter.OnStepCompleted(this);
        }
    }
}
