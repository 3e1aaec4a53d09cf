/*
 * Game-specific audio setup on top of AudioManager. ScriptCues attaches volume callbacks and fixed
 * volume and pitch settings to the sound-effect cues. The callbacks read piecewise RPCCurve
 * tables, which map game values to volume levels down to −96, and convert them with
 * XACTVolumeToSEVolume. Most cues fade with listener distance and camera zoom and also receive a
 * global volume; music and four interface cues are left out of that. UpdateCamera writes the
 * shared CameraZoom variable that ZoomAttenuation reads, so zoom fading only changes while
 * UpdateCamera keeps running.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Power;
using System;
using System.Collections.Generic;

namespace Solar2
{
    public class SolarAudio : AudioManager
    {
        /// <summary>
        /// Static volume returned by GlobalSoundEffectVolume for every cue that gets the global
        /// volume callback.
        /// </summary>
        public static float GlobalSoundVolume = 1f;
        public static readonly string[] CueExceptions = new string[] { 
            "absorbed_asteroid", "absorbed_blackhole", "absorbed_planet", "absorbed_ship", "absorbed_star", "collision_asteroid_asteroid", "collision_planet_asteroid", "collision_planet_planet", "collision_star_asteroid", "collision_star_planet", 
            "collision_star_star", "explode_asteroid", "explode_aura", "explode_capital", "explode_heavy", "explode_missile", "explode_planet", "explode_star", "explode_striker", "loop_blackhole", "loop_star", "orbit_planet_to_asteroid", 
            "orbit_star_to_planet", "shield_powerdown", "shield_powerup", "shoot_aura", "shoot_capital", "shoot_heavy", "shoot_striker", "shoot_turret", "spawned_aura", "spawned_capital", "spawned_heavy", "spawned_striker", 
            "spawned_turret", "transform_asteroid_to_planet", "transform_planet_to_star", "transform_star_to_blackhole", "mission_kittyplanetdestroyed" 
         };
        /// <summary>
        /// Names treated as music. ScriptCues skips distance, zoom and global volume callbacks for
        /// them.
        /// </summary>
        public static readonly List<string> MusicCues = new List<string> { "music_ambient", "music_solar2v3", "music_pause", "music_mom", "music_discoveries", "music_suspense", "music_boss", "music_finalcutscene", "music_bigbang", "music_bigcrunch", "music_constel", "music_geom" };
        /// <summary>
        /// Distance curve read by GetY: level 0 at the listener, −3 at 1500 units and −96 at 3000.
        /// </summary>
        private RPCCurve distanceCurve = new RPCCurve(new Microsoft.Xna.Framework.Vector3[] { new Vector3(0f, 0f, 0f), new Vector3(1500f, -3f, 3f), new Vector3(3000f, -96f, 0f) });
        /// <summary>
        /// Zoom curve over the remapped CameraZoom value: −2 at 0, rising to 0 at 1.
        /// </summary>
        private RPCCurve zoomCurve = new RPCCurve(new Microsoft.Xna.Framework.Vector3[] { new Vector3(0f, -2f, 0f), new Vector3(1f, 0f, 0f) });
        /// <summary>
        /// Star loop level by body speed: −96 at speed 0, rising to 0 at speed 800.
        /// </summary>
        private RPCCurve starSpeedCurve = new RPCCurve(new Microsoft.Xna.Framework.Vector3[] { new Vector3(0f, -96f, 1f), new Vector3(800f, 0f, 0f) });
        /// <summary>
        /// Collision level by force factor: −30 at 0, rising to 0 at 1.
        /// </summary>
        private RPCCurve collisionCurve = new RPCCurve(new Microsoft.Xna.Framework.Vector3[] { new Vector3(0f, -30f, 0f), new Vector3(1f, 0f, 0f) });
        /// <summary>
        /// The fade-in rises from −96 to 0 over an input of 0 to 2; the fade-out below mirrors it.
        /// </summary>
        private RPCCurve musicFadeInCurve = new RPCCurve(new Microsoft.Xna.Framework.Vector3[] { new Vector3(0f, -96f, 3f), new Vector3(2f, 0f, 0f) });
        private RPCCurve musicFadeOutCurve = new RPCCurve(new Microsoft.Xna.Framework.Vector3[] { new Vector3(0f, 0f, 3f), new Vector3(2f, -96f, 0f) });
        /// <summary>
        /// Last value written to the CameraZoom variable.
        /// </summary>
        protected float savedZoom;

        public SolarAudio(bool useXACTByDefault, params string[] cueExceptionsStrings) : base(useXACTByDefault, cueExceptionsStrings)
        {
            // Starts CameraZoom at 0 so ZoomAttenuation has a value before the first UpdateCamera
            // call.
            base.SetGlobalSoundEffectVariable("CameraZoom", 0f);
        }

        /// <summary>
        /// Maps the CollisionForceFactor local variable through collisionCurve. A factor of 0 gives
        /// −30 before conversion, and 1 gives 0.
        /// </summary>
        public float CollisionForceCurve(AudioManager manager, float value)
        {
            return XACTVolumeToSEVolume(this.collisionCurve.GetY(value));
        }

        /// <summary>
        /// Uses the straight-line distance between listener and emitter, so a source 1500 units
        /// away reads −3 before conversion.
        /// </summary>
        public float DistanceAttenuation(AudioListener listener, AudioEmitter emitter)
        {
            return XACTVolumeToSEVolume(this.distanceCurve.GetY(Vector3.Distance(listener.Position, emitter.Position)));
        }

        public float GlobalSoundEffectVolume(AudioManager manager)
        {
            return GlobalSoundVolume;
        }

        public float MusicFadeInCurve(AudioManager manager, float value)
        {
            return XACTVolumeToSEVolume(this.musicFadeInCurve.GetY(value));
        }

        public float MusicFadeOutCurve(AudioManager manager, float value)
        {
            return XACTVolumeToSEVolume(this.musicFadeOutCurve.GetY(value));
        }

        /// <summary>
        /// CreateCueWrappersOnWaveSheets must run first, because both the loop and the named
        /// lookups below read soundEffectCues. Each named cue is assumed to exist.
        /// </summary>
        public override void ScriptCues()
        {
            base.CreateCueWrappersOnWaveSheets();
            foreach (KeyValuePair<string, CueWrapper> pair in base.soundEffectCues)
            {
                // Music cues, menu_back, menu_rollover, menu_select and message_new get no
                // distance, zoom or global attenuation.
                if ((!MusicCues.Contains(pair.Key) && (pair.Key != "menu_back")) && ((pair.Key != "menu_rollover") && (pair.Key != "menu_select")) && (pair.Key != "message_new"))
                {
                    pair.Value.AddVolumeRPC3D(new RPCFunctionOn3D(this.DistanceAttenuation));
                    pair.Value.AddVolumeRPCGlobalVariable(new RPCFunctionOnVariable(this.ZoomAttenuation));
                    pair.Value.AddVolumeRPCGlobalVariable(new RPCFunctionOnVariable(this.GlobalSoundEffectVolume));
                }
            }
            // The six collision cues also scale with the CollisionForceFactor local variable, in
            // addition to their fixed levels set below.
            base.soundEffectCues["collision_asteroid_asteroid"].AddVolumeRPCLocalVariable("CollisionForceFactor", new RPCFunctionOnLocalVariable(this.CollisionForceCurve));
            base.soundEffectCues["collision_planet_asteroid"].AddVolumeRPCLocalVariable("CollisionForceFactor", new RPCFunctionOnLocalVariable(this.CollisionForceCurve));
            base.soundEffectCues["collision_planet_planet"].AddVolumeRPCLocalVariable("CollisionForceFactor", new RPCFunctionOnLocalVariable(this.CollisionForceCurve));
            base.soundEffectCues["collision_star_asteroid"].AddVolumeRPCLocalVariable("CollisionForceFactor", new RPCFunctionOnLocalVariable(this.CollisionForceCurve));
            base.soundEffectCues["collision_star_planet"].AddVolumeRPCLocalVariable("CollisionForceFactor", new RPCFunctionOnLocalVariable(this.CollisionForceCurve));
            base.soundEffectCues["collision_star_star"].AddVolumeRPCLocalVariable("CollisionForceFactor", new RPCFunctionOnLocalVariable(this.CollisionForceCurve));
            // The star loop follows the BodySpeed local variable, so a slow star is quieter.
            base.soundEffectCues["loop_star"].AddVolumeRPCLocalVariable("BodySpeed", new RPCFunctionOnLocalVariable(this.StarSpeedAttenuation));
            // AddBasicSettings takes two volume values followed by two pitch values, matching the
            // calls below.
            base.soundEffectCues["music_ambient"].AddBasicSettings(0.1f, 0.1f, 0f, 0f);
            // The shared −5 level for all absorb cues, converted once.
            float num = XACTVolumeToSEVolume(-5f);
            base.soundEffectCues["absorbed_asteroid"].AddBasicSettings(num, num, 0f, 0f);
            base.soundEffectCues["absorbed_blackhole"].AddBasicSettings(num, num, 0f, 0f);
            base.soundEffectCues["absorbed_planet"].AddBasicSettings(num, num, 0f, 0f);
            base.soundEffectCues["absorbed_ship"].AddBasicSettings(num, num, 0f, 0f);
            base.soundEffectCues["absorbed_star"].AddBasicSettings(num, num, 0f, 0f);
            base.soundEffectCues["collision_asteroid_asteroid"].AddBasicSettings(XACTVolumeToSEVolume(-4f), XACTVolumeToSEVolume(-4f), 0f, 0f);
            base.soundEffectCues["collision_planet_asteroid"].AddBasicSettings(XACTVolumeToSEVolume(-8f), XACTVolumeToSEVolume(-8f), 0f, 0f);
            base.soundEffectCues["collision_star_asteroid"].AddBasicSettings(XACTVolumeToSEVolume(-8f), XACTVolumeToSEVolume(-8f), 0f, 0f);
            base.soundEffectCues["collision_planet_planet"].AddBasicSettings(XACTVolumeToSEVolume(-4f), XACTVolumeToSEVolume(-4f), 0f, 0f);
            base.soundEffectCues["collision_star_planet"].AddBasicSettings(XACTVolumeToSEVolume(-4f), XACTVolumeToSEVolume(-4f), 0f, 0f);
            base.soundEffectCues["collision_star_star"].AddBasicSettings(XACTVolumeToSEVolume(-4f), XACTVolumeToSEVolume(-4f), 0f, 0f);
            // The explosion cues vary pitch between −1 and 1 on each play; zero pitch values
            // elsewhere leave pitch fixed.
            base.soundEffectCues["explode_aura"].AddBasicSettings(XACTVolumeToSEVolume(-8f), XACTVolumeToSEVolume(-8f), XACTPitchToSEPitch(-1f), XACTPitchToSEPitch(1f));
            base.soundEffectCues["explode_capital"].AddBasicSettings(XACTVolumeToSEVolume(-8f), XACTVolumeToSEVolume(-8f), XACTPitchToSEPitch(-1f), XACTPitchToSEPitch(1f));
            base.soundEffectCues["explode_heavy"].AddBasicSettings(XACTVolumeToSEVolume(-8f), XACTVolumeToSEVolume(-8f), XACTPitchToSEPitch(-1f), XACTPitchToSEPitch(1f));
            base.soundEffectCues["explode_striker"].AddBasicSettings(XACTVolumeToSEVolume(-8f), XACTVolumeToSEVolume(-8f), XACTPitchToSEPitch(-1f), XACTPitchToSEPitch(1f));
            base.soundEffectCues["explode_missile"].AddBasicSettings(XACTVolumeToSEVolume(-8f), XACTVolumeToSEVolume(-8f), XACTPitchToSEPitch(-1f), XACTPitchToSEPitch(1f));
            base.soundEffectCues["explode_asteroid"].AddBasicSettings(XACTVolumeToSEVolume(-8f), XACTVolumeToSEVolume(-8f), XACTPitchToSEPitch(-1f), XACTPitchToSEPitch(1f));
            base.soundEffectCues["explode_planet"].AddBasicSettings(XACTVolumeToSEVolume(-8f), XACTVolumeToSEVolume(-8f), XACTPitchToSEPitch(-1f), XACTPitchToSEPitch(1f));
            // Star explosions are left nearly full at −1, louder than the −8 used for the other
            // explosions.
            base.soundEffectCues["explode_star"].AddBasicSettings(XACTVolumeToSEVolume(-1f), XACTVolumeToSEVolume(-1f), XACTPitchToSEPitch(-1f), XACTPitchToSEPitch(1f));
            base.soundEffectCues["loop_blackhole"].AddBasicSettings(XACTVolumeToSEVolume(-8f), XACTVolumeToSEVolume(-8f), 0f, 0f);
            base.soundEffectCues["loop_star"].AddBasicSettings(XACTVolumeToSEVolume(-8f), XACTVolumeToSEVolume(-8f), 0f, 0f);
            base.soundEffectCues["orbit_planet_to_asteroid"].AddBasicSettings(XACTVolumeToSEVolume(-8f), XACTVolumeToSEVolume(-8f), 0f, 0f);
            base.soundEffectCues["orbit_star_to_planet"].AddBasicSettings(XACTVolumeToSEVolume(-0.3f), XACTVolumeToSEVolume(-0.3f), 0f, 0f);
            // Shield cues are the quietest settings here, at −18 and −16.
            base.soundEffectCues["shield_powerdown"].AddBasicSettings(XACTVolumeToSEVolume(-18f), XACTVolumeToSEVolume(-18f), 0f, 0f);
            base.soundEffectCues["shield_powerup"].AddBasicSettings(XACTVolumeToSEVolume(-16f), XACTVolumeToSEVolume(-16f), 0f, 0f);
            // The aura shot is pitched down, varying between −5 and −3.
            base.soundEffectCues["shoot_aura"].AddBasicSettings(XACTVolumeToSEVolume(-6f), XACTVolumeToSEVolume(-6f), XACTPitchToSEPitch(-5f), XACTPitchToSEPitch(-3f));
            base.soundEffectCues["shoot_heavy"].AddBasicSettings(XACTVolumeToSEVolume(-8f), XACTVolumeToSEVolume(-8f), XACTPitchToSEPitch(-2f), XACTPitchToSEPitch(0f));
            base.soundEffectCues["shoot_striker"].AddBasicSettings(XACTVolumeToSEVolume(-8f), XACTVolumeToSEVolume(-8f), XACTPitchToSEPitch(-1f), XACTPitchToSEPitch(1f));
            base.soundEffectCues["shoot_turret"].AddBasicSettings(XACTVolumeToSEVolume(-8f), XACTVolumeToSEVolume(-8f), XACTPitchToSEPitch(-1f), XACTPitchToSEPitch(1f));
            base.soundEffectCues["shoot_capital"].AddBasicSettings(XACTVolumeToSEVolume(-14f), XACTVolumeToSEVolume(-14f), 0f, 0f);
            base.soundEffectCues["spawned_aura"].AddBasicSettings(XACTVolumeToSEVolume(-8f), XACTVolumeToSEVolume(-8f), 0f, 0f);
            base.soundEffectCues["spawned_capital"].AddBasicSettings(XACTVolumeToSEVolume(-8f), XACTVolumeToSEVolume(-8f), 0f, 0f);
            base.soundEffectCues["spawned_heavy"].AddBasicSettings(XACTVolumeToSEVolume(-8f), XACTVolumeToSEVolume(-8f), 0f, 0f);
            base.soundEffectCues["spawned_striker"].AddBasicSettings(XACTVolumeToSEVolume(-8f), XACTVolumeToSEVolume(-8f), 0f, 0f);
            base.soundEffectCues["spawned_turret"].AddBasicSettings(XACTVolumeToSEVolume(-8f), XACTVolumeToSEVolume(-8f), 0f, 0f);
            base.soundEffectCues["transform_asteroid_to_planet"].AddBasicSettings(XACTVolumeToSEVolume(-8f), XACTVolumeToSEVolume(-8f), 0f, 0f);
            base.soundEffectCues["transform_planet_to_star"].AddBasicSettings(XACTVolumeToSEVolume(-8f), XACTVolumeToSEVolume(-8f), 0f, 0f);
            base.soundEffectCues["transform_star_to_blackhole"].AddBasicSettings(XACTVolumeToSEVolume(-8f), XACTVolumeToSEVolume(-8f), 0f, 0f);
            base.soundEffectCues["mission_kittyplanetdestroyed"].AddBasicSettings(XACTVolumeToSEVolume(-8f), XACTVolumeToSEVolume(-8f), 0f, 0f);
        }

        /// <summary>
        /// Clamps the curve output to between −96 and 0 before conversion, so speeds outside 0 to
        /// 800 cannot go past either end.
        /// </summary>
        public float StarSpeedAttenuation(AudioManager manager, float value)
        {
            return XACTVolumeToSEVolume(MathHelper.Clamp(this.starSpeedCurve.GetY(value), -96f, 0f));
        }

        public override void UpdateCamera(WorldCamera camera)
        {
            base.UpdateCamera(camera);
            // Rewrites the variable only when the raw zoom differs from savedZoom by more than
            // 0.05.
            if (Math.Abs(this.savedZoom - camera.GetZoom()) > 0.05f)
            {
                // Remaps zoom so that 0.25 becomes 0 and 0.65 becomes 1, which puts that zoom band
                // across the zoom curve's input range.
                this.savedZoom = (2.5f * camera.GetZoom()) - 0.625f;
                // The XACT engine variable is set only when XACT is enabled; the sound-effect copy
                // is always updated.
                if (base.xactEnabled)
                {
                    base.engine.SetGlobalVariable("CameraZoom", this.savedZoom);
                }
                base.SetGlobalSoundEffectVariable("CameraZoom", this.savedZoom);
            }
        }

        /// <summary>
        /// Reads the remapped CameraZoom value. At camera zoom 0.25 the value is 0, so the curve
        /// gives −2 before conversion.
        /// </summary>
        public float ZoomAttenuation(AudioManager manager)
        {
            return XACTVolumeToSEVolume(this.zoomCurve.GetY(manager.GetGlobalSoundEffectVariable("CameraZoom")));
        }
    }
}
