/*
 * Converts between live body trees and SavedBody trees, which record each body's type, mass, look,
 * shield, life and orbit with its moons nested inside. Positions are stored relative to the root
 * body, so a saved tree can be rebuilt anywhere by passing a new spawn position. Save-game trees
 * use fresh SavedBody objects, while in-game trees draw them from a pool of 100 that
 * LoadIngameSavedBody or ReturnSavedBodyToPool fills again. Loading creates each body with its
 * mass clamped to its type's range and re-links orbits through the world's orbit manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Power;

namespace Solar2 {
	/// <summary>
	/// Plain data whose lists are preallocated so pooled instances can be refilled. Colours hold
	/// Color.PackedValue. orbitAngle and orbitSpeed are written only for bodies that are moons
	/// inside the saved tree.
	/// </summary>
	[Serializable]
	public class SavedBody {
		public BodyType type;
		public Vector2 relativePosition;
		public float mass;
		public float shield;
		// Asteroid
		public AsteroidType asteroidType;
		public uint color1, color2;
		public int texture1, texture2;
		public float textureRotation;
		// Orbit
		public float orbitAngle;
		public float orbitSpeed;
		// Planet
		public List<AsteroidType> specialAsteroids = new List<AsteroidType>(50);
		public LifeValues lifeValues = new LifeValues();
		// Children
		public List<SavedBody> moons = new List<SavedBody>(20);
	}
	
	public class SavedBodyManager {
		private CoreWorld coreWorld;
		
		private GenericPool<SavedBody> savedBodyPool;
		
		public SavedBodyManager(CoreWorld coreWorld) {
			this.coreWorld = coreWorld;
			
			SavedBody[] initialSavedBodies = new SavedBody[100];
			for (int i = 0; i < initialSavedBodies.Length; i++) {
				initialSavedBodies[i] = new SavedBody();
			}
			savedBodyPool = new GenericPool<SavedBody>(initialSavedBodies);
		}

		// FOR SAVE GAMES
		//------------------------------------------------------
		//------------------------------------------------------
		//------------------------------------------------------
		
		public Body LoadBodyFromSaveGame(SavedBody body, Vector2 spawnPosition) {
			return CreateBodyFromSaved(body, spawnPosition, null);
		}

		public SavedBody SaveBodyForSaveGame(Body body) {
			// The root is saved against its own position, so its relativePosition is zero and each
			// moon's is its offset from the root.
			return CreateSavedFromBody(body, body.position, null, true);
		}




		// FOR IN-GAME ADDING/DELETING
		//------------------------------------------------------
		//------------------------------------------------------
		//------------------------------------------------------

		// Returns body
		public Body LoadIngameSavedBody(SavedBody savedBody, Vector2 spawnPosition, bool clear) {
			// With clear set, the whole saved tree goes back to the pool right after use, so the
			// caller must not keep savedBody.
			Body body = CreateBodyFromSaved(savedBody, spawnPosition, null);
			if (clear) {
				ReturnSavedBodyToPool(savedBody);
			}
			return body;
		}
		
		// Returns a savedBody (which is then cleared to keep everything simple)
		public SavedBody SaveIngameBody(Body body) {
			// The result comes from the pool and goes back only through LoadIngameSavedBody with
			// clear or through ReturnSavedBodyToPool.
			return CreateSavedFromBody(body, body.position, null, false);
		}
		
		private Body CreateBodyFromSaved(SavedBody savedBody, Vector2 position, Body parent) {
			// position stays the root's spawn point at every level of recursion, because all
			// relative positions are measured from the root.
			Vector2 pos = position + savedBody.relativePosition;
			Body newBody = null;
			float mass;
			switch (savedBody.type) {
				case BodyType.Asteroid:
					// Each type clamps its mass to its own range. For example, an asteroid saved
					// with mass 0 loads with mass 1.
					mass = MathHelper.Clamp(savedBody.mass, 1, Create.MinPlanetMass);
					Color color = Funk.UnpackColor(savedBody.color1);
					Asteroid newAst = Asteroid.NewAsteroid(coreWorld.asteroids, 
					                     pos, savedBody.asteroidType, mass, color,
					                     savedBody.texture1, savedBody.textureRotation, savedBody.texture2);
					newBody = newAst;
				break;
				case BodyType.Planet:
					mass = MathHelper.Clamp(savedBody.mass, Create.MinPlanetMass, Create.MaxPlanetMass);
					Color primary = Funk.UnpackColor(savedBody.color1);
					Color secondary = Funk.UnpackColor(savedBody.color2);
					Planet newPlanet = Planet.NewPlanet(coreWorld.planets, 
					                     	pos, mass, primary, secondary,
					                        savedBody.texture1, savedBody.texture2, savedBody.textureRotation);
					// Life is restored only if it was saved. Fresh saves mark a lifeless planet
					// with null, and pooled saves mark it with phase -1.
					if (savedBody.lifeValues != null && savedBody.lifeValues.phase != -1) {
						newPlanet.life.SetLife(ref savedBody.lifeValues);
					}
					newPlanet.specials.FromList(ref savedBody.specialAsteroids);
					// A planet's shield starts with its maximum equal to the saved value. A star
					// only has its current value set.
					if (savedBody.shield > 0) {
						newPlanet.shield.StartShield(savedBody.shield, savedBody.shield);
					}
					newPlanet.UpdateComposition();
					newBody = newPlanet;
				break;
				case BodyType.Star:
					mass = MathHelper.Clamp(savedBody.mass, Create.BlueStarMass, Create.MaxStarMass);
					Star newStar = Star.NewStar(coreWorld.stars,
					                            pos, mass);
					newStar.specials.FromList(ref savedBody.specialAsteroids);
					newStar.shield.SetShield(savedBody.shield);
					newStar.UpdateComposition();
					newBody = newStar;
				break;
				case BodyType.MultiStar:
					// A multi-star is rebuilt from position alone; its stars come back as saved
					// moons.
					MultiStar newMultiStar = MultiStar.NewMultiStar(coreWorld.multiStars, pos);
					newBody = newMultiStar;
				break;
				case BodyType.BlackHole:
					mass = MathHelper.Clamp(savedBody.mass, Create.MiniBlackHoleMass, Create.EndGameMass);
					BlackHole newBH = BlackHole.NewBlackHole(coreWorld.blackHoles, pos, mass);
					newBody = newBH;
				break;
			}
			if (parent != null) {
				// The orbit is linked after the body exists and before its moons are built, so
				// each moon finds its parent ready.
				coreWorld.Orbits.InitiateOrbit(parent, newBody, savedBody.orbitSpeed, savedBody.orbitAngle);
			}
			if (savedBody.moons.Count > 0) {
				for (int i = 0; i < savedBody.moons.Count; i++) {
					CreateBodyFromSaved(savedBody.moons[i], position, newBody);
				}
			}
			return newBody;
		}
		
		private SavedBody CreateSavedFromBody(Body body, Vector2 position, SavedBody parent, bool createNewObjects) {
			SavedBody savedBody;
			if (createNewObjects) {
				// Creates new saved bodies, not from the savedBodyPool
				savedBody = new SavedBody();
			} else {
				// Uses new saved bodies from the savedBodyPool
				savedBody = savedBodyPool.GetNextItem();
			}
			savedBody.type = body.bodyType;
			savedBody.mass = body.mass;
			savedBody.relativePosition = body.position - position;

			switch (body.bodyType) {
				case BodyType.Asteroid:
					Asteroid ast = (Asteroid)body;
					savedBody.asteroidType = ast.asteroidType;
					savedBody.color1 = ast.color.PackedValue;
					ast.GetAsteroidGraphics(out savedBody.texture1,
					                        out savedBody.textureRotation,
					                        out savedBody.texture2);
				break;
				case BodyType.Planet:
					Planet planet = (Planet)body;
					savedBody.color1 = planet.primaryColor.PackedValue;
					savedBody.color2 = planet.secondaryColor.PackedValue;
					planet.GetPlanetGraphics(out savedBody.texture1,
					                         out savedBody.texture2,
					                         out savedBody.textureRotation);
					// A fresh save drops the LifeValues object for a lifeless planet. A pooled
					// save keeps it and sets phase -1, so ReturnSavedBodyToPool can still reset
					// it.
					if (planet.life.isLife) {
						planet.life.GetLife(ref savedBody.lifeValues);
					} else if (createNewObjects) {
						savedBody.lifeValues = null;
					} else {
						savedBody.lifeValues.phase = -1;
					}
					planet.specials.ToList(ref savedBody.specialAsteroids);
					if (planet.shield != null) {
						savedBody.shield = planet.shield.GetShield();
					}
					body = planet;
				break;
				case BodyType.Star:
					Star star = (Star)body;
					star.specials.ToList(ref savedBody.specialAsteroids);
					if (star.shield != null) {
						savedBody.shield = star.shield.GetShield();
					}
				break;
				case BodyType.MultiStar:
				break;
				case BodyType.BlackHole:
				break;
			}
			// Only moons inside the tree store orbit data. The root's own orbit is not saved, so
			// the root loads free.
			if (parent != null && body.ownOrbit != null) {
				savedBody.orbitAngle = body.ownOrbit.CurrentAngle;
				savedBody.orbitSpeed = body.ownOrbit.PerpSpeed;
			}
			// Clearing matters for pooled items, which may still list moons from an earlier use.
			savedBody.moons.Clear();
			for (int i = 0; i < body.moonOrbits.Count; i++) {
				savedBody.moons.Add(CreateSavedFromBody(body.moonOrbits[i].moon, position, savedBody, createNewObjects));
			}
			return savedBody;
		}
		
		public void ReturnSavedBodyToPool(SavedBody savedBody) {
			if (!savedBodyPool.Contains(savedBody)) {
				// Some saved bodies will already be in the pool
				// when this function is called recursively
				return;
			}
			// Moons are returned before the list is cleared, so the whole tree reaches the pool.
			if (savedBody.moons.Count > 0) {
				for (int i = 0; i < savedBody.moons.Count; i++) {
					ReturnSavedBodyToPool(savedBody.moons[i]);
				}
			}
			// For trees built by SaveIngameBody, lifeValues is never null here, since the pooled
			// path keeps the object.
			savedBody.lifeValues.Default();
			savedBody.moons.Clear();
			savedBodyPool.ReturnItem(savedBody);
		}

	}
}
