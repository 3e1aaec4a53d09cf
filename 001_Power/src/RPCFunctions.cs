using Microsoft.Xna.Framework.Audio;

namespace Power
{
    /// <summary>
    /// A runtime parameter control of a CueWrapper that depends on the positions of the
    /// listener and the sound's emitter. Returns the factor applied to the volume or pitch.
    /// </summary>
    public delegate float RPCFunctionOn3D( AudioListener listener, AudioEmitter emitter );

    /// <summary>
    /// A runtime parameter control of a CueWrapper that depends on the AudioManager's global
    /// sound effect variables. Returns the factor applied to the volume or pitch.
    /// </summary>
    public delegate float RPCFunctionOnVariable( AudioManager manager );

    /// <summary>
    /// A runtime parameter control of a CueWrapper that depends on one of the cue's own variables,
    /// given as value. Returns the factor applied to the volume.
    /// </summary>
    public delegate float RPCFunctionOnLocalVariable( AudioManager manager, float value );
}
