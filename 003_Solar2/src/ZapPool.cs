/*
 * Pooled zap particles draw as a beam stretched between two moving anchors. Each particle keeps a
 * start anchor with offset and an end anchor with offset, and recomputes the beam's angle and
 * length on every draw so the zap follows both ends. ZapPool hands out particles, acts as their
 * manager for removal, and updates and draws the pool's items. SetAnim must run before NewParticle
 * so that zapAnim is set.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;
using Power;

namespace Solar2 {
	public class ZapParticle : ParticleCPU {
		public IRelativePosition endPosition;
		private Vector2 relativeToEnd;
		private Vector2 localOrigin;
		
		public ZapParticle (IParticleCPUManager manager) : base (manager) {
			
		}
		
		public void Init(Anim anim, int fps, ParticleAnimationType type, IRelativePosition relativePosition, Vector2 position, Vector2 velocity, float rotation, float rotationSpeed, float time, Color startColor, Color endColor, Vector2 startScale, Vector2 endScale, SpriteEffects mirror, IRelativePosition endPosition, Vector2 relativeToEnd) {
			base.Init(anim, fps, type, relativePosition, position, velocity, rotation, rotationSpeed, time, startColor, endColor, startScale, endScale, mirror);
			this.endPosition = endPosition;
			this.relativeToEnd = relativeToEnd;
			localOrigin = new Vector2(0, animRect.Height / 2);
		}
		
		public override void Draw(SpriteBatch spriteBatch, SpriteSheet sheet) {
			// The direction runs from the beam's start to its end, both taken from the anchors'
			// current positions. Example: a 400-unit gap gives x-scale 2, while the y-scale stays
			// 0.15 for a thin beam.
			Vector2 dir = Vector2.Subtract(endPosition.Position + relativeToEnd, relativePosition.Position + position);
			float rot = (float)Math.Atan2(dir.Y, dir.X);
			Vector2 scale = new Vector2(dir.Length() / 200f, 0.15f);
			
			spriteBatch.Draw(sheet.Texture, relativePosition.Position + position, animRect, color, rot, animOrigin, scale, mirror, 1);
		}
	}
	
	public class ZapPool : IDrawableObject, IParticleCPUManager {
		public GenericPool<ZapParticle> pool;
		
		public Anim zapAnim;
		public Rectangle zapRect;
		
		public ZapPool(int totalParticles) {
			ZapParticle[] initialParticles = new ZapParticle[totalParticles];
			for (int i = 0; i < totalParticles; i++) {
				initialParticles[i] = new ZapParticle(this);
			}
			pool = new GenericPool<ZapParticle>(initialParticles);
		}
		
		public void SetAnim(GraphicsManager graphicsManager) {
			zapAnim = graphicsManager.GetAnim("gameplay", (int)GameplaySheet.zap_animated);
			zapRect = zapAnim.GetRectangle();
		}
		
		/// <summary>
		/// Returns null when every particle is in use; this pool does not grow. Zaps last 0.2
		/// seconds at 60% of the given colour, with no velocity or spin.
		/// </summary>
		public ParticleCPU NewParticle(IRelativePosition startPosition, Vector2 relativeToStart, IRelativePosition endPosition, Vector2 relativeToEnd, Color color) {
			if (pool.IsPoolEmpty()) {
				return null;
			}
			ZapParticle zap = pool.GetNextItem();
			
			Color startColor = color * 0.6f, endColor = color * 0.6f;
			zap.Init(zapAnim, 60, ParticleAnimationType.Time, startPosition, relativeToStart, Vector2.Zero, 0, 0, 0.2f, startColor, endColor, Vector2.One, Vector2.One, SpriteEffects.None, endPosition, relativeToEnd);
            return zap;
		}
		
		/// <summary>
		/// Both anchors are cleared, so pooled zaps keep no references to their anchor objects.
		/// </summary>
		public void RemoveParticle(ParticleCPU particle) {
			ZapParticle p = particle as ZapParticle;
			p.relativePosition = null;
			p.endPosition = null;
			pool.ReturnItem(p);
		}
		
		public void Update(float elapsed) {
			// Runs backwards, so if a particle's Update returns it to the pool and Count shrinks,
			// the items not yet visited keep their indices.
			for (int i = pool.Count - 1; i >= 0; i--) {
				pool[i].Update(elapsed);
			}
		}
		public void Draw(SpriteBatch spriteBatch, SpriteSheet sheet) {
			for (int i = 0; i < pool.Count; i++) {
				pool[i].Draw(spriteBatch, sheet);
			}
		}
	}
}
