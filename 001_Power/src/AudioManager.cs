using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;

using SpriteSheetRuntime;

namespace Power
{
    /// <summary>
    /// An AudioManager wraps all functions related to playing sounds and music.
    /// With audio, you need to be able to support two sound input methods:
    /// 	XACT and Sound Effects
    /// Power takes these inputs and abstracts them to single sound playback functions. 
    /// </summary>
    public class AudioManager
    {
        protected bool xactEnabled;
        protected bool soundEffectEnabled;

        protected AudioEngine engine;
        private SoundBank soundBank;
        private SoundBank musicBank;
        private WaveBank waveSoundsBank;
        private WaveBank waveMusicBank;

        /// <summary>
        /// This is null until LoadSoundEffects runs. TotalInstances checks for null; the other
        /// sound effect methods rely on soundEffectEnabled instead.
        /// </summary>
        protected Dictionary<string, SoundInstancePool> soundEffectPools;
        private bool useXACTByDefault;

        /// <summary>
        /// Shared Listener object used in calculating positionally-dependent sounds.
        /// </summary>
        public AudioListener Listener
        {
            get
            {
                return listener;
            }
        }

        /// <summary>
        /// Access to the AudioManager's sound bank.
        /// </summary>
        public SoundBank SoundBank
        {
            get
            {
                return soundBank;
            }
        }

        /// <summary>
        ///  Access to the AudioManager's music bank.
        /// </summary>
        public SoundBank MusicBank
        {
            get
            {
                return musicBank;
            }
        }

        /// <summary>
        /// Returns true if XACT sounds are configured, enabled, and can be played.
        /// </summary>
        public bool XACTEnabled
        {
            get
            {
                return xactEnabled;
            }
        }

        /// <summary>
        /// Returns true if SoundEffects are constructed, enabled, and can be played.
        /// </summary>
        public bool SoundEffectEnabled
        {
            get
            {
                return soundEffectEnabled;
            }
        }

        /// <summary>
        /// This is keyed by cue name. PlayBasicCue and GetCueWrapper index it directly, so once
        /// sound effects are enabled a name missing here throws KeyNotFoundException.
        /// </summary>
        protected Dictionary<string, CueWrapper> soundEffectCues = new Dictionary<string, CueWrapper>( 10 );
        private Dictionary<string, float> globalSoundEffectVariables = new Dictionary<string, float>( 4 );

        protected AudioListener listener = new AudioListener();

        /// <summary>
        /// Only the keys matter. A cue name present here plays on the backend that is not the
        /// default.
        /// </summary>
        private Dictionary<string, bool> cueExceptions = new Dictionary<string, bool>();

        /// <summary>
        /// Creates a new AudioManager with the specified XACT default value.
        /// </summary>
        public AudioManager( bool useXACTByDefault )
        {
            this.useXACTByDefault = useXACTByDefault;

            // These static settings apply to every SoundEffect in the process. The huge distance
            // scale and zero Doppler scale keep distance from fading or shifting 3D sound.
            // CueWrapper sets volume, pitch and pan itself.
            SoundEffect.DistanceScale = float.MaxValue;
            SoundEffect.DopplerScale = 0;
        }

        /// <summary>
        /// Creates a new AudioManager with the specified XACT default value,
        /// as well as the provided XACT exception list. CueName values
        /// provided to constructor will be considered exceptions to the 
        /// default case. I.e. If you first start with OpenGL sounds, then
        /// you want all PlayBasicCues to use OpenGL unless there are 
        /// exceptions. Those exceptions would be given here. For example
        /// you can add cue name exception strings that always use XACT, strings that
        /// always use OpenGL Sound Effects, and strings that use Sound Objects.
        /// </summary>
        public AudioManager( bool useXACTByDefault, params string[] cueExceptionStrings )
        {
            this.useXACTByDefault = useXACTByDefault;
            SetExceptions( cueExceptionStrings );

            SoundEffect.DistanceScale = float.MaxValue;
            SoundEffect.DopplerScale = 0;
        }

        /// <summary>
        /// Loads the XACT sounds.
        /// </summary>
        public void LoadXACT( AudioEngine engine, SoundBank soundBank, SoundBank musicBank,
            WaveBank waveSoundsBank, WaveBank waveMusicBank )
        {
            // This sets xactEnabled without checking the arguments. PlayBasicCue then calls
            // soundBank directly.
            this.engine = engine;

            this.soundBank = soundBank;
            this.musicBank = musicBank;

            this.waveSoundsBank = waveSoundsBank;
            this.waveMusicBank = waveMusicBank;

            xactEnabled = true;
        }

