/*
 * Declares the shared enumerations, font asset names and one callback type used across Solar2.
 * Only BasicPlayerRespawn.Asteroid has an explicit value, so each member's integer value is its
 * position in the list. Code that casts a member to int, as StayYoungChallenge does with
 * MenuSheet.popupicon_timer, depends on that order. Inserting or reordering members shifts every
 * later value.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Power;

namespace Solar2
{
    #region Delegates
    /// <summary>
    /// Callback signature that receives the destroyed target together with the indicator that was
    /// pointing at it.
    /// </summary>
    public delegate void IndicatorTargetDestroyed(GameObject target, Indicator indicator);
    #endregion

    #region Enums
    public enum AsteroidType
    {
        None,
        Normal,
        AlienArtifact,
        Plasma,
        DarkMatter,
    }

    /// <summary>
    /// Members are in plain character order, so stars10 through stars16 sit between stars1 and
    /// stars2; any integer use relies on exactly this order.
    /// </summary>
    public enum BackgroundsSheet
    {
        background_title,
        stars1,
        stars10,
        stars11,
        stars12,
        stars13,
        stars14,
        stars15,
        stars16,
        stars2,
        stars3,
        stars4,
        stars5,
        stars6,
        stars7,
        stars8,
        stars9,
        startexture,
    }

    /// <summary>
    /// Asteroid is pinned to 0 and the rest count up from it, which matches the default numbering.
    /// </summary>
    public enum BasicPlayerRespawn
    {
        Asteroid = 0,
        DarkMatter,
        Planet,
        Star,
        BinaryStar,
        NeutronStar,
        BlackHole,
    }

    /// <summary>
    /// None is the default value. God.Update maps every other member to a GameStage and leaves None
    /// unmatched.
    /// </summary>
    public enum BodyType
    {
        None,
        Asteroid,
        Planet,
        Star,
        MultiStar,
        BlackHole,
    }

    public enum FontSize
    {
        Small,
        Medium,
        Large,
        Header
    }

    /// <summary>
    /// Each constant holds the content name used for that font; as venus_10 shows, the constant's
    /// name need not equal its value.
    /// </summary>
    public static class Fonts
    {

        public const string venus_10 = "venus_10_1";
        public const string venus_12 = "venus_12";
        public const string venus_14 = "venus_14";
        public const string venus_30 = "venus_30";

    }

    /// <summary>
    /// Runs from the smallest body up to the end-game stages. God.isEndgame treats exactly the last
    /// three as end-game, and None is the value before any stage is chosen.
    /// </summary>
    public enum GameStage
    {
        None,
        Asteroid,
        SmallPlanet,
        LargePlanet,
        SmallStar,
        MedianStar,
        LargeStar,
        MultiStar,
        BlackHole,
        BigCrunch,
        BigBang,
        Final,
    }

    /// <summary>
    /// Also sorted by character, so dynamic_texture10 to 13 come right after dynamic_texture1.
    /// </summary>
    public enum GameplaySheet
    {
        ai_aura,
        ai_bullet,
        ai_capital,
        ai_heavy,
        ai_minerbase,
        ai_missile,
        ai_shield,
        ai_shield_flash,
        ai_ship,
        ai_turretbarrel,
        ai_turretbase,
        asteroid1,
        asteroid2,
        asteroid3,
        asteroid4,
        asteroid5,
        asteroid6,
        asteroid7,
        blackhole,
        blackhole_particle,
        concert_laser,
        concert_light,
        dynamic_base,
        dynamic_light,
        dynamic_overlay1,
        dynamic_overlay2,
        dynamic_overlay3,
        dynamic_overlay4,
        dynamic_overlay5,
        dynamic_overlay6,
        dynamic_texture1,
        dynamic_texture10,
        dynamic_texture11,
        dynamic_texture12,
        dynamic_texture13,
        dynamic_texture2,
        dynamic_texture3,
        dynamic_texture4,
        dynamic_texture5,
        dynamic_texture6,
        dynamic_texture7,
        dynamic_texture8,
        dynamic_texture9,
        orbit,
        planet_glow,
        robotics_bar_aura,
        robotics_bar_capital,
        robotics_bar_heavy,
        robotics_bar_striker,
        robotics_bar_turret,
        robotics_bar0,
        robotics_bar1,
        robotics_bar2,
        robotics_bar3,
        robotics_bar4,
        robotics_bar5,
        robotics_bar6,
        robotics_bar7,
        robotics_bar8,
        robotics_basic1,
        robotics_basic2,
        robotics_basic3,
        robotics_phase0,
        robotics_phase1,
        robotics_phase2,
        robotics_phase3,
        robotics_phase4,
        special_alienartifact_glow,
        special_plasma_particle,
        star_particle,
        sun_glow,
        troll,
        zap,
        zap_animated,
    }

    public enum LifeBuildType
    {
        None,
        Turret,
        Striker,
        Heavy,
        Capital,
        Aura,
        MissileTurret,
    }

    /// <summary>
    /// None means not yet computed; NoLife is the explicit no-life state that God.Update assigns.
    /// </summary>
    public enum LifeStage
    {
        None,
        NoLife,
        Small,
        Medium,
        Large
    }

    /// <summary>
    /// StayYoungChallenge casts popupicon_timer to int, so this member's position is the value that
    /// code receives.
    /// </summary>
    public enum MenuSheet
    {
        entity_angry,
        entity_happy,
        entity_intrigued,
        entity_lightglare,
        entity_normal,
        entity_notimpressed,
        entity_sad,
        entity_surprised,
        entity_veryhappy,
        entity_wink,
        indicator_arrow,
        indicator_ball,
        indicator_blackhole,
        indicator_missionicon_arrow,
        indicator_missionicon_asteroid,
        indicator_missionicon_blackhole,
        indicator_missionicon_demon,
        indicator_missionicon_dodge,
        indicator_missionicon_location,
        indicator_missionicon_missile,
        indicator_missionicon_orbit,
        indicator_missionicon_planet,
        indicator_missionicon_random,
        indicator_missionicon_ship,
        indicator_missionicon_star,
        indicator_simple,
        interface_bar_lower,
        interface_bar_upper,
        interface_targeter,
        large_entity,
        menu_bar_lower,
        menu_bar_upper,
        menu_mousecursor,
        objective_asteroidnursery,
        objective_betrayal,
        objective_bigcrunch,
        objective_challengenovice,
        objective_challengepro,
        objective_darkchampion,
        objective_elite,
        objective_entity,
        objective_flyingblind,
        objective_gentle,
        objective_grindstar,
        objective_hobostar,
        objective_idontsuck,
        objective_igotthis,
        objective_imlate,
        objective_kitties,
        objective_lost,
        objective_masterthief,
        objective_ninja,
        objective_overcrowding,
        objective_phantom,
        objective_speedcycle,
        objective_superclock,
        objective_supremacy,
        popupicon_error,
        popupicon_target,
        popupicon_timer,
        solar_title,
    }

    #endregion

}
