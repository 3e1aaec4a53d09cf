using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Power
{
	/// <summary>
	/// This is the parameter data that feeds into a ParticleGPUEmitter.
	/// </summary>
	public class ParticleGPUSettings
	{
		/// <summary>
		/// TextureName has no default and stays null until it is assigned. The other defaults are
		/// 100 particles, a one second life, start and end sizes fixed at 100, no force and alpha
		/// blending. Fields left unset, such as velocity ranges, rotation speeds and randomness,
		/// are zero.
		/// </summary>
		public string TextureName;

		/// <summary>
		/// The number of particles the ParticleEmitter will generate.
		/// </summary>
		public int MaxParticles = 100;

		/// <summary>
		/// The duration of a particle. In seconds.
		/// </summary>
		public float Duration = 1.0f;

		/// <summary>
		/// The percent variation in particle duration.
		/// </summary>
		public float DurationRandomness;

		/// <summary>
		/// Velocity of the ParticleEmitter is multiplied by this amount.
		/// </summary>
		public float InputVelocityMultiplier = 1.0f;

		/// <summary>
		/// Constant acceleration applied to the particle.
		/// </summary>
		public Vector2 Force = Vector2.Zero;

		/// <summary>
		/// Terminal velocity of the particle.
		/// 
		/// Once a particle achieves this velocity it will no longer accelerate.
		/// </summary>
		public float EndVelocity = 1.0f;

		/// <summary>
		/// The percent minimum variation in the particle's initial velocity angle.
		/// </summary>
		public float MinVelocityX;

		/// <summary>
		/// The percent maximum variation in the particle's initial velocity angle.
		/// </summary>
		public float MaxVelocityX;

		/// <summary>
		/// The percent minimum variation in the particle's initial velocity angle.
		/// </summary>
		public float MinVelocityY;

		/// <summary>
		/// The percent maximum variation in the particle's initial velocity angle.
		/// </summary>
		public float MaxVelocityY;

		/// <summary>
		/// The minimum particle size at birth.
		/// </summary>
		public float MinStartSize = 100;

		/// <summary>
		/// The maximum particle size at birth.
		/// </summary>
		public float MaxStartSize = 100;

		/// <summary>
		/// The minimum particle size at death.
		/// </summary>
		public float MinEndSize = 100;

		/// <summary>
		/// The maximum particle size at death.
		/// </summary>
		public float MaxEndSize = 100;

		/// <summary>
		/// The minimum speed of rotation of the particle.
		/// </summary>
		public float MinRotateSpeed;

		/// <summary>
		/// The maximum speed of rotation of the particle.
		/// </summary>
		public float MaxRotateSpeed;


		/// <summary>
		/// The BlendState used by the particle.
		/// </summary>
		public BlendState BlendState = BlendState.AlphaBlend;
	}
}