        /// <summary>
        /// Converts the provided wave sheets into sound effects for later playback.
        /// </summary>
        public void LoadSoundEffects( WaveSheet[] waveSheets )
        {
            // Each call replaces the pools but leaves existing cue wrappers in place, and those
            // still hold the earlier pools.
            soundEffectPools = new Dictionary<string, SoundInstancePool>();

            // Create sound instances pools from all wave sheets.
            for ( int i = 0; i < waveSheets.Length; ++i )
            {
                for ( int j = 0; j < waveSheets[i].TotalSounds; j++ )
                {
                    string name = waveSheets[i].GetName( j );
                    // When several sheets hold the same name, the first sheet's sound and instance
                    // count are kept and later ones are skipped.
                    if ( soundEffectPools.ContainsKey( name ) == false )
                    {
                        soundEffectPools.Add( name, new SoundInstancePool( waveSheets[i].GetSound( j ), waveSheets[i].GetInstances( j ) ) );
                    }
                }
            }
            soundEffectEnabled = true;
        }

        /// <summary>
        /// Creates sound objects from the sound instance pools. This is done
        /// after the LoadSoundEffects() to allow for scripted cues to refer
        /// to sound instances loaded on timelines. These timelines generally need
        /// the SoundInstancePools to exist so they can create the cues that they
        /// reference and use within the Timeline's sub-layers.
        /// </summary>
        public void CreateCueWrappersOnWaveSheets()
        {
            // This must follow LoadSoundEffects, since soundEffectPools is null before it.
            // Dictionary.Add throws for a name that already has a wrapper, so a second call
            // throws.
            foreach ( KeyValuePair<string, SoundInstancePool> soundObject in soundEffectPools )
            {
                soundEffectCues.Add( soundObject.Key,
                    new CueWrapper( this, soundObject.Value ) );
            }
        }

        /// <summary>
        /// Scripting can be performed to create more complicated CueWrappers. Such cues are incompatible
        /// with normal sound effects, as such they need extra sounds to operate.
        /// </summary>
        public virtual void ScriptCues()
        {
        }

        /// <summary>
        /// Sets a manual list of exceptions of the default XACT case. For example,
        /// if the default case is XACT playback, then exceptions would be OpenGL
        /// playback. If exceptions exist, the sound is played, at least if the
        /// respective playback method is available.
        /// </summary>
        public void SetExceptions( params string[] cueExceptionStrings )
        {
            // This replaces the previous list rather than extending it. A null array leaves no
            // exceptions.
            cueExceptions.Clear();
            if ( cueExceptionStrings != null )
            {
                for ( int i = 0; i < cueExceptionStrings.Length; i++ )
                {
                    // Add throws ArgumentException on a repeated name.
                    cueExceptions.Add( cueExceptionStrings[i], true );
                }
            }
        }

        /// <summary>
        /// Retrieves true if there are exceptions to the default playback XACT case.
        /// </summary>
        public bool IsExceptions()
        {
            return ( cueExceptions.Count > 0 );
        }

        /// <summary>
        /// Plays a sound cue with the provided name. It will first determine if the sound should
        /// play as an XACT or OpenGL cue, via default value and exceptions. If an exception's
        /// play mode is not configured, the default mode is used instead.
        /// </summary>
        public void PlayBasicCue( string cueName )
        {
            // Nothing plays when neither backend is loaded. A loaded engine alone lets the call
            // through, but soundBank is only used when xactEnabled is set.
            if ( engine == null && soundEffectEnabled == false )
            {
                return;
            }

            // Normal playback mode is the XACT case.
            if ( useXACTByDefault == true )
            {
                // Only playback a cue as SoundEffects if the cue is an exception and
                // the cue is available. Otherwise fallback and continue.
                if ( cueExceptions.ContainsKey( cueName ) && soundEffectEnabled == true )
                {
                    // This is a forced, non-looping play, and the returned instance is dropped.
                    soundEffectCues[cueName].Play( false, true );
                }
                else if ( xactEnabled == true ) // As long as XACT is available, it's a go.
                {
                    soundBank.PlayCue( cueName );
                }
            }
            // Normal playback mode is an OpenGL case.
            else
            {
                // Only playback a cue as XACT if the cue is an exception and
                // the cue is available. Otherwise fallback and continue.
                if ( cueExceptions.ContainsKey( cueName ) && xactEnabled == true )
                {
                    soundBank.PlayCue( cueName );
                }
                else if ( soundEffectEnabled == true ) // As long as SoundEffects are available, it's a go.
                {
                    soundEffectCues[cueName].Play( false, true );
                }
            }
        }

