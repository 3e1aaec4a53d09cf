using System;

namespace Solar2
{
    /// <summary>
    /// Experience that climbs through levels, like a life planet's xp (GameStats.Life_XPLevels).
    /// Level 0 needs no experience; the top level is the number of entries in the level table,
    /// and the experience stops at what the top level needs (MaxExperience).
    /// </summary>
    public class UpgradeStat
    {
        /// <summary>
        /// Total experience needed to reach each level above 0.
        /// </summary>
        private float[] levelExperience;
        private float experience;
        private int level;

        /// <param name="levelsInRelative">True if each entry of levels is the experience from the level below it,
        /// false if each entry is the total experience that level needs</param>
        /// <param name="levels">One entry for each level above 0</param>
        public UpgradeStat(bool levelsInRelative, float[] levels)
        {
            // Totals are stored either way. Example: relative {100, 200, 300} becomes {100, 300,
            // 600}.
            levelExperience = new float[levels.Length];
            for (int i = 0; i < levels.Length; i++)
            {
                levelExperience[i] = levelsInRelative ? levels.ExperienceToLevelInRelative(i + 1) : levels[i];
            }
        }

        public int Level
        {
            get { return level; }
        }

        public float Experience
        {
            get { return experience; }
        }

        /// <summary>
        /// The experience the top level needs.
        /// </summary>
        public float MaxExperience
        {
            // The table needs at least one level. An empty table throws IndexOutOfRangeException
            // here.
            get { return levelExperience[levelExperience.Length - 1]; }
        }

        public void AddExperience(float amount)
        {
            SetExperience(experience + amount);
        }

        public void SetExperience(float newExperience)
        {
            // Experience is clamped to 0..MaxExperience, so it never goes negative and anything
            // past the top total is dropped.
            experience = Math.Min(Math.Max(newExperience, 0f), MaxExperience);

            level = 0;
            // Level is the number of totals reached. With {100, 300, 600}, an experience of 299
            // gives level 1 and 300 gives level 2.
            while (level < levelExperience.Length && experience >= levelExperience[level])
            {
                level++;
            }
        }

        /// <summary>
        /// The experience needed to reach the top level of a level table given in relative.
        /// </summary>
        public static float TotalExperienceInRelative(float[] relativeLevels)
        {
            return relativeLevels.ExperienceToLevelInRelative(relativeLevels.Length);
        }
    }
}
