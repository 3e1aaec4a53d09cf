/*
 * Checks Solar 2's audio on the content the content tool writes into Solar2Content under the
 * working folder, loaded either as XACT banks or as a wave sheet of sound effects. Two more tests
 * drive the pooled sound instances and the RPC curve on data made in the test alone.
 */
using System.IO;
using ContentBuilder;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Power;
using Xunit;

namespace Solar2.Tests
{
    /// <summary>
    /// The audio the content tool writes, loaded the way Main.LoadAudio loads it, and the engine's audio types.
    /// Main reads Solar2Content from the working folder, so the content is written there.
    /// </summary>
    public class AudioTests
    {
        /// <summary>
        /// Runs once, before the first test of the class, so each test finds the content written;
        /// the tests' relative paths resolve against the same working folder.
        /// </summary>
        static AudioTests()
        {
            AudioWriter.Write(Path.GetFullPath("Solar2Content"));
        }

        [Fact]
        public void XactHoldsTheCategoriesVariableAndCuesTheGamePlays()
        {
            AudioEngine engine = new AudioEngine(@"Solar2Content/AudioXACT/solar2audio.xgs");
            SoundBank sounds = new SoundBank(engine, @"Solar2Content/AudioXACT/Solar2Sounds.xsb");
            SoundBank music = new SoundBank(engine, @"Solar2Content/AudioXACT/Solar2Music.xsb");
            WaveBank soundWaves = new WaveBank(engine, @"Solar2Content/AudioXACT/Solar2SoundWaves.xwb");
            WaveBank musicWaves = new WaveBank(engine, @"Solar2Content/AudioXACT/Solar2MusicWaves.xwb");
            SolarAudio audio = new SolarAudio(true);
            audio.LoadXACT(engine, sounds, music, soundWaves, musicWaves);

            // Main's volume options, Epsilon's pause and the camera zoom of SolarAudio.UpdateCamera.
            foreach (SolarAssets.SoundSets set in new[] { SolarAssets.SoundSets.Music, SolarAssets.SoundSets.MusicPause,
                SolarAssets.SoundSets.IngameSounds, SolarAssets.SoundSets.IngameSoundLoops, SolarAssets.SoundSets.MenuSounds })
            {
                // Sets go by their enum names, which must match the categories in solar2audio.xgs;
                // there is no assert here, so these calls only have to run without throwing.
                audio.SetCategoryVolume(set.ToString(), 0.5f);
                audio.PauseCategory(set.ToString());
                audio.ResumeCategory(set.ToString());
            }
            engine.SetGlobalVariable("CameraZoom", 0.5f);

            foreach (string cue in SolarAudio.CueExceptions)
            {
                audio.PlayBasicCue(cue, new AudioEmitter(), null);
            }
            foreach (string cue in new[] { "menu_back", "menu_rollover", "menu_select", "message_new", "mission_alarm" })
            {
                audio.PlayBasicCue(cue);
            }
            foreach (string track in SolarAudio.MusicCues)
            {
                Cue cue = audio.MusicBank.GetCue(track);
                cue.Play();
                // Only the music cues are checked as playing; the cues above only have to play
                // without throwing.
                Assert.True(cue.IsPlaying, track);
            }
        }

        [Fact]
        public void WaveSheetGivesSolarAudioEverySoundItScripts()
        {
            SolarAudio audio = new SolarAudio(true, SolarAudio.CueExceptions);
            ContentManager content = new ContentManager(new GameServiceContainer(), "Solar2Content");
            audio.LoadSoundEffects(new WaveSheet[] { WaveSheet.Load("AudioSoundEffect/audio", content) });
            audio.ScriptCues();

            SoundEffectInstance ambient = audio.GetCueWrapper("music_ambient").Play(true, true);
            Assert.Equal(SoundState.Playing, ambient.State);
            Assert.Equal(1, audio.TotalInstances());

            audio.PauseAllSoundEffects();
            Assert.Equal(SoundState.Paused, ambient.State);
            audio.ResumeAllSoundEffects();
            Assert.Equal(SoundState.Playing, ambient.State);
            audio.StopAllSoundEffects();
            // Stopping leaves no instances, so the one play below brings the count back to 1.
            Assert.Equal(0, audio.TotalInstances());

            // With no XACT loaded, as when its files fail to load, a cue exception still plays as a sound effect
            audio.PlayBasicCue("absorbed_asteroid", new AudioEmitter(), null);
            Assert.Equal(1, audio.TotalInstances());
        }

        [Fact]
        public void SoundInstancePoolReusesTheOldestInstanceWhenAllAreBusy()
        {
            // 4410 bytes of 16-bit mono at 22050 Hz is 2205 samples, a tenth of a second; the pool
            // holds at most 2 instances, and looping keeps both of them busy.
            SoundInstancePool pool = new SoundInstancePool(new SoundEffect(new byte[4410], 22050, AudioChannels.Mono), 2);
            SoundEffectInstance first = pool.GetInstance();
            first.IsLooped = true;
            first.Play();
            SoundEffectInstance second = pool.GetInstance();
            second.IsLooped = true;
            second.Play();

            Assert.NotSame(first, second);
            // With both busy, TryGetInstance gives null, while GetInstance takes back the oldest,
            // first, and stops it.
            Assert.Null(pool.TryGetInstance());
            Assert.Same(first, pool.GetInstance());
            Assert.Equal(SoundState.Stopped, first.State);
            Assert.Equal(1, pool.TotalInstances);
        }

        [Fact]
        public void RPCCurveIsLinearBetweenPointsAndFlatOutside()
        {
            RPCCurve curve = new RPCCurve(new Vector3(0f, 0f, 0f), new Vector3(1500f, -3f, 3f));
            curve.AddPoint(3000f, -96f, 0f);

            // At 750, halfway from 0 to 1500, y is halfway from 0 to -3, which is -1.5; at 2250, y
            // is (-3 + -96) / 2 = -49.5; outside the points y stays at the nearest end's value.
            Assert.Equal(0f, curve.GetY(-10f));
            Assert.Equal(-1.5f, curve.GetY(750f));
            Assert.Equal(-49.5f, curve.GetY(2250f));
            Assert.Equal(-96f, curve.GetY(5000f));
        }
    }
}
