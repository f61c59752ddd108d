/*
 * Describes a lord's training run as a start tick plus a number of fixed-length intervals from the
 * training config. Completion, progress, time left and cancel payback are all derived from these
 * values. Finish only notifies observers.
 */
using Assets.Scripts.AstroLords.Config;
using AstroLords.Domain;
using Astrolords.Datatypes;
using AstroLords.Player;
using AstroLords.Observers;

namespace AstroLords.Hangar.Training
{
    public class TrainingStatusInfo : Observable
    {
        public readonly long LordId;
        public readonly long StartTime;
        public readonly int IntervalsCount;

        public TrainingStatusInfo(CommandData data, long lordId)
        {
            LordId = lordId;
            StartTime = data.GetLong("startTime");
            IntervalsCount = data.GetInt("quantity");
        }

        public TrainingStatusInfo(long lordId, int intervalsCount, long startTime)
        {
            LordId = lordId;
            StartTime = startTime;
            IntervalsCount = intervalsCount;
        }

        public void Finish()
        {
            NotifyObservers();
        }

        public bool IsFinished
        {
            // For example, a start of 1000 with 3 intervals of 60000 ends at tick 181000. Reaching
            // that tick exactly counts as finished.
            get { return AppGlobalVariables.ServerTick >= StartTime + IntervalsCount*ConfigLordExperience.Training.interval; }
        }

        public int GetTargetExp()
        {
            var lord = PlayerModel.CurrPlayer.GetGeneralById(LordId, false);
            return ConfigLordExperience.Training.GetTrainingExp(lord.level, lord.Training.IntervalsCount);
        }

        public float TrainingProgress
        {
            // The value is not clamped: it is negative before the start and above 1 after the end.
            // Halfway through it gives 0.5.
            get { return (AppGlobalVariables.ServerTick - StartTime)/(float) (IntervalsCount*ConfigLordExperience.Training.interval); }
        }

        public string LocalizedTimeLeft
        {
            get
            {
                // Uses the training of the lord belonging to the shown player, not this instance's
                // own fields.
                var lord = BaseView2.ShownPlayer.GetGeneralById(LordId, false);
                // The remaining ticks are divided by 1000 and rounded, then multiplied by 1000
                // again for formatting with three units.
                var seconds = UnityEngine.Mathf.RoundToInt((lord.Training.IntervalsCount * ConfigLordExperience.Training.interval + lord.Training.StartTime - AppGlobalVariables.ServerTick) / 1000f);
                return (seconds*1000L).ToDayHourMinutesSecondsString(3);
            }
        }

        public TrainingStatusInfo Clone()
        {
            return new TrainingStatusInfo(LordId, IntervalsCount, StartTime);
        }

        public int CancelPayback
        {
            get
            {
                // Rounded up, so factor 0.5, price 3 and 3 intervals give 4.5, which is returned
                // as 5.
                return UnityEngine.Mathf.CeilToInt(ConfigLordExperience.Training.CancelPaybackFactor*ConfigLordExperience.Training.PricePerInterval*IntervalsCount);
            }
        }
    }
}
