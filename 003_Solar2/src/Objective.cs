/*
 * Gives each objective a fixed string key with an "o_" prefix, grouped under headings by where the
 * objective belongs: marathon, mission, sandbox, easter eggs and challenge missions. A separate
 * enum holds the two completion levels. The keys are compile-time constants, so their text is
 * copied into the code that reads them.
 */
namespace Solar2
{
    public static class Obj
    {
        // marathon

        public const string supremacy = "o_supremacy";
        public const string asteroidNursery = "o_asteroidNursery";
        public const string bigCrunch = "o_bigCrunch";
        public const string betrayal = "o_betrayal";
        public const string entity = "o_entity";

        public const string superClock = "o_superClock";
        /// <summary>
        /// The value is "o_overCrowding" with a capital C, while the constant name is lowercase, so
        /// renaming the field keeps the key the same and only the string counts.
        /// </summary>
        public const string overcrowding = "o_overCrowding";

        // mission

        public const string elite = "o_elite";

        // sandbox

        public const string speedCycle = "o_speedCycle";
        public const string flyingBlind = "o_flyingBlind";

        // easter eggs

        public const string gentle = "o_gentle";
        public const string ninja = "o_ninja";
        public const string iGotThis = "o_iGotThis";
        public const string hoboStar = "o_hoboStar";
        public const string imLate = "o_imLate";
        public const string phantom = "o_phantom";
        public const string kitties = "o_kitties";
        public const string lost = "o_lost";
        public const string grindStar = "o_grindStar";
        public const string iDontSuck = "o_iDontSuck";
        public const string darkChampion = "o_darkChampion";
        public const string masterThief = "o_masterThief";

        // challenge missions

        public const string challengeNovice = "o_challengeNovice";
        public const string challengePro = "o_challengePro";
        public const string snowFight = "o_snowFight";
    }

    /// <summary>
    /// Incomplete is value 0, which makes it the default for any uninitialised field of this type.
    /// </summary>
    public enum ObjectiveCompletionLevel
    {
        Incomplete,
        Complete,
    }
}
