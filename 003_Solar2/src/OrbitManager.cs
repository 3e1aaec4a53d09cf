/*
 * Manages which bodies orbit which: a pool of Orbit objects is filled up front, CheckForOrbit
 * filters candidate pairs, TryToMoveIntoOrbit tests the moon's speed relative to its parent, and
 * InitiateOrbit links the pair. TerminateOrbit unlinks a pair and returns its Orbit to the pool.
 * Each link is held both ways, in moon.ownOrbit and in parent.moonOrbits, so linked bodies form
 * trees. ArrangeOrbitTree walks a tree from its root, gives orbits target distances from their
 * parents, and ends orbits beyond the allowed planet count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;
using Power;

namespace Solar2 {
	public class OrbitManager : PooledDepthContainer<Orbit> {
		public World world;
		
		public OrbitManager(World world) {
			this.world = world;
			
			// Add starting items
			Orbit[] initialOrbits = new Orbit[200];
			for (int i = 0; i < initialOrbits.Length; i++) {
				initialOrbits[i] = new Orbit(this);
			}
			objects.FillPool(initialOrbits);
		}
		
		/// <summary>
		/// Returns whether moon may start orbiting parent. distSquared is the squared centre
		/// distance, so the limits are squared and need no square root. Example: radii 20 and 5
		/// give a minimum of 25, so the pair is rejected below 55 units (3025 squared), and an
		/// asteroid is also rejected beyond 125 units (15625 squared).
		/// </summary>
		public bool CheckForOrbit(Body parent, Body moon, float distSquared) {
			if (moon.ownOrbit != null) {
				return false; // Moon already in orbit
			}
			float minOrbitDistance = parent.radius + moon.radius;
			if (distSquared < (30f + minOrbitDistance) * (30f + minOrbitDistance)) {
				return false; // Too close for comfort
			}
			if (moon.bodyType == BodyType.Asteroid && distSquared > (100f + minOrbitDistance) * (100f + minOrbitDistance)) {
				return false; // Too far away
			}
			// Planets get two extra limits only around a star or multi-star: a maximum distance
			// beyond the parent's surface and a maximum planet count. Other parent types skip both
			// checks.
			if (moon.bodyType == BodyType.Planet) {
				if (parent.bodyType == BodyType.Star) {
					float orbitDistance = Create.MaxSystemSizeStar(parent.mass) + parent.radius;
					if (Math.Sqrt(distSquared) > orbitDistance) {
						return false; // Too far away for planet
					}
					if (parent.PlanetsInOrbit() >= Create.MaxPlanetsAllowedStar(parent.mass)) {
						return false; // Too many planets around star
					}
				} else if (parent.bodyType == BodyType.MultiStar) {
					float orbitDistance = Create.MaxSystemSizeMultiStar + parent.radius;
					if (Math.Sqrt(distSquared) > orbitDistance) {
						return false; // Too far away for planet
					}
					if (parent.PlanetsInOrbit() >= Create.MultiStarPlanets) {
						return false; // Too many planets around star
					}
				}
				// This applies to any parent type. A parent the player controls captures a planet
				// only while the planet passes OnScreen with the margin of -30.
				if (world.Player.isControl(parent) && !world.Camera.OnScreen(moon.position, -30)) {
					return false; // Player being orbited must be on-screen
				}
			}
			
			// A star that is itself orbiting something accepts no new moons.
			if (parent.bodyType == BodyType.Star && parent.ownOrbit != null) {
				return false; // Star cannot have any more orbits
			}
			
			// A body the player controls is never captured as a moon.
			if (world.Player.isControl(moon)) {
				return false;
			}
			// cannotOrbit lists parents this moon is barred from. The Count test skips the lookup
			// when the list is empty.
			if (moon.cannotOrbit.Count > 0 && moon.cannotOrbit.Contains(parent)) {
				return false;
			}
			
			return true;
		}
		
		/// <summary>
		/// Captures only when the moon's radial speed relative to the parent is within ±40 and its
		/// tangential speed lies outside ±10. A body falling straight in or leaving fast is
		/// therefore left alone. The orbit starts at the moon's current angle around the parent
		/// with its current tangential speed. Body types other than asteroid and planet orbit
		/// without a sound.
		/// </summary>
		public void TryToMoveIntoOrbit(Body parent, Body moon) {
			float awaySpeed, perpSpeed;
			RelativeSpeeds(parent, moon, out perpSpeed, out awaySpeed);
			if (Funk.InRange(awaySpeed, -40f, 40f) && !Funk.InRange(perpSpeed, -10f, 10f)) {
				if (moon.bodyType == BodyType.Asteroid) {
					world.AudioXACT.PlayBasicCue("orbit_planet_to_asteroid", parent.emitter, world.Camera);
				} else if (moon.bodyType == BodyType.Planet) {
					world.AudioXACT.PlayBasicCue("orbit_star_to_planet", parent.emitter, world.Camera);
				}
				InitiateOrbit(parent, moon, perpSpeed, Funk.VectorToAngle(moon.position - parent.position));
			}
		}
		
		/// <summary>
		/// Returns null and changes nothing if either body is inactive. Otherwise it records the
		/// link on both bodies before Orbit.Initiate runs. Then it notifies the planet, the
		/// objectives when the tree's root is the player's body, and the missions.
		/// </summary>
		public Orbit InitiateOrbit(Body parent, Body moon, float perpSpeed, float angle) {
			if (!parent.isActive || !moon.isActive) {
				return null;
			}
			// When every pooled orbit is in use, ten more are created, so initiating does not fail
			// for lack of pool items.
			if (objects.IsPoolEmpty()) {
				for (int i = 0; i < 10; i++) {
					objects.AddToPool(new Orbit(this));
				}
			}
			Orbit orbit = objects.GetNextItem();
			orbit.parent = parent;
			orbit.moon = moon;
			moon.ownOrbit = orbit;
			parent.moonOrbits.Add(orbit);
			orbit.Initiate(parent, moon, perpSpeed, angle);
			// Notifications go out only if the orbit still has a parent after Initiate and the
			// manager has a world.
			if (orbit.parent != null && world != null) {
				if (moon.bodyType == BodyType.Planet) {
					(moon as Planet).OrbitInitiated(parent);
				}
				// The root is found after the link is made, so an orbit around a body that itself
				// orbits the player also counts.
				if (TopOfOrbitTree(orbit) == world.Player.Control) {
					world.WorldObjectives.NewOrbitAroundPlayer();
				}
				world.God.Missions.OrbitInitiatedEvent(parent, moon);
			}
			return orbit;
		}
		
		/// <summary>
		/// Notifies the planet and the missions while parent and moon are still set. It then
		/// removes the link from both bodies and clears the orbit's references before pooling it,
		/// so a pooled Orbit holds no bodies.
		/// </summary>
		public void TerminateOrbit(Orbit orbit) {
			if (orbit.moon.bodyType == BodyType.Planet) {
				(orbit.moon as Planet).OrbitTerminated(orbit.parent);
			}
			if (world != null) {
				world.God.Missions.OrbitTerminatedEvent(orbit.parent, orbit.moon);
			}
			orbit.parent.moonOrbits.Remove(orbit);
			orbit.moon.ownOrbit = null;
			orbit.parent = null;
			orbit.moon = null;
			objects.ReturnItem(orbit);
		}
		
		/// <summary>
		/// Splits the moon's velocity relative to the parent along the line between them. awaySpeed
		/// is the radial part, positive when the gap grows. perpSpeed is the tangential part,
		/// positive toward increasing Atan2 angle. perpAngle is a quarter turn behind the position
		/// angle, and the sign flips turn its sine and cosine into those parts. Example: a moon at
		/// offset (1, 0) moving (0, 5) around a still parent gives awaySpeed 0 and perpSpeed 5.
		/// </summary>
		public void RelativeSpeeds(Body parent, Body moon, out float perpSpeed, out float awaySpeed) {
			Vector2 relPos;
			relPos = moon.position - parent.position;
			double posAngle = Math.Atan2(relPos.Y, relPos.X);
			
			float moonSpeed = moon.velocity.Length();
			float parentSpeed = parent.velocity.Length();
			
			double moonAngle = Math.Atan2(moon.velocity.Y, moon.velocity.X);
			double parentAngle = Math.Atan2(parent.velocity.Y, parent.velocity.X);
			
			double perpAngle = posAngle - MathHelper.PiOver2;
			awaySpeed = (float)(moonSpeed * Math.Sin(perpAngle - moonAngle) - parentSpeed * Math.Sin(perpAngle - parentAngle));
			awaySpeed *= -1;
			perpSpeed = (float)(moonSpeed * Math.Cos(perpAngle - moonAngle) - parentSpeed * Math.Cos(perpAngle - parentAngle));
			perpSpeed *= -1;
		}

		/// <summary>
		/// Follows ownOrbit links upward and stops at the first body that orbits nothing, the root
		/// of the tree.
		/// </summary>
		public Body TopOfOrbitTree(Orbit orbit) {
			Body current = orbit.parent;
			while (current.ownOrbit != null) {
				current = current.ownOrbit.parent;
			}
			return current;
		}

		public void ArrangeOrbitTree(Orbit orbit, out float systemRadius) {
			ArrangeOrbitTree(TopOfOrbitTree(orbit), out systemRadius);
		}

		/// <summary>
		/// Sets target distances outward from parent's edge and returns in systemRadius the outer
		/// edge of the outermost placed moon. For a planet or star without moons, or for other body
		/// types, systemRadius stays parent.radius.
		/// </summary>
		public void ArrangeOrbitTree(Body parent, out float systemRadius) {
			systemRadius = parent.radius;
			if (parent.bodyType == BodyType.Planet) {
				if (parent.moonOrbits.Count == 0) {
					return;
				}
				// Each moon takes a buffer plus its diameter, and its target is its centre.
				// Example with planet radius 10, base buffer B, per-moon buffer A and moon radii 2
				// then 3: the targets are 10+B+A+2 and 10+B+2A+7, and the final systemRadius is
				// 10+B+2A+10.
				systemRadius += Create.OrbitBaseBufferPlanet;
				// Sorting first makes the ring order follow the Orbit comparison rather than the
				// order of capture.
				parent.moonOrbits.Sort();
				for (int i = 0; i < parent.moonOrbits.Count; i++) {
					systemRadius += Create.OrbitBufferAsteroidOnPlanet;
					systemRadius += parent.moonOrbits[i].moon.radius;
					parent.moonOrbits[i].SetTargetDistance(systemRadius);
					systemRadius += parent.moonOrbits[i].moon.radius;
				}
			} else if (parent.bodyType == BodyType.Star) {
				if (parent.moonOrbits.Count == 0) {
					return;
				}
				systemRadius += Create.OrbitBaseBufferStar;
				parent.moonOrbits.Sort();
				// maxAllowedTop stays -1 unless some index exceeds the star's planet allowance.
				// Planets past the allowance get no distance.
				int maxAllowedTop = -1;
				int planets = 0;
				int maxAllowed = Create.MaxPlanetsAllowedStar(parent.mass);
				for (int i = 0; i < parent.moonOrbits.Count; i++) {
					planets++;
					if (planets > maxAllowed) {
						maxAllowedTop = i;
						continue;
					}
					systemRadius += Create.OrbitBufferPlanetOnStar;
					systemRadius += parent.moonOrbits[i].moon.radius;
					parent.moonOrbits[i].SetTargetDistance(systemRadius);
					systemRadius += parent.moonOrbits[i].moon.radius;
						
					float systemBelow;
					// The recursive call arranges the placed planet's own moons. Its returned
					// radius is not added to the star's rings.
					ArrangeOrbitTree(parent.moonOrbits[i].moon, out systemBelow);
				}
				if (maxAllowedTop != -1) {
					for (int i = parent.moonOrbits.Count - 1; i >= maxAllowedTop; i--) {
						parent.moonOrbits[i].Terminate();
					}
				}
			} else if (parent.bodyType == BodyType.MultiStar) {
				parent.moonOrbits.Sort();
				int stars = 0;
				int planets = 0;
				int maxPlanets = Create.MultiStarPlanets;
				float maxStarRadius = 0;
				for (int i = 0; i < parent.moonOrbits.Count; i++) {
					// Only moons of type Star form the central ring, and the largest star radius
					// sets its spacing.
					if (parent.moonOrbits[i].moon.bodyType == BodyType.Star) {
						stars++;
						if (parent.moonOrbits[i].moon.radius > maxStarRadius) {
							maxStarRadius = parent.moonOrbits[i].moon.radius;
						}
					}
				}
				float starAngleOffset = (float)Math.PI * 2 / stars;
				
				// Stars sit at equal angles on a circle of radius d. Neighbouring centres are a
				// chord 2·d·sin(offset/2) apart, so this d makes that chord 2·(maxStarRadius +
				// buffer). Example: 2 stars give d = maxR + buffer. 3 stars give d = (maxR +
				// buffer)/0.866, about 1.155·(maxR + buffer).
				float starOrbitDistance = (maxStarRadius + Create.OrbitBufferBetweenMultiStars) / (float)Math.Sin(starAngleOffset / 2);
				systemRadius = starOrbitDistance + maxStarRadius + Create.OrbitBaseBufferMultiStar;
				// The multi-star's own radius grows to enclose the star ring. CheckForOrbit's
				// distance limits then use this value.
				parent.radius = starOrbitDistance + maxStarRadius;
				int maxAllowedTop = -1;
				for (int i = 0; i < parent.moonOrbits.Count; i++) {
					if (parent.moonOrbits[i].moon.bodyType == BodyType.Star) {
						parent.moonOrbits[i].SetTargetDistance(starOrbitDistance);
					} else {
						planets++;
						if (planets > maxPlanets) {
							maxAllowedTop = i;
							continue;
						}
						systemRadius += Create.OrbitBufferPlanetOnStar;
						systemRadius += parent.moonOrbits[i].moon.radius;
						parent.moonOrbits[i].SetTargetDistance(systemRadius);
						systemRadius += parent.moonOrbits[i].moon.radius;
						
						float systemBelow;
						ArrangeOrbitTree(parent.moonOrbits[i].moon, out systemBelow);
					}
				}
				if (maxAllowedTop != -1) {
					for (int i = parent.moonOrbits.Count - 1; i >= maxAllowedTop; i--) {
						// Only planets are ended here; ring stars stay whatever their index.
						if (parent.moonOrbits[i].moon.bodyType != BodyType.Star) {
							parent.moonOrbits[i].Terminate();
						}
					}
				}
			}
		}
	}
}
