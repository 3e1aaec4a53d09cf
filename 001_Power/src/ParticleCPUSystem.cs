/*
 * Keeps a fixed number of ParticleCPU objects, all built up front and handed to a GenericPool, so
 * spawning reuses objects instead of allocating new ones. Every spawn request ends in NewParticle,
 * which takes the next free item and initializes it, and RemoveParticle hands an item back. Update
 * and Draw then walk the pool's items by index each frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using SpriteSheetRuntime;

namespace Power
{
	/// <summary>
	/// This is a Power managed collection of particles.
	/// </summary>
	public class ParticleCPUSystem : IDrawableObject, IParticleCPUManager
	{
		/// <summary>
		/// Holds every particle this system owns; its Count and indexer are what Update, Draw and
		/// ClearAllParticles walk.
		/// </summary>
		public GenericPool<ParticleCPU> pool;

		public ParticleCPUSystem( int totalParticles )
		{
			ParticleCPU[] particles = new ParticleCPU[totalParticles];
			for ( int i = 0; i < totalParticles; ++i )
			{
				// Each particle is constructed with this system as its owner.
				particles[i] = new ParticleCPU( this );
			}
			pool = new GenericPool<ParticleCPU>( particles );
		}

		public void NewSimpleParticle( Anim anim, Vector2 position, Vector2 velocity, float rotationSpeed, float time, float startAlpha, float endAlpha, float startScale, float endScale, SpriteEffects mirror )
		{
			// Rotation starts at a random angle, and alpha scales all four channels of white. For
			// example, a startAlpha of 0.5 gives Color.White * 0.5. Scalar scales become uniform
			// Vector2 values, and fps 0 with ParticleAnimationType.None is passed.
			NewParticle(anim, 0, ParticleAnimationType.None, null, position, velocity, Funk.RandAngle(), rotationSpeed, time, Color.White * startAlpha, Color.White * endAlpha, new Vector2( startScale ), new Vector2( endScale ), mirror);
		}
		public void NewSimpleParticle( Anim anim, Vector2 position, Vector2 velocity, float rotation, float time, Color color, float startAlpha, float endAlpha, float startScale, float endScale, SpriteEffects mirror )
		{
			NewParticle(anim, 0, ParticleAnimationType.None, null, position, velocity, rotation, 0, time, color *startAlpha, color * endAlpha, new Vector2( startScale ), new Vector2( endScale ), mirror );
		}

		public void NewSimpleParticle( Anim anim, IRelativePosition relativePosition, Vector2 position, Vector2 velocity, float rotation, float time, Color color, float startAlpha, float endAlpha, float startScale, float endScale, SpriteEffects mirror = SpriteEffects.None )
		{
			NewParticle(anim, 0, ParticleAnimationType.None, relativePosition, position, velocity, rotation, 0, time, color *startAlpha, color * endAlpha, new Vector2( startScale ), new Vector2( endScale ), mirror );
		}
		public void NewSimpleParticle( Anim anim, IRelativePosition relativePosition, Vector2 position, Vector2 velocity, float rotation, float rotationSpeed, float time, Color color, float startAlpha, float endAlpha, float startScale, float endScale, SpriteEffects mirror )
		{
			NewParticle(anim, 0, ParticleAnimationType.None, relativePosition, position, velocity, rotation, rotationSpeed, time, color *startAlpha, color * endAlpha, new Vector2( startScale ), new Vector2( endScale ), mirror );
		}

		public ParticleCPU NewParticle( Anim anim, int fps, ParticleAnimationType type, IRelativePosition relativePosition, Vector2 position, Vector2 velocity, float rotation, float rotationSpeed, float time, Color startColor, Color endColor, Vector2 startScale, Vector2 endScale, SpriteEffects mirror )
		{
			// When no free particle remains, this returns null without touching the pool, so
			// callers must handle a failed spawn.
			if ( pool.IsPoolEmpty() == true )
			{
				return null;
			}

			ParticleCPU particle = pool.GetNextItem();
			particle.Init( anim, fps, type, relativePosition, position, velocity, rotation, rotationSpeed, time, startColor, endColor, startScale, endScale, mirror );
			return particle;
		}

		public void RemoveParticle( ParticleCPU particle )
		{
			// The relative-position link is cleared before the particle is returned, so a recycled
			// particle does not keep following its old target.
			particle.relativePosition = null;
			pool.ReturnItem( particle );
		}

		public void ClearAllParticles()
		{
			while ( pool.Count > 0 )
			{
				// Always removes index 0; the loop ends only because each return to the pool
				// lowers Count.
				RemoveParticle( pool[0] );
			}
		}


		public void Update( float elapsed )
		{
			// Walks from the end so that if an item is returned to the pool during an update, the
			// entries not yet visited keep their indices.
			for ( int i = pool.Count - 1; i >= 0; --i )
			{
				pool[i].Update( elapsed );
			}
		}

		public void Draw( SpriteBatch spriteBatch, SpriteSheet sheet )
		{
			for ( int i = 0; i < pool.Count; ++i )
			{
				pool[i].Draw( spriteBatch, sheet );
			}
		}
	}
}
