namespace AstroLords.Buildings.View
{
	/// <summary>
	/// The line that shows how long a process will take; time is never a shortage.
	/// </summary>
	public class DurationRequirementView : RequirementView
	{
		public void UpdateDurationRequirement(long duration)
		{
			UpdateRequirement(duration.ToDayHourMinutesSecondsString(), true, true);
		}
	}
}
