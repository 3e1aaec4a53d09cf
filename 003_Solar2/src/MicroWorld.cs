/*
 * A small standalone world that shows one saved body and renders it offscreen. The constructor
 * fills a pool for each of five body kinds, registers draw layers and creates a render target
 * sized from the static width and height. LoadInSaved swaps in the displayed body. Update steps
 * every body collection, the shared particle system and the displayed body's orbit layout.
 * DrawRenderTarget renders the scene into the target, which Draw then copies to the screen with an
 * alpha fade.
 */
using System.Collections.Generic;

using Power;
using Microsoft.Xna.Framework;

namespace Solar2
{
	public class MicroWorld : CoreWorld
	{
		public GraphicsManager Graphics;
		public ParticleCPUSystem BodyExtraParticles;
		
		public Body displayedBody;
		
		Microsoft.Xna.Framework.Graphics.RenderTarget2D renderTarget;
		/// <summary>
		/// Shared by every instance and set through LoadRenderTarget; DrawRenderTarget compares the
		/// current target against these values and rebuilds it when they differ.
		/// </summary>
		static int renderWidth;
		static int renderHeight;
		
		public MicroWorld(Microsoft.Xna.Framework.Content.ContentManager content, Microsoft.Xna.Framework.Graphics.GraphicsDevice device)
		{
			Graphics = new GraphicsManager();
			Graphics.AddSheets(new SpriteSheetRuntime.SpriteSheet[] { content.Load<SpriteSheetRuntime.SpriteSheet>("Gameplay/gameplay") });
			
			SavedBodies = new SavedBodyManager(this);
			
			Orbits = new OrbitManager(null);
			
			BodyExtraParticles = new ParticleCPUSystem(1000);
			
			// Each body is built with a null first argument and the shared Graphics and is tied to
			// its own collection, so all of them exist before anything is displayed.
			Asteroid[] asteroidPool = new Asteroid[400];
			for (int i = 0; i < asteroidPool.Length; i++)
			{
				asteroidPool[i] = new Asteroid(null, Graphics, asteroids);
			}
			asteroids.FillPool(asteroidPool);
			
			Planet[] planetPool = new Planet[20];
			for (int i = 0; i < planetPool.Length; i++)
			{
				planetPool[i] = new Planet(null, Graphics, planets);
			}
			planets.FillPool(planetPool);
			
			Star[] starPool = new Star[400];
			for (int i = 0; i < starPool.Length; i++)
			{
				starPool[i] = new Star(null, Graphics, stars);
			}
			stars.FillPool(starPool);
			
			MultiStar[] multiStarPool = new MultiStar[5];
			for (int i = 0; i < multiStarPool.Length; i++)
			{
				multiStarPool[i] = new MultiStar(null, Graphics, multiStars);
			}
			multiStars.FillPool(multiStarPool);
			
			BlackHole[] blackHolePool = new BlackHole[5];
			for (int i = 0; i < blackHolePool.Length; i++)
			{
				blackHolePool[i] = new BlackHole(null, Graphics, blackHoles);
			}
			blackHoles.FillPool(blackHolePool);
			
			// Must run after the pools and BodyExtraParticles exist, since it registers those same
			// collections as layers.
			LoadDepths();
			
			renderTarget = new Microsoft.Xna.Framework.Graphics.RenderTarget2D(device, renderWidth, renderHeight, false, Microsoft.Xna.Framework.Graphics.SurfaceFormat.Color, Microsoft.Xna.Framework.Graphics.DepthFormat.None, 0, Microsoft.Xna.Framework.Graphics.RenderTargetUsage.PreserveContents);
		}
		
		void LoadDepths()
		{
			// Stars and particles use additive blending. SortDepths runs after all six layers are
			// added so they are ordered together.
			Graphics.AddDepth(stars, "gameplay", DrawMethod.Additive);
			Graphics.AddDepth(planets, "gameplay");
			Graphics.AddDepth(asteroids, "gameplay");
			Graphics.AddDepth(blackHoles, "gameplay");
			Graphics.AddDepth(BodyExtraParticles, "gameplay", DrawMethod.Additive);
			Graphics.AddDepth(Orbits, "gameplay");
			Graphics.SortDepths();
		}
		
		public static void LoadRenderTarget(Microsoft.Xna.Framework.Graphics.GraphicsDevice device, int width, int height)
		{
			renderWidth = width;
			renderHeight = height;
		}
		
