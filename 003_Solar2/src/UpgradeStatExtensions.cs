namespace Solar2
{
    /// <summary>
    /// Level tables of an UpgradeStat given "in relative": each entry is the experience needed to go from
    /// one level to the next (GameStats.Life_XPLevels), so level 0 needs none and the top level needs them all.
    /// </summary>
    public static class UpgradeStatExtensions
    {
        /// <summary>
        /// The total experience needed to reach the given level from level 0.
        /// </summary>
        /// <param name="relativeLevels">The experience each level costs over the one below it</param>
        /// <param name="level">The level to reach (0 up to the number of entries)</param>
        public static float ExperienceToLevelInRelative(this float[] relativeLevels, int level)
        {
            float experience = 0f;
            // Sums the first `level` entries. Example: {100, 200, 300} with level 2 gives 300, and
            // level 0 gives 0. A level past the array length throws.
            for (int i = 0; i < level; i++)
            {
                experience += relativeLevels[i];
            }
            return experience;
        }
    }
}
