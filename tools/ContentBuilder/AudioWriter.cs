using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ContentBuilder
{
    /// <summary>
    /// Writes the game's audio, all of it silence:
    /// AudioXACT/ (the XACT settings, sound and music banks and their wave banks, which Main loads by path)
    /// and AudioSoundEffect/ (the wave sheet "audio" that WaveSheet.Load reads, with a SoundEffect XNB per sound).
    /// </summary>
    public static class AudioWriter
    {
        /// <summary>
        /// Categories: the SolarAssets.SoundSets names that Main sets volumes on and that Epsilon pauses and resumes.
        /// </summary>
        static readonly string[] Categories = { "Music", "MusicPause", "IngameSounds", "IngameSoundLoops", "MenuSounds" };
        static readonly string[] MusicCategories = { "Music", "MusicPause" };

        /// <summary>
        /// Variables: CameraZoom is set by SolarAudio.UpdateCamera (its range is that of SolarAudio's zoom curve);
        /// Distance and OrientationAngle are set by Cue.Apply3D when a cue is played at an emitter.
        /// </summary>
        static readonly XactWriter.Variable[] Variables =
        {
            new XactWriter.Variable("CameraZoom", true, 0f, 1f),
            new XactWriter.Variable("Distance", false, 0f, float.MaxValue),
            new XactWriter.Variable("OrientationAngle", false, 0f, 180f),
        };

        /// <summary>
        /// Sounds played through AudioManager.PlayBasicCue: SolarAudio.CueExceptions (played from the wave sheet,
        /// or from XACT when the wave sheet is not loaded), the menu cues of MenuItem.SetAudio and the menus,
        /// MissionAPI's message_new and Getaway's mission_alarm.
        /// </summary>
        static readonly string[] CueExceptions =
        {
            "absorbed_asteroid", "absorbed_blackhole", "absorbed_planet", "absorbed_ship", "absorbed_star", "collision_asteroid_asteroid",
            "collision_planet_asteroid", "collision_planet_planet", "collision_star_asteroid", "collision_star_planet", "collision_star_star",
            "explode_asteroid", "explode_aura", "explode_capital", "explode_heavy", "explode_missile", "explode_planet", "explode_star",
            "explode_striker", "loop_blackhole", "loop_star", "orbit_planet_to_asteroid", "orbit_star_to_planet", "shield_powerdown",
            "shield_powerup", "shoot_aura", "shoot_capital", "shoot_heavy", "shoot_striker", "shoot_turret", "spawned_aura", "spawned_capital",
            "spawned_heavy", "spawned_striker", "spawned_turret", "transform_asteroid_to_planet", "transform_planet_to_star",
            "transform_star_to_blackhole", "mission_kittyplanetdestroyed"
        };
        static readonly string[] MenuCues = { "menu_back", "menu_rollover", "menu_select", "message_new" };
        static readonly string[] IngameCues = { "mission_alarm" };

        /// <summary>
        /// Music cues of the music bank: SolarAudio.MusicCues, which holds every track Moosic.PlayTrack is given
        /// (Solar2Music and the missions) and PauseMenuScreen's music_pause.
        /// </summary>
        static readonly string[] MusicCues =
        {
            "music_ambient", "music_solar2v3", "music_pause", "music_mom", "music_discoveries", "music_suspense", "music_boss",
            "music_finalcutscene", "music_bigbang", "music_bigcrunch", "music_constel", "music_geom"
        };

        const string SheetFolder = "AudioSoundEffect";
        const int SoundInstances = 4;
        const float WaveSeconds = 0.1f;

        public static void Write(string contentDir)
        {
            string xact = Path.Combine(contentDir, "AudioXACT");

            XactWriter.WriteSettings(Path.Combine(xact, "solar2audio.xgs"), Categories, MusicCategories, Variables);

            List<string> soundNames = new List<string>(CueExceptions);
            soundNames.AddRange(MenuCues);
            soundNames.AddRange(IngameCues);
            XactWriter.Cue[] sounds = BankCues(soundNames);
            XactWriter.WriteSoundBank(Path.Combine(xact, "Solar2Sounds.xsb"), "Solar2SoundWaves", sounds);
            XactWriter.WriteWaveBank(Path.Combine(xact, "Solar2SoundWaves.xwb"), "Solar2SoundWaves", sounds.Length, WaveSeconds);

            XactWriter.Cue[] music = BankCues(new List<string>(MusicCues));
            XactWriter.WriteSoundBank(Path.Combine(xact, "Solar2Music.xsb"), "Solar2MusicWaves", music);
            XactWriter.WriteWaveBank(Path.Combine(xact, "Solar2MusicWaves.xwb"), "Solar2MusicWaves", music.Length, WaveSeconds);

            WriteWaveSheet(contentDir);
        }

        /// <summary>
        /// A cue per name, each playing its own wave (track i of the bank), in the category the game
        /// treats it as: music_pause MusicPause, other music Music, menu sounds and messages MenuSounds,
        /// loops IngameSoundLoops, the rest IngameSounds.
        /// </summary>
        static XactWriter.Cue[] BankCues(List<string> names)
        {
            XactWriter.Cue[] cues = new XactWriter.Cue[names.Count];
            for (int i = 0; i < names.Count; i++)
            {
                string name = names[i];
                string category = "IngameSounds";
                if (name == "music_pause")
                {
                    category = "MusicPause";
                }
                else if (name.StartsWith("music_"))
                {
                    category = "Music";
                }
                else if (name.StartsWith("menu_") || name.StartsWith("message_"))
                {
                    category = "MenuSounds";
                }
                else if (name.StartsWith("loop_"))
                {
                    category = "IngameSoundLoops";
                }
                cues[i] = new XactWriter.Cue(name, System.Array.IndexOf(Categories, category), i);
            }
            return cues;
        }

        /// <summary>
        /// Writes AudioSoundEffect/audio.xml in the XNA intermediate layout WaveSheetContent.LoadFromXML reads
        /// (Asset: SheetName, AudioItems of Name, Link, NumInstances) and a silent SoundEffect beside it for each
        /// item, linked by its asset name. The sounds are SolarAudio.CueExceptions and music_ambient, the cue
        /// wrapper Moosic loops and SolarAudio.ScriptCues sets up; music_ambient has one instance, the others four.
        /// </summary>
        static void WriteWaveSheet(string contentDir)
        {
            List<string> names = new List<string>(CueExceptions);
            names.Add("music_ambient");

            StringBuilder xml = new StringBuilder();
            xml.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            xml.AppendLine("<XnaContent>");
            xml.AppendLine("  <Asset Type=\"PowerRuntime.WaveSheetContent\">");
            xml.AppendLine("    <SheetName>audio</SheetName>");
            xml.AppendLine("    <AudioItems>");
            foreach (string name in names)
            {
                string link = SheetFolder + "/" + name;
                int instances = name == "music_ambient" ? 1 : SoundInstances;
                xml.AppendLine("      <Item><Name>" + name + "</Name><Link>" + link + "</Link><NumInstances>" + instances + "</NumInstances></Item>");
                WriteSoundEffect(Path.Combine(contentDir, link + ".xnb"));
            }
            xml.AppendLine("    </AudioItems>");
            xml.AppendLine("  </Asset>");
            xml.AppendLine("</XnaContent>");
            File.WriteAllText(Path.Combine(contentDir, SheetFolder, "audio.xml"), xml.ToString());
        }

        /// <summary>
        /// A SoundEffect XNB (SoundEffectReader): WAVEFORMATEX of 16-bit mono PCM, the samples, loop start,
        /// loop length (in samples) and duration (ms).
        /// </summary>
        static void WriteSoundEffect(string path)
        {
            byte[] samples = XactWriter.Silence(WaveSeconds);
            XnbWriter.Write(path, new[] { "Microsoft.Xna.Framework.Content.SoundEffectReader" }, writer =>
            {
                writer.Write7BitEncodedInt(1);
                writer.Write(18);
                writer.Write((short)1); // PCM
                writer.Write((short)1); // channels
                writer.Write(XactWriter.Rate);
                writer.Write(XactWriter.Rate * 2); // bytes per second
                writer.Write((short)2); // block align
                writer.Write((short)16); // bits per sample
                writer.Write((short)0);
                writer.Write(samples.Length);
                writer.Write(samples);
                writer.Write(0);
                writer.Write(samples.Length / 2);
                writer.Write((int)(WaveSeconds * 1000));
            });
        }
    }
}
