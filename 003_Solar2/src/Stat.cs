/*
 * Gives each tracked statistic a fixed string key with an "s_" prefix. General statistics come
 * first, then one key per challenge level. The challenge constants name what is counted, such as
 * hits, time, count or points, but their values keep only the level name.
 */
namespace Solar2
{
    public static class Stat
    {
        public const string time = "s_time";

        public const string travelDistance = "s_travelDistance";

        public const string asteroidsDestroyed = "s_asteroidsDestroyed";

        public const string planetsDestroyed = "s_planetsDestroyed";

        public const string starsDestroyed = "s_starsDestroyed";

        public const string shipsDestroyedByYourLife = "s_shipsDestroyedByYourLife";

        public const string mostAsteroidsAroundPlanet = "s_mostAsteroidsAroundPlanet";

        public const string fastestSpeedCycle = "s_fastestSpeedCycle";

        public const string largestMultiStarSystem = "s_largestMultiStarSystem";

        // challenge levels

        public const string c_concertEncore_hits = "s_concertEncore";
        public const string c_planetSurvival_time = "s_planetSurvival";
        public const string c_stayYoung_time = "s_stayYoung";
        public const string c_planetStealer_count = "s_planetStealer";
        public const string c_getawayAgain_hits = "s_getawayAgain";
        public const string c_darkDodger_time = "s_darkDodger";
        public const string c_atom_time = "s_atom";
        public const string c_slingshot_time = "s_slingshot";
        public const string c_starDuel_time = "s_starDuel";
        public const string c_geometry_time = "s_geometry";
        /// <summary>
        /// The constant is spelled "snowfight" in lowercase, but the key is "s_snowFight", so the
        /// value is what matters.
        /// </summary>
        public const string c_snowfight_points = "s_snowFight";
    }
}
