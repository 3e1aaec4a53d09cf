namespace Power
{
	/// <summary>
	/// Owns a set of ParticleCPU objects. A particle calls back here when its life is over.
	/// </summary>
	public interface IParticleCPUManager
	{
		/// <summary>
		/// Takes a finished particle back so it can be used again.
		/// </summary>
		void RemoveParticle( ParticleCPU particle );
	}
}
