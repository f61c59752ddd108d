/*
 * Advances the research currently being studied by one frame and re-derives its finish and start
 * times. Each frame, Update adds the service's points-per-second rate times the frame's delta time
 * to the studied science's spent points. It then turns the remaining points into a time left and
 * back-computes a start tick from the server clock. It reads the shared ScienceService singleton
 * and does nothing until that service, its storage and a studied science all exist.
 */
using AstroLords.Services;
using AstroLords.Buffs;
using AstroLords.Configs;
using AstroLords.Domain;
using UnityEngine;

namespace AstroLords.Science
{
    public class ScienceController2
    {
        private static ScienceInfo _prevScience = null;
        private static double _prevSpeed = 0;

        public ScienceController2()
        {

        }

        public static void Update()
        {
            UpdateLearnedScienceStartTimeAndSpendPoints();
        }

        private static void UpdateLearnedScienceStartTimeAndSpendPoints() {
            if (null == ScienceService.instance || ScienceService.instance.Storage == null) {
                return;
            }
            ScienceStorageInfo storageInfo = ScienceService.instance.Storage;

            if (storageInfo.studiedScience == null) {
                return;
            }
            ScienceInfo learnedScience = storageInfo.studiedScience;
            double speed = ScienceService.instance.SciencePointsPerSecond;
            // Points earned this frame, for example 2 points per second times a 0.5 second frame
            // gives 1 point.
            double val = speed * Time.deltaTime;
            learnedScience.spentResearchPoints += val;

            // With 100 skill points for the level and 40 already spent, 60 points remain.
            double leftPoints = learnedScience.currentLevelConfig.skillPoints - learnedScience.spentResearchPoints;
            // Remaining points divided by points per second gives seconds, and multiplying by 1000
            // gives thousandths, so 60 points at 2 per second gives 30000.
            learnedScience.leftTime = leftPoints / speed * 1000.0;
            long serverTickNow = AppUtils.serverTick + (long)learnedScience.leftTime;
            // The start time is moved back by the full learning duration at the current speed, so
            // that start plus duration lands on the projected finish.
            learnedScience.startTime = serverTickNow - learnedScience.TicksToLearnScienceAtCurrSpeed;

            _prevScience = learnedScience;
            _prevSpeed = speed;
        }

        
    }
}
