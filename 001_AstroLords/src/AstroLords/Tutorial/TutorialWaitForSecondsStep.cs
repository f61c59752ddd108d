/*
 * Waits a set time with no logic of its own: it relies on TutorialStep's timeout, which completes
 * it in Update once Duration seconds have passed since it became current. With a Duration of zero
 * or less it never completes by itself.
 */
using AstroLords.Quests;
namespace AstroLords.Tutorial
{
	/// <summary>
	/// Step that wait specified number of seconds.
	/// </summary>
	public class TutorialWaitForSecondsStep : TutorialStep
	{
        public TutorialWaitForSecondsStep(string name, bool isMilestone, bool isOptional, bool isFacultative,
			string onCurrentTipKey, Advisors onCurrentTipAdvisor, float duration)
            : base(name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAdvisor, duration)
        {
        }
    
        public override string DefaultDebugName
        {
            // Duration is the wait length, so 2.5 shows as "Waiting 2.5 seconds".
            get { return string.Format("Waiting {0} seconds",Duration); }
        }

        public override bool IsAccessible
        {
			get { return true;}
        }

        public override TutorialStep Clone()
        {
            // Unlike the other steps' clones, this keeps Duration, since the wait length is all
            // the step holds.
            return new TutorialWaitForSecondsStep(Name, false, false, false,string.Empty,Advisors.ALL, Duration);
        }

        public override void OnEditingGUI()
        {
            base.OnEditingGUI();
        }

        public override void OnBecameCurrentStep()
        {
            base.OnBecameCurrentStep();
        }

        /// <summary>
        /// Delegates to the base, where the timeout check does the waiting.
        /// </summary>
        public override void Update()
        {
            base.Update();
        }
	}
}
