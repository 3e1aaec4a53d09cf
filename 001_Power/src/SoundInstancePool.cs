using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;

namespace Power
{
    /// <summary>
    /// A SoundInstancePool holds a fixed set of SoundEffectInstances of one sound, so that
    /// the same sound can play several times at once without creating instances during play.
    /// Instances are handed out in order; the instance handed out longest ago is the one reused
    /// when every instance is busy.
    /// </summary>
    public class SoundInstancePool
    {
        /// <summary>
        /// The list order is the hand-out order: index 0 was handed out longest ago and the end
        /// most recently, because HandOut moves each instance it returns to the end.
        /// </summary>
        private SoundEffect sound;
        private List<SoundEffectInstance> instances;

        /// <summary>
        /// Creates a pool of the provided number of instances of the sound.
        /// </summary>
        public SoundInstancePool( SoundEffect sound, int totalInstances )
        {
            this.sound = sound;

            instances = new List<SoundEffectInstance>( totalInstances );
            for ( int i = 0; i < totalInstances; i++ )
            {
                instances.Add( sound.CreateInstance() );
            }
        }

        /// <summary>
        /// Number of instances of the pool currently in use (playing or paused).
        /// </summary>
        public int TotalInstances
        {
            get
            {
                int total = 0;
                for ( int i = 0; i < instances.Count; i++ )
                {
                    // Playing and paused instances count and stopped ones do not, so this ranges
                    // from 0 to the number of instances in the list.
                    if ( instances[i].State != SoundState.Stopped )
                    {
                        total++;
                    }
                }
                return total;
            }
        }

        /// <summary>
        /// Obtains a stopped instance of the pool. If every instance is busy, the instance
        /// handed out longest ago is stopped and handed out again.
        /// </summary>
        public SoundEffectInstance GetInstance()
        {
            SoundEffectInstance instance = TryGetInstance();
            if ( instance == null )
            {
                // Every instance is busy here, so the first one is the one handed out longest ago.
                // A pool made with zero instances has no element 0, and this line throws
                // ArgumentOutOfRangeException.
                instance = instances[0];
                // Stopped before it is returned, so the caller always gets an instance it can Play
                // from the start.
                instance.Stop();
                HandOut( 0 );
            }
            return instance;
        }

        /// <summary>
        /// Obtains a stopped instance of the pool, or null if every instance is busy.
        /// </summary>
        public SoundEffectInstance TryGetInstance()
        {
            for ( int i = 0; i < instances.Count; i++ )
            {
                // The first stopped instance in hand-out order is the stopped one handed out
                // longest ago.
                if ( instances[i].State == SoundState.Stopped )
                {
                    return HandOut( i );
                }
            }
            return null;
        }

        /// <summary>
        /// Creates a new instance of the sound and adds it to the pool, so that it is
        /// paused, resumed and stopped with the others.
        /// </summary>
        public SoundEffectInstance GetNewInstance()
        {
            SoundEffectInstance instance = sound.CreateInstance();
            // Added at the end, as if just handed out. The list grows past the size given to the
            // constructor, and TryGetInstance and GetInstance can hand this instance out again
            // later.
            instances.Add( instance );
            return instance;
        }

        /// <summary>
        /// Pauses every playing instance.
        /// </summary>
        public void PauseAllInstances()
        {
            for ( int i = 0; i < instances.Count; i++ )
            {
                if ( instances[i].State == SoundState.Playing )
                {
                    instances[i].Pause();
                }
            }
        }

        /// <summary>
        /// Resumes every paused instance.
        /// </summary>
        public void ResumeAllInstances()
        {
            for ( int i = 0; i < instances.Count; i++ )
            {
                // This resumes every paused instance, including ones paused one by one outside
                // PauseAllInstances.
                if ( instances[i].State == SoundState.Paused )
                {
                    instances[i].Resume();
                }
            }
        }

        /// <summary>
        /// Stops every instance.
        /// </summary>
        public void StopAllInstances()
        {
            for ( int i = 0; i < instances.Count; i++ )
            {
                instances[i].Stop();
            }
        }

        /// <summary>
        /// Moves the instance at the index to the end of the hand-out order and returns it.
        /// </summary>
        private SoundEffectInstance HandOut( int index )
        {
            SoundEffectInstance instance = instances[index];
            // RemoveAt shifts the later instances down one place, so the others keep their
            // relative order.
            instances.RemoveAt( index );
            instances.Add( instance );
            return instance;
        }
    }
}