		public void LoadInSaved(SavedBody savedBody, Vector2 spawnPosition)
		{
			// Clearing first keeps at most one displayed body, with its moons, in the world at a
			// time.
			ClearDisplayed();
			displayedBody = SavedBodies.LoadIngameSavedBody(savedBody, spawnPosition, true);
			displayedBody.missionObject = true;
		}
		
		public void ClearDisplayed()
		{
			if (displayedBody != null)
			{
				ClearBody(displayedBody);
			}
			displayedBody = null;
			
			BodyExtraParticles.ClearAllParticles();
		}
		
		public void DisplayedBodyPosition(Vector2 newPos)
		{
			if (displayedBody == null) { return; }
			displayedBody.position = newPos;
		}
		
		public void ClearBody(Body body)
		{
			// Removes moons depth first, before their parent. The loop ends only if removing a
			// moon also drops its entry from moonOrbits.
			while (body.moonOrbits.Count > 0)
			{
				ClearBody(body.moonOrbits[0].moon);
			}
			body.Remove();
		}
		
		public void Update(float elapsed)
		{
			for (int i = 0; i < planets.objects.Count; i++)
			{
				planets.objects[i].Update(elapsed, BodyExtraParticles);
			}
			for (int i = 0; i < asteroids.objects.Count; i++)
			{
				asteroids.objects[i].Update(elapsed, BodyExtraParticles);
			}
			for (int i = 0; i < multiStars.objects.Count; i++)
			{
				multiStars.objects[i].Update(elapsed, BodyExtraParticles);
			}
			for (int i = 0; i < stars.objects.Count; i++)
			{
				stars.objects[i].Update(elapsed, BodyExtraParticles);
			}
			for (int i = 0; i < blackHoles.objects.Count; i++)
			{
				blackHoles.objects[i].Update(elapsed, BodyExtraParticles);
			}
			
			BodyExtraParticles.Update(elapsed);
			
			// The orbit tree is arranged again every frame so moons follow position changes from
			// DisplayedBodyPosition; the returned float is discarded.
			if (displayedBody != null)
			{
				float unused;
				Orbits.ArrangeOrbitTree(displayedBody, out unused);
			}
		}
		
		public virtual void DrawRenderTarget(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch, Vector2 position, float scale, Matrix menuMatrix)
		{
			// Rebuilds the target when LoadRenderTarget has changed the size. For example, an
			// 800x600 target followed by LoadRenderTarget(…, 1024, 768) is disposed and recreated
			// at 1024x768 on the next draw.
			if (renderTarget.Bounds.Width != renderWidth || renderTarget.Bounds.Height != renderHeight)
			{
				renderTarget.Dispose();
				renderTarget = new Microsoft.Xna.Framework.Graphics.RenderTarget2D(spriteBatch.GraphicsDevice, renderWidth, renderHeight, false, Microsoft.Xna.Framework.Graphics.SurfaceFormat.Color, Microsoft.Xna.Framework.Graphics.DepthFormat.None, 0, Microsoft.Xna.Framework.Graphics.RenderTargetUsage.PreserveContents);
			}
			
			spriteBatch.GraphicsDevice.SetRenderTarget(renderTarget);
			spriteBatch.GraphicsDevice.Clear(Microsoft.Xna.Framework.Color.Transparent);
			
			// Scale comes first, then translation, then menuMatrix. With scale 2 and position
			// (100, 50), a point at (10, 0) becomes (20, 0) and then (120, 50) before the menu
			// transform.
			Matrix matrix = Matrix.Identity;
			matrix *= Matrix.CreateScale(scale);
			matrix *= Matrix.CreateTranslation(position.X, position.Y, 0f);
			matrix *= menuMatrix;
			
			Graphics.Draw(spriteBatch, matrix, Matrix.Identity);
			
			// Switching back to the back buffer lets Draw and later drawing reach the screen.
			spriteBatch.GraphicsDevice.SetRenderTarget(null);
		}
		
		public virtual void Draw(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch, float alpha)
		{
			spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.BlendState.AlphaBlend);
			// Draws the last rendered frame. Multiplying White by alpha makes 0.5 draw the frame
			// half transparent.
			spriteBatch.Draw(renderTarget, Vector2.Zero, Microsoft.Xna.Framework.Color.White * alpha);
			spriteBatch.End();
		}
	}
}
