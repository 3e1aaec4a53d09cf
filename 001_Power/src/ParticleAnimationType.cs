namespace Power
{
	/// <summary>
	/// How a ParticleCPU lives and animates.
	/// </summary>
	public enum ParticleAnimationType
	{
		/// <summary>
		/// No animation: the particle lives for its given time, lerping its color and scale, then is removed.
		/// </summary>
		None,

		/// <summary>
		/// The animation loops until the particle's loop is ended.
		/// </summary>
		Looped,

		/// <summary>
		/// The animation plays once; the particle is removed when it ends.
		/// </summary>
		NonLooped,

		/// <summary>
		/// A particle that lives for its given time. Same as None.
		/// </summary>
		Time = None,

		/// <summary>
		/// A particle that lives once for its given time. Same as None.
		/// </summary>
		Once = None,
	}
}