        /// <summary>
        /// Plays a spatialized sound cue with the provided name. It will first determine if the sound should
        /// play as an XACT or OpenGL cue, via default value and exceptions. If an exception's
        /// play mode is not configured, the default mode is used instead.
        /// </summary>
        public void PlayBasicCue( string cueName, AudioEmitter emitter, WorldCamera camera )
        {
            // The routing is the same as in the non-spatial overload. The listener is the shared
            // one that UpdateCamera positions.
            if ( engine == null && soundEffectEnabled == false )
            {
                return;
            }

            // Normal playback mode of the manager is XACT.
            if ( useXACTByDefault == true )
            {
                // Only playback a cue as SoundEffects if the cue is an exception and
                // the cue is available. Otherwise fallback and continue.
                if ( cueExceptions.ContainsKey( cueName ) && soundEffectEnabled == true )
                {
                    soundEffectCues[cueName].Play( false, true, listener, emitter );
                }
                else if ( xactEnabled == true ) // As long as XACT is available, it's a go.
                {
                    soundBank.PlayCue( cueName, listener, emitter );
                }
            }
            // Normal playback mode of the manager is OpenGL.
            else
            {
                // Only playback a cue as XACT if the cue is an exception and
                // the cue is available. Otherwise fallback and continue.
                if ( cueExceptions.ContainsKey( cueName ) && xactEnabled == true )
                {
                    soundBank.PlayCue( cueName, listener, emitter );
                }
                else if ( soundEffectEnabled == true ) // As long as SoundEffects are available, it's a go.
                {
                    soundEffectCues[cueName].Play( false, true, listener, emitter );
                }
            }
        }

        /// <summary>
        /// Obtains a sound cue wrapper with the provided named. This is used to control sound effects cues,
        /// and usually when controlling the cue means you'll want to affect it while it is playing.
        /// 
        /// This should only be used when playback is focussed on sound effects wave playback. Creation
        /// of sound effect instances prior to calling this function is not necessary.
        /// </summary>
        /// <param name="cueName">Name of the cue to obtain.</param>
        /// <returns>The CueWrapper for the indexed cue; null if the wave sheets are not loaded.</returns>
        public CueWrapper GetCueWrapper( string cueName )
        {
            // Before sound effects are enabled this returns null. After that, an unknown name
            // throws KeyNotFoundException rather than returning null.
            if ( soundEffectEnabled == false )
            {
                return null;
            }
            return soundEffectCues[cueName];
        }

        /// <summary>
        /// Obtains an unused sound effect instance from those existing in the wave sheet
        /// with the provided name.
        /// </summary>
        public SoundEffectInstance GetSoundEffectInstance( string cue )
        {
            // Unlike GetCueWrapper, an unknown name here gives null.
            if ( soundEffectCues.ContainsKey( cue ) && soundEffectEnabled == true )
            {
                return ( soundEffectCues[cue].SoundPool.GetInstance() );
            }

            return null;
        }

        /// <summary>
        /// Force a new sound effect instance to be created from the existing pool.
        /// </summary>
        public SoundEffectInstance GetNewSoundEffectInstance( string cue )
        {
            if ( soundEffectCues.ContainsKey( cue ) && soundEffectEnabled == true )
            {
                return ( soundEffectCues[cue].SoundPool.GetNewInstance() );
            }

            return null;
        }

        /// <summary>
        /// Sets a key/value pair. The key is the name of the game-length
        /// variable, and the value is the value. This is saved internally
        /// and then can be referenced through scripted cues that refer to
        /// game-wide audio variables (as opposed to just layer-local ones).
        /// </summary>
        public void SetGlobalSoundEffectVariable( string variableName, float value )
        {
            // The name is added on first use and overwritten afterwards. There is no way to remove
            // one.
            if ( globalSoundEffectVariables.ContainsKey( variableName ) == false )
            {
                globalSoundEffectVariables.Add( variableName, value );
            }
            else
            {
                globalSoundEffectVariables[variableName] = value;
            }
        }

        /// <summary>
        /// Obtains a game-wide variable with the provided name if it has been set,
        /// otherwise an exception is thrown.
        /// </summary>
        public float GetGlobalSoundEffectVariable( string variableName )
        {
            if ( globalSoundEffectVariables.ContainsKey( variableName ) == true )
            {
                return globalSoundEffectVariables[variableName];
            }

            // Callers must set a variable before any scripted cue reads it.
            throw new Exception( "GlobalSoundEffectVariable not found: " + variableName );
        }

