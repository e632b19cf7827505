using System;

namespace BeltaZa.PeldaTor.Core.Squadrons
{
    public static class SquadronProgressionModel
    {
        // Experience thresholds for squadron levels 1 through 10
        private static readonly uint[] ExpThresholds =
        [
            0,      // Level 1
            10000,  // Level 2
            28000,  // Level 3
            55000,  // Level 4
            95000,  // Level 5
            150000, // Level 6
            225000, // Level 7
            320000, // Level 8
            440000, // Level 9
            600000  // Level 10
        ];

        /// <summary>
        /// Levels 0 and 1 map to 0, and anything above 10 gets the level-10 threshold.
        /// </summary>
        public static uint GetExperienceThresholdForLevel(uint level)
        {
            if (level <= 1) return 0;
            if (level > 10) return ExpThresholds[^1]; // Return last threshold for max level
            return ExpThresholds[level - 1];
        }

        /// <summary>
        /// Returns a 0-1 fraction of the way from this level's threshold to the next one; for
        /// example level 2 with 19000 exp gives (19000 − 10000) / 18000 = 0.5.
        /// </summary>
        public static float CalculateLevelProgress(uint currentExp, uint currentLevel)
        {
            if (currentLevel >= 10) return 1.0f; // Max level reached

            uint minExp = GetExperienceThresholdForLevel(currentLevel);
            uint maxExp = GetExperienceThresholdForLevel(currentLevel + 1);

            if (maxExp <= minExp) return 1.0f;

            // Clamping keeps the subtraction from underflowing when the exp is below this level's
            // threshold.
            uint clampedExp = Math.Clamp(currentExp, minExp, maxExp);
            return (float)(clampedExp - minExp) / (maxExp - minExp);
        }
    }
}
