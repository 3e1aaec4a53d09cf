/*
 * Works out a volume and pitch for one sound and uses them to start or retune a
 * SoundEffectInstance taken from a SoundInstancePool. Callers register settings first: a random
 * volume and pitch range, then multiplier functions that read either listener and emitter
 * positions, the AudioManager, or a named local value stored on this object. Each Play or
 * UpdateInstance call starts from a fresh draw within the range and multiplies in every registered
 * function in list order. The 3D variants also apply the 3D multipliers and set stereo pan from
 * the horizontal gap between listener and emitter.
 */
namespace Power
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using System.Collections.Generic;

    public class CueWrapper
    {
        /// <summary>
        /// World distance along X that maps to a pan of 1, so an emitter 750 units right of the
        /// listener pans by 0.5.
        /// </summary>
        public static float PanFactor = 1500;
        /// <summary>
        /// Limits the size of the pan in either direction, so the sound keeps some level in both
        /// speakers.
        /// </summary>
        public static float MaxPan = 0.9f;  

        AudioManager manager;
        SoundInstancePool soundPool;

        /// <summary>
        /// Volume defaults to exactly 1 until AddBasicSettings is called, while pitch defaults to
        /// 0.
        /// </summary>
        float minVolume = 1;
        float maxVolume = 1;

        float minPitch;
        float maxPitch;

        /// <summary>
        /// Each list holds multipliers applied in the order they were added; the result is a plain
        /// product of all of them.
        /// </summary>
        List<RPCFunctionOn3D> volumeRPCs3D = new List<RPCFunctionOn3D>(4);
        List<RPCFunctionOn3D> pitchRPCs3D = new List<RPCFunctionOn3D>(4);
        List<RPCFunctionOnVariable> volumeRPCsGlobalVariable = new List<RPCFunctionOnVariable>(4);
        List<RPCFunctionOnVariable> pitchRPCsGlobalVariable = new List<RPCFunctionOnVariable>(4);
        /// <summary>
        /// Keyed by variable name and sharing its keys with the storage below. Local variables
        /// scale volume only and never pitch.
        /// </summary>
        Dictionary<string, RPCFunctionOnLocalVariable> localVolumeRPCVariableFunctions = new Dictionary<string, RPCFunctionOnLocalVariable>(4);
        /// <summary>
        /// Holds the last value given for each name through SetLocalVariableRPC; each value starts
        /// at 0.
        /// </summary>
        Dictionary<string, float> localVolumeRPCVariableTempStorage = new Dictionary<string, float>(4);
       
        public CueWrapper(AudioManager manager, SoundInstancePool soundPool)
        {
            this.manager = manager;
            this.soundPool = soundPool;
        }

        public SoundInstancePool SoundPool
        {
            get
            {
                return this.soundPool;
            }
        }

        public void AddBasicSettings(float minVolume, float maxVolume, float minPitch, float maxPitch)
        {
            this.minVolume = minVolume;
            this.maxVolume = maxVolume;
            this.minPitch = minPitch;
            this.maxPitch = maxPitch;
        }

        public void AddVolumeRPC3D(RPCFunctionOn3D function)
        {
            this.volumeRPCs3D.Add(function);
        }
        public void AddPitchRPC3D(RPCFunctionOn3D function)
        {
            this.pitchRPCs3D.Add(function);
        }

        public void AddVolumeRPCGlobalVariable(RPCFunctionOnVariable function)
        {
            this.volumeRPCsGlobalVariable.Add(function);
        }
        public void AddPitchRPCGlobalVariable(RPCFunctionOnVariable function)
        {
            this.pitchRPCsGlobalVariable.Add(function);
        }

        public void AddVolumeRPCLocalVariable(string variableName, RPCFunctionOnLocalVariable function)
        {
            // Both dictionaries take the key together, so registering the same name twice throws
            // on the first Add. The stored value stays 0 until SetLocalVariableRPC supplies one.
            localVolumeRPCVariableTempStorage.Add(variableName, 0);
            localVolumeRPCVariableFunctions.Add(variableName, function);
        }
        
        /// <summary>
        /// Returns the playing instance, or null when the sound is too quiet or no pool instance is
        /// available.
        /// </summary>
        public SoundEffectInstance Play(bool loop, bool force)
        {
            float volume = 0;
            float pitch = 0;

            InternalApplyBasicSettings(ref volume, ref pitch);
            InternalApplyGlobalVariableRPCs(ref volume, ref pitch);
            InternalApplyLocalVariableRPCs(ref volume, ref pitch);

            // Non-looping sounds at or below 0.04 volume are not started; for example base 1 times
            // a global multiplier of 0.03 gives 0.03 and returns null. Looping sounds start at any
            // volume.
            if (volume > 0.04f || loop)
            {
                // With force the pool's GetInstance is used; otherwise TryGetInstance, which may
                // hand back null.
                SoundEffectInstance instance = (force) ? soundPool.GetInstance() : soundPool.TryGetInstance();
                if (instance == null)
                {                    
                    return null;
                }

                instance.Volume = volume;
                instance.Pitch = pitch;

                // Instances are reused from the pool, so IsLooped is set to match loop rather than
                // trusting its earlier value.
                if (loop && !instance.IsLooped)
                {
                    instance.IsLooped = true;
                }
                else if (!loop && instance.IsLooped)
                {
                    instance.IsLooped = false;
                }

                instance.Play();
                return instance;
            }

            return null;
        }

        /// <summary>
        /// The 3D multipliers run after the global ones and before the local ones. The pan is set
        /// before Play so the sound starts already placed.
        /// </summary>
        public SoundEffectInstance Play(bool loop, bool force, AudioListener listener, AudioEmitter emitter)
        {
            float volume = 0;
            float pitch = 0;

            InternalApplyBasicSettings(ref volume, ref pitch);
            InternalApplyGlobalVariableRPCs(ref volume, ref pitch);
            InternalApply3DRPCs(listener, emitter, ref volume, ref pitch);
            InternalApplyLocalVariableRPCs(ref volume, ref pitch);
           
            if (volume > 0.04f || loop)
            {
                SoundEffectInstance instance = (force) ? soundPool.GetInstance() : soundPool.TryGetInstance();
                if (instance == null)
                {
                    return null;
                }

                instance.Volume = volume;
                instance.Pitch = pitch;

                if (loop && !instance.IsLooped)
                {
                    instance.IsLooped = true;
                }
                else if (!loop && instance.IsLooped)
                {
                    instance.IsLooped = false;
                }
                
                ApplyPanOn3D(instance, listener, emitter);
                instance.Play();
                return instance;
            }

            return null;
        }

        private void InternalApplyBasicSettings(ref float volume, ref float pitch)
        {
            // Equal bounds skip the random draw and use the value as given.
            if (minVolume != maxVolume)
            {
                volume = Funk.RandFloat(minVolume, maxVolume);
            }
            else
            {
                volume = minVolume;
            }
            if (minPitch != maxPitch)
            {
                pitch = Funk.RandFloat(minPitch, maxPitch);
            }
            else
            {
                pitch = minPitch;
            }
        }

        private void InternalApply3DRPCs(AudioListener listener, AudioEmitter emitter, ref float volume, ref float pitch)
        {
            for (int i = 0; i < volumeRPCs3D.Count; ++i)
            {
                // For example volume 1 with 3D multipliers 0.5 and 0.8 ends at 0.4.
                volume *= volumeRPCs3D[i](listener, emitter);
            }
            for (int i = 0; i < pitchRPCs3D.Count; ++i)
            {
                pitch *= pitchRPCs3D[i](listener, emitter);
            }
        }        

        private void InternalApplyGlobalVariableRPCs(ref float volume, ref float pitch)
        {
            for (int i = 0; i < volumeRPCsGlobalVariable.Count; ++i)
            {
                volume *= volumeRPCsGlobalVariable[i](manager);
            }
            for (int i = 0; i < pitchRPCsGlobalVariable.Count; ++i)
            {
                pitch *= pitchRPCsGlobalVariable[i](manager);
            }
        }

        private void InternalApplyLocalVariableRPCs(ref float volume, ref float pitch)
        {
            foreach (var local in localVolumeRPCVariableTempStorage)
            {
                // Looks up each function by the stored key and passes it the manager and that
                // name's current value.
                volume *= localVolumeRPCVariableFunctions[local.Key](manager, local.Value);
            }
        }

        public void SetLocalVariableRPC(string name, float value)
        {
            // Names never registered through AddVolumeRPCLocalVariable are ignored. A stored value
            // takes effect on the next Play or UpdateInstance.
            if (localVolumeRPCVariableFunctions.ContainsKey(name))
            {
                localVolumeRPCVariableTempStorage[name] = value;
            }
        }

        /// <summary>
        /// Recomputes volume and pitch for an instance that is already playing. A ranged volume or
        /// pitch gets a new random draw on every call, so it changes with each update.
        /// </summary>
        public void UpdateInstance(SoundEffectInstance instance)
        {
            float volume = 0;
            float pitch = 0;

            InternalApplyBasicSettings(ref volume, ref pitch);
            InternalApplyGlobalVariableRPCs(ref volume, ref pitch);
            InternalApplyLocalVariableRPCs(ref volume, ref pitch);

            instance.Volume = volume;
            instance.Pitch = pitch;
        }

        public void UpdateInstance3D(SoundEffectInstance instance, AudioListener listener, AudioEmitter emitter)
        {
            float volume = 0;
            float pitch = 0;

            InternalApplyBasicSettings(ref volume, ref pitch);
            InternalApplyGlobalVariableRPCs(ref volume, ref pitch);
            InternalApplyLocalVariableRPCs(ref volume, ref pitch);
            // Here the 3D multipliers come last, but since all terms are multiplied the product is
            // the same as in Play.
            InternalApply3DRPCs(listener, emitter, ref volume, ref pitch);

            instance.Volume = volume;
            instance.Pitch = pitch;
            ApplyPanOn3D(instance, listener, emitter);
        }

        public void ApplyPanOn3D(SoundEffectInstance instance, AudioListener listener, AudioEmitter emitter)
        {
            float dist;
            float difference;

            // Only the X offset is used, so height and depth do not affect pan.
            dist = emitter.Position.X - listener.Position.X;
            difference = dist / PanFactor;

            // Emitter at X 3000 with the listener at 0 gives 2, which is clamped to 0.9 (right).
            // An emitter at X -300 gives -0.2, a little to the left.
            instance.Pan = MathHelper.Clamp(difference, -MaxPan, MaxPan);
        }
    }
}