        /// <summary>
        /// Sets the default volume of an entire category of sound in XACT.
        /// This does not directly affect sound effects.
        /// </summary>
        public void SetCategoryVolume( string category, float volume )
        {
            // These category calls do nothing until LoadXACT has run.
            if ( xactEnabled == false )
            {
                return;
            }

            engine.GetCategory( category ).SetVolume( volume );
        }

        /// <summary>
        /// Pauses an XACT category, which in turn affects any cues that are currently
        /// assigned to that category. Does not affect sound effects.
        /// </summary>
        public void PauseCategory( string category )
        {
            if ( xactEnabled == false )
            {
                return;
            }

            engine.GetCategory( category ).Pause();
        }

        /// <summary>
        /// Resumes the category, after it has been paused. Does not affect sound effects.
        /// </summary>
        public void ResumeCategory( string category )
        {
            if ( xactEnabled == false )
            {
                return;
            }

            engine.GetCategory( category ).Resume();
        }

        /// <summary>
        /// Pauses any currently playing sound effect instances.
        /// </summary>
        public void PauseAllSoundEffects()
        {
            if ( soundEffectEnabled == false )
            {
                return;
            }

            foreach ( KeyValuePair<string, SoundInstancePool> pool in soundEffectPools )
            {
                pool.Value.PauseAllInstances();
            }
        }

        /// <summary>
        /// Resumes any paused sound effect instances.
        /// </summary>
        public void ResumeAllSoundEffects()
        {
            if ( soundEffectEnabled == false )
            {
                return;
            }

            foreach ( KeyValuePair<string, SoundInstancePool> pool in soundEffectPools )
            {
                pool.Value.ResumeAllInstances();
            }
        }

        /// <summary>
        /// Stops any playing sound effects instances.
        /// </summary>
        public void StopAllSoundEffects()
        {
            if ( soundEffectEnabled == false )
            {
                return;
            }

            foreach ( KeyValuePair<string, SoundInstancePool> pool in soundEffectPools )
            {
                pool.Value.StopAllInstances();
            }
        }

        /// <summary>
        /// Sets the relative volume of sound effects, with 1 being full volume, and 0
        /// being silent.
        /// </summary>
        public void SetSoundEffectsVolume( float volume )
        {
            // This is static, so it sets the master volume for all sound effects. It leaves XACT
            // untouched and works even before LoadSoundEffects.
            SoundEffect.MasterVolume = volume;
        }

        /// <summary>
        /// Gets the number of distinct instances cuurently in use between the
        /// sum of all the sound instance pools. Indicates how active the sound
        /// stream is. Color can be connected to this, for example.
        /// </summary>
        public int TotalInstances()
        {
            // The pools are null until LoadSoundEffects runs, so this counts 0 then instead of
            // throwing.
            if ( soundEffectPools == null )
            {
                return 0;
            }

            int total = 0;
            foreach ( KeyValuePair<string, SoundInstancePool> pool in soundEffectPools )
            {
                total += pool.Value.TotalInstances;
            }
            return total;
        }

        /// <summary>
        /// Standard update function. Allows queued sounds to play.
        /// </summary>
        /// <param name="elapsed">The time in seconds that has passed since the last update call.</param>
        public void Update( float elapsed )
        {
            // Only the XACT engine is updated here. With no engine loaded this does nothing.
            if ( engine != null )
            {
                engine.Update();
            }
        }

        /// <summary>
        /// Virtual to allow subclasses to create their own camera
        /// positioning code for the sound Listener object.
        /// </summary>
        public virtual void UpdateCamera( WorldCamera camera )
        {
            // X and Y come from the camera centre, with a fixed Z of 500. CueWrapper's panning
            // reads only the X difference to an emitter.
            listener.Position = new Microsoft.Xna.Framework.Vector3( camera.CameraCenter(), 500 );
        }

        /// <summary>
        /// A 2-decibel change is roughly the smallest perceivable difference.
        /// This function converts the XACT mapping to SoundEffects mapping.
        /// </summary>
        public static float XACTVolumeToSEVolume( float xactVolume )
        {
            // Worked numbers: 0 gives 0.983 and -6 gives about 0.492. Each step of about 6 down
            // roughly halves the result.
            return .9832088f * (float)( Math.Exp( .11532328f * xactVolume ) );
        }

        /// <summary>
        /// Converts a XACT pitch to a SoundEffects pitch.
        /// </summary>
        public static float XACTPitchToSEPitch( float xactPitch )
        {
            // This divides by 12, so 12 gives 1.0 and -6 gives -0.5. SoundEffectInstance.Pitch
            // accepts -1 to 1, which this maps from -12 to 12.
            return ( xactPitch / 12 );
        }
    }
}
