#region Using Statements
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using EasyStorage;
using SpriteSheetRuntime;
using Power;
#endregion


namespace Solar2
{
    /// <summary>
    /// Keeps one looping ambient bed under randomly chosen gameplay cues. The ambience fades out
    /// while a cue plays and fades back in once the cue has ended.
    /// </summary>
    public class Moosic
    {
        //VARIABLES
        #region FIELDS...

        //previouslyPlayed
        private const int previouslyPlayedCount = 2; //must be >=1
        //local cons
        private const float minAmbientPlayTime = 60f;
        private const float maxAmbientPlayTime = 120f;
        //sources and track status
        private AudioManager audioManager;
        private SoundEffectInstance ambientTrack;
        private Cue activeMusic;
        private string activeCueName;
        //tmrs
        private Timer ambientTimer = new Timer(1f, 1);
        private Timer preparingToPlayAmbientTimer = new Timer(2f, 1); //tmr to give a 2 sec gap to clean up and read multipliers/etc after XACT tells us that we're done playing.
        //eses
        private EasedFloat ambientVolume = new EasedFloat(5.0f, Ease.quadEaseInOut);
        //ctrl
        private List<string> previouslyPlayedRandomTracks = new List<string>(previouslyPlayedCount + 1);
        /// <summary>
        /// An XACT volume of -2 converted to the SoundEffect scale. It is applied on top of the
        /// player's music volume option.
        /// </summary>
        private float ambientMultiplier = AudioManager.XACTVolumeToSEVolume(-2f);

        #endregion //end field region


        /*---------------
        CONSTRUCTORS
        ---------------*/

        #region CONSTRUCTOR REGION...

        public Moosic(AudioManager audioManager)
        {
            this.audioManager = audioManager;

            //Ambience Setup
            if (audioManager.SoundEffectEnabled)
            {
                CueWrapper ambience = audioManager.GetCueWrapper("music_ambient");
                // ambientTrack stays null when sound effects are disabled, and Update then skips
                // the ambient volume. It starts silent so the first PlayAmbient fades it in.
                ambientTrack = ambience.Play(true, true);
                ambientTrack.Volume = 0.0f;
                ambientVolume.AbsoluteValue = 0.0f;
            }
        }

        #endregion //end constructor region


        /// <summary>
        /// Stops the active music cue immediately and releases it
        /// </summary>
        public void Unload()
        {
            if (activeMusic != null)
            {
                activeMusic.Stop(AudioStopOptions.Immediate);
            }
            activeMusic = null; //this removes the object ref so the garbage collector can do it's thang
        }  


        public void PlayTrack(string musicCue, bool addToPreviouslyPlayed)
        {
            // activeMusic stays null here, so Update keeps playing the ambience.
            if (!audioManager.XACTEnabled)
            {
                return;
            }

            if (activeMusic != null)
            {
                // The old cue winds down as authored, and its reference is dropped right after.
                activeMusic.Stop(AudioStopOptions.AsAuthored);
            }

            this.activeCueName = musicCue;
            activeMusic = audioManager.MusicBank.GetCue(activeCueName);

            activeMusic.Play();

            if (addToPreviouslyPlayed == true)
            {
                previouslyPlayedRandomTracks.Add(musicCue);
                // Keeps only the newest previouslyPlayedCount names, which is why the capacity is
                // one larger.
                while (previouslyPlayedRandomTracks.Count > previouslyPlayedCount)
                {
                    previouslyPlayedRandomTracks.RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// Plays AMBIENT TRACKS... any randomly selected regular area track is assumed to be a gameplay track and will be played with a much longer delay than ambient
        /// </summary>
        public void PlayAmbient()
        {
            if (activeMusic != null)
            {
                activeMusic.Stop(AudioStopOptions.Immediate);
            }
            activeMusic = null;

            // Update calls this every frame while no cue is active. The guard keeps the play-time
            // timer from restarting each frame.
            if (ambientVolume.AbsoluteValue != 1f)
            {
                ambientVolume.Value = 1f;
                ambientTimer.Reset(Funk.RandFloat(minAmbientPlayTime, maxAmbientPlayTime), 1);
            }
        }

        public void Update(float elapsed)
        {
            //if no music cue is active, the ambient track plays
            bool noActiveMusic = activeMusic == null;
            // Captured before PlayAmbient and before the stop branch clears activeMusic. A cue
            // that has just ended therefore starts the ambient timer on the following frame.
            if (noActiveMusic)
            {
                PlayAmbient();
            }
            else if (activeMusic.IsStopped || activeMusic.IsStopping)
            {
                // Waits 2 seconds after the cue stops before letting the ambience return.
                if (preparingToPlayAmbientTimer.Update(elapsed))
                {
                    preparingToPlayAmbientTimer.Reset();
                    activeMusic = null;
                }
            }
            else if (activeMusic != null && ambientVolume.AbsoluteValue != 0f)
            {
                ambientVolume.Value = 0f;
            }

            if (noActiveMusic)
            {
                if (ambientTimer.Update(elapsed))
                {
                    //previouslyplayed is how we cycle through the available track and avoid repeats
                    string cue = AnyGameplayTrack();
                    int innerloopcount = 0;
                    // Up to 40 redraws. If every track is in the recent list, the last draw plays
                    // anyway.
                    while (previouslyPlayedRandomTracks.Contains(cue) && innerloopcount++ < 40)
                    {
                        cue = AnyGameplayTrack();
                    }

                    PlayTrack(cue, true);
                }
            }

            if (ambientTrack != null)
            {
                // The volume is set before the ease advances, so it lags one frame behind.
                ambientTrack.Volume = ambientVolume.Value * Main.CurrentSaveGame.SavedOptions().musicVolume * ambientMultiplier;

                ambientVolume.Update(elapsed);
            }
        }


        public string AnyGameplayTrack()
        {
            // allGameplayMusic must be non-empty, because Next(0) returns 0 and indexing it
            // throws.
            return Solar2Music.allGameplayMusic[Funk.R.Next(Solar2Music.allGameplayMusic.Length)];
        }


    }
}
