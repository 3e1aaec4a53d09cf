/*
 * Gives each story mission and challenge level a fixed string key, and lists the reasons a mission
 * can end in failure. Story mission keys carry an "m_" prefix and challenge keys a "c_" prefix.
 * Apart from that prefix, each key repeats the name of its constant. Because the keys are const,
 * their text is copied into every place that reads them when that code is compiled, so code that
 * reads them must be rebuilt after a value changes.
 */
namespace Solar2
{
    /// <summary>
    /// Constants are grouped by mission line under the heading comments, and numbered constants
    /// such as assassin1 to assassin3 are separate keys rather than parts of one key.
    /// </summary>
    public static class Mis
    {
        // intro cutscene

        public const string introCutscene = "m_introCutscene";

        // assassin

        public const string trialMission = "m_trialMission";
        /// <summary>
        /// The intro steps sit in the assassin block alongside trialMission, but each step still
        /// has its own key.
        /// </summary>
        public const string introduction = "m_introduction";
        public const string introPlanet = "m_introPlanet";
        public const string introLife = "m_introLife";
        public const string introStar = "m_introStar";
        public const string introRespawn = "m_introRespawn";
        public const string introBlackHole = "m_introBlackHole";
        public const string introSaved = "m_introSaved";
        public const string assassin1 = "m_assassin1";
        public const string assassin2 = "m_assassin2";
        public const string assassin3 = "m_assassin3";

        // missile dodger

        public const string missileAvoider1 = "m_missileAvoider1";
        public const string missileAvoider2 = "m_missileAvoider2";

        // kamikaze hitman

        public const string kamikaze1 = "m_kamikaze1";
        public const string kamikaze2 = "m_kamikaze2";

        // star dodger

        public const string starDodger = "m_starDodger";

        // best friend

        public const string bestFriend = "m_bestFriend";

        // xenos planet

        public const string xenosPlanet1 = "m_xenosPlanet1";
        public const string xenosPlanet2 = "m_xenosPlanet2";
        public const string xenosPlanet3 = "m_xenosPlanet3";

        // duel planets

        public const string duelPlanet1 = "m_duelPlanet1";
        public const string duelPlanet2 = "m_duelPlanet2";

        // pruning

        public const string pruning1 = "m_pruning1";
        public const string pruning2 = "m_pruning2";

        // planet dodger

        public const string planetDodger = "m_planetDodger";

        // untouchable planet

        public const string untouchablePlanet = "m_untouchablePlanet";

        // orbit fixer

        public const string orbitFixer = "m_orbitFixer";

        // xenos star

        public const string xenosStar1 = "m_xenosStar1";
        public const string xenosStar2 = "m_xenosStar2";
        public const string xenosStar3 = "m_xenosStar3";

        // duel star

        public const string duelStar2 = "m_duelStar2";
        public const string duelStar3 = "m_duelStar3";
        public const string duelStar4 = "m_duelStar4";

        // stripper star

        public const string stripperStar = "m_stripperStar";

        // untouchable star

        public const string untouchableStar = "m_untouchableStar";

        // life protector

        public const string lifeProtector1 = "m_lifeProtector1";
        public const string lifeProtector2 = "m_lifeProtector2";

        // planet stealer

        public const string planetStealer1 = "m_planetStealer1";
        public const string planetStealer2 = "m_planetStealer2";

        // getaway

        public const string getaway = "m_getaway";

        // final boss

        public const string finalBossMessage = "m_finalBossMessage";

        /// <summary>
        /// finalBossMessage and finalBoss are two distinct keys, so the message and the boss fight
        /// are named separately.
        /// </summary>
        public const string finalBoss = "m_finalBoss";

        // challenge levels

        public const string c_concertEncore = "c_concertEncore";
        public const string c_planetSurvival = "c_planetSurvival";
        public const string c_stayYoung = "c_stayYoung";
        public const string c_planetStealer = "c_planetStealer";
        public const string c_getawayAgain = "c_getawayAgain";
        public const string c_darkDodger = "c_darkDodger";
        public const string c_atom = "c_atom";
        public const string c_slingshot = "c_slingshot";
        public const string c_starDuel = "c_starDuel";
        public const string c_geometry = "c_geometry";
        public const string c_snowFight = "c_snowFight";
    }

    /// <summary>
    /// Values follow declaration order from Abort = 0 to MissionDependency = 5, so inserting or
    /// reordering members shifts the number of every later member.
    /// </summary>
    public enum MissionFailReason
    {
        Abort,
        PlayerDestroyed,
        PlayerControlChange,
        ManualRespawn,
        RespawnSystemElapsed,
        MissionDependency,
    }
}
