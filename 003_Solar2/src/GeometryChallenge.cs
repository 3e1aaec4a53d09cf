/*
 * Runs a timed survival challenge in which a prebuilt script fires missiles, planets and stars
 * inward from the screen edges, while the player's body is kept inside the visible area. The
 * constructor lays out the whole timeline in showScript as waits, one-shot events and per-frame
 * UpdateEvents, and InitChallenge starts it. Each frame, Update advances the script and the
 * concert lights, pulses particles on two beat timers, clamps the player and counts time. The run
 * ends through ShowOver at the script's last event, after 130 seconds, or when the player is
 * destroyed. Spawn points use a 0–4 perimeter coordinate that LocationToVector and
 * LocationToNormal turn into an edge point and its normal. ResetChallenge aborts the script and
 * returns timers, lights, flags and camera lock to their starting values.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SpriteSheetRuntime;
using Power;

namespace Solar2
{

  public class GeometryChallenge : ChallengeMission, IDrawableObject
  {
    /// <summary>
    /// Length of one beat in seconds; nearly every wait in the timeline is a multiple of it, for
    /// example beat * 12 = 4.5 s.
    /// </summary>
    public const float beat = 0.375f;
    /// <summary>
    /// Four beats, 1.5 s: the opening delay, the period of both player pulses and the scale time
    /// given to the lights.
    /// </summary>
    public const float intro = beat*4;
    public const float changeUp = 24f;

    Script showScript;
    float time;
    RightPopup popup;
    /// <summary>
    /// Set by the first script event; until then Update neither spawns pulse particles nor clamps
    /// the player to the screen.
    /// </summary>
    bool beginPositionLock = false;
    /// <summary>
    /// Planet the concert lights are drawn around; Draw shows the lights only while this is
    /// non-null and active.
    /// </summary>
    Body activeLightsBody = null;

    /// <summary>
    /// The constructor loops up to Capacity, so this 8 also fixes how many lights exist.
    /// </summary>
    List<ConcertLight> concertLights = new List<ConcertLight>(8);

    /// <summary>
    /// Both pulse timers are rearmed to intro after firing; the first event starts them at one and
    /// three beats, so the two pulses stay two beats apart within each 1.5 s cycle.
    /// </summary>
    Timer beatTimer = new Timer(intro);
    Timer beatTimer2 = new Timer(intro);
    /// <summary>
    /// Spacing of the missile pairs in the two sweeping UpdateEvents; reset to three quarters of a
    /// beat before each sweep.
    /// </summary>
    Timer showTimer = new Timer(1f);

    Vector2 startPos = Vector2.Zero;

    bool showLights = true;

    #region misile definitions
    /// <summary>
    /// Each value is a firing direction for SpawnMissile, so a spray fires one missile per entry
    /// from one edge point; 0.5 is half of a quarter turn, so spray_rake fans three missiles at 45
    /// degrees either side of straight inward.
    /// </summary>
    float[] spray_rake = new float[3] { -0.5f, 0, 0.5f };
    float[] spray_mediumrake = new float[5] { -0.6f, -0.3f, 0, 0.3f, 0.6f };
    float[] spray_halfrake = new float[] { 0.0f, -0.2f, -0.4f, -0.6f, -0.8f, -1.0f };
    float[] spray_heavyrake = new float[] { -0.8f, -0.6f, -0.4f, -0.2f, 0.0f, 0.2f, 0.4f, 0.6f, 0.8f };
    /// <summary>
    /// Offsets of at most 0.008 of a quarter turn, under one degree, so the four missiles fly
    /// almost side by side.
    /// </summary>
    float[] spray_finerake = new float[] { -0.008f, -0.002666f, 0.002666f, 0.008f };
    /// <summary>
    /// No values between -0.55 and 0.5, so this spray leaves the straight-inward path open and
    /// sends missiles out at wide angles.
    /// </summary>
    float[] spray_outwards = new float[] { -0.8f, -0.75f, -0.7f, -0.65f, -0.6f, -0.55f, 
                                              0.5f, 0.5f, 0.55f, 0.6f, 0.65f, 0.7f, 0.75f, 0.8f };
    float[] spray_rightrake = new float[] { 0.0f, 0.1f, 0.2f, 0.3f, 0.4f, 0.5f, 0.6f, 0.7f, 0.8f };
    float[] spray_leftrake = new float[] { -0.8f, -0.7f, -0.6f, -0.5f, -0.4f, -0.3f, -0.2f, -0.1f, 0.0f };
    #endregion

    public GeometryChallenge(World world) : base(world,
      "c_geometry", "s_geometry", 30, 60, 90,
      false,
      true)
    {

      // row = floor(i / 2) pairs the lights: i = 0 and 1 start at 45 degrees, i = 2 and 3 at 135,
      // up to 315 for i = 6 and 7.
      for (int i = 0; i < concertLights.Capacity; i++)
      {
        int row = (int)Math.Floor(i / 2f);
        float startRotation = (row / 4f * MathHelper.TwoPi) + MathHelper.ToRadians(45);
        concertLights.Add(new ConcertLight(startRotation));
      }

      // Events run in the order added, each Wait delaying the next; the timeline is built once
      // here, started in InitChallenge and aborted in ResetChallenge.
      showScript = new Script(true);
      showScript.Wait(intro);

      // Enables the position lock and beat pulses, then fires 20 straight-inward missiles along
      // the left edge, where location 3 is the bottom corner.
      showScript.Event(() =>
      {
        beginPositionLock = true;
        beatTimer.Reset(beat);
        beatTimer2.Reset(beat * 3);
        
        for (int i = 0; i < 20; i++)
        {
          // t = i / 20 runs from 0 to 0.95, so location 4, the top-left corner, is never reached;
          // with a cubic ease-in, i = 10 gives 0.125, placing it at 3.125 near the bottom.
          float eased = Ease.cubicEaseIn((float) i / 20, 0, 1, 1);
          SpawnMissile(3 + eased, 0);
        }
      });
      
      showScript.Wait(6);

      showScript.Event(() =>
      {
        for (int i = 0; i < 30; i++)
        {
          float eased = Ease.cubicEaseIn((float) i / 30, 0, 1, 1);
          SpawnMissile(0 + eased, 0);
        }
      });

      showScript.Wait(6);
      showScript.Event(() =>
      {
        for (int i = 0; i < 20; i++)
        {
          float eased = Ease.sineEaseInOut((float) i / 20, 0, 1, 1);
          // The bottom edge runs from right to left, so the same eased value sends the two streams
          // in opposite screen directions.
          SpawnMissile(0 + eased, 0);
          SpawnMissile(2 + eased, 0);
        }
        
        SpawnMissileSpray(1.4f, spray_mediumrake);
        SpawnMissileSpray(3.4f, spray_mediumrake);
      });

      showScript.Wait(6);

      showScript.Event(() =>
      {
        for (int i = 0; i < 20; i++)
        {
          // One missile on each of the four edges per step, so every side of the screen is swept
          // at once.
          float eased = Ease.quartEaseInOut((float) i / 20, 0, 1, 1);
          SpawnMissile(0 + eased, 0);
          SpawnMissile(1 + eased, 0);
          SpawnMissile(2 + eased, 0);
          SpawnMissile(3 + eased, 0);
        } 
      });
      
      showScript.Wait(6);

      // Nine double sprays, each two beats (0.75 s) apart.
      showScript.Event(() => { SpawnMissileSpray(0.5f, spray_rake); SpawnMissileSpray(2.5f, spray_rake); });
      showScript.Wait(beat * 2);
      showScript.Event(() => { SpawnMissileSpray(1.5f, spray_rake); SpawnMissileSpray(3.5f, spray_rake); });
      showScript.Wait(beat * 2);
      showScript.Event(() => { SpawnMissileSpray(1.2f, spray_rake); SpawnMissileSpray(3.8f, spray_rake); });
      showScript.Wait(beat * 2);
      showScript.Event(() => { SpawnMissileSpray(1.2f, spray_mediumrake); SpawnMissileSpray(3.8f, spray_mediumrake); });
      showScript.Wait(beat * 2);
      showScript.Event(() => { SpawnMissileSpray(1.2f, spray_rake); SpawnMissileSpray(3.8f, spray_rake); });
      showScript.Wait(beat * 2);
      showScript.Event(() => { SpawnMissileSpray(2.3f, spray_mediumrake); SpawnMissileSpray(0.6f, spray_mediumrake); });
      showScript.Wait(beat * 2);
      showScript.Event(() => { SpawnMissileSpray(1.2f, spray_rake); SpawnMissileSpray(1.6f, spray_rake); });
      showScript.Wait(beat * 2);
      showScript.Event(() => { SpawnMissileSpray(1.2f, spray_mediumrake); SpawnMissileSpray(0.6f, spray_mediumrake); });
      showScript.Wait(beat * 2);
      showScript.Event(() => { SpawnMissileSpray(1.2f, spray_mediumrake); SpawnMissileSpray(3.8f, spray_mediumrake); });
      
      showScript.Wait(6);

      showScript.Event(() => { SpawnMissileSpray(1.1f, spray_halfrake); SpawnMissileSpray(3.1f, spray_halfrake); });
      
      showScript.Wait(6);

      showScript.Event(() =>
      {
        SpawnMissileSpray(0.5f, spray_heavyrake);
        SpawnMissileSpray(1.5f, spray_mediumrake);
        SpawnMissileSpray(2.5f, spray_heavyrake);
        SpawnMissileSpray(3.5f, spray_mediumrake);
      });
      showScript.Wait(6);
      showScript.Event(() =>
        {
          SpawnMissileSpray(1.25f, spray_heavyrake);
          SpawnMissileSpray(1.75f, spray_heavyrake);
          SpawnMissileSpray(3.25f, spray_heavyrake);
          SpawnMissileSpray(3.75f, spray_heavyrake);
        });

      showScript.Wait(3);

      showScript.Event(() =>
      {
        // Speed is distance over duration: half the screen width plus 60, covered in 3.825 time
        // units, from the middle of the left edge.
        float distance = world.Camera.CameraHalfWidth() + 60;
        SpawnBody(3.5f, 0, distance / 3.825f, BodyType.Planet, 40);
      });
      showScript.Wait(3);
      showScript.Event(() =>
      {
        SpawnMissileSpray(0.5f, spray_mediumrake);
        SpawnMissileSpray(1.5f, spray_finerake);
        SpawnMissileSpray(2.5f, spray_mediumrake);
      });
      showScript.Wait(6);
      showScript.Event(() =>
      {
        // Four planets in pairs near the top and bottom, angled ±0.15 of a quarter turn, fired
        // together with a full ring of sprays.
        float distance = world.Camera.CameraHalfHeight() + 60;
        SpawnBody(0.3f, -0.15f, distance / 3.75f, BodyType.Planet, 60);
        SpawnBody(0.7f, 0.15f, distance / 3.75f, BodyType.Planet, 60);
        SpawnBody(2.3f, -0.15f, distance / 3.75f, BodyType.Planet, 60);
        SpawnBody(2.7f, 0.15f, distance / 3.75f, BodyType.Planet, 60);
        SpawnMissileSpray(0.5f, spray_outwards);
        SpawnMissileSpray(0.5f, spray_rake);
        SpawnMissileSpray(1.5f, spray_finerake);
        SpawnMissileSpray(1.5f, spray_rake);
        SpawnMissileSpray(2.5f, spray_outwards);
        SpawnMissileSpray(2.5f, spray_rake);
        SpawnMissileSpray(3.5f, spray_finerake);
        SpawnMissileSpray(3.5f, spray_rake);
      });
      showScript.Wait(6);
      showScript.Event(() =>
        {
          SpawnMissileSpray(0.48f, spray_heavyrake);
          SpawnMissileSpray(0.52f, spray_heavyrake);
        });
      // Twelve beats, 4.5 s.
      showScript.Wait(beat*12);
      showScript.Event(() =>
      {
        SpawnMissileSpray(0.2f, spray_leftrake);
        SpawnMissileSpray(2.8f, spray_rightrake);
        SpawnMissileSpray(3.4f, spray_rightrake);
        SpawnMissileSpray(3.6f, spray_leftrake);
      });
      showScript.Wait(intro);
      showScript.Event(() =>
        {
          // A push-off of 400 starts the planet 400 units outside the left edge; this planet
          // becomes the light carrier checked by Draw.
          float distance = world.Camera.CameraHalfWidth() + 400;
          activeLightsBody = SpawnBody(3.5f, 0, distance / 4.5f, BodyType.Planet, 78, 400);
          // All eight lights get new rotation, colour and scale settings with beat-based values;
          // ConcertLight animates them in its own Update.
          for (int i = 0; i < concertLights.Count; i++)
          {
            concertLights[i].SetRotation(beat / 4, true);
            concertLights[i].SetColor(beat / 10);
            concertLights[i].SetScale(intro);
          }
          this.showTimer.Reset(beat*3/4);
        });
      showScript.Wait(intro);
      float length = 6;
      // Called each frame for `length` seconds with the frame time and running total; delta goes
      // from 0 to 1, so the top spawn point (0 + delta) and the bottom one (3 - delta) both move
      // left to right, for example total = 3 puts both at mid-width (0.5 and 2.5).
      showScript.UpdateEvent(length, (elapsed, total) => 
        {
          float delta = total / length;
          if (showTimer.Update(elapsed))
          {
            SpawnMissile(0 + delta, 0);
            SpawnMissile(2 + 1 - delta, 0);
          }
        });
      showScript.Wait(beat * 2);
      showScript.Event(() =>
      {
        SpawnMissileSpray(0.99f, spray_rightrake);
        SpawnMissileSpray(0.95f, spray_rightrake);
        SpawnMissileSpray(2.01f, spray_leftrake);
        SpawnMissileSpray(2.05f, spray_leftrake);
      });
      showScript.Wait(beat * 2);
      showScript.Event(() =>
        {
          SpawnMissileSpray(1.4f, spray_finerake);
          SpawnMissileSpray(1.6f, spray_finerake);
        });
      showScript.Wait(beat*2);
      showScript.Event(() =>
        {
          SpawnMissileSpray(1.5f, spray_heavyrake);
        });
      showScript.Wait(beat * 2);
      showScript.Event(() =>
      {
        // Removes the previous light carrier so only one planet holds the lights.
        if (activeLightsBody != null && activeLightsBody.isActive)
          world.RemoveObject(activeLightsBody);

        float distance = world.Camera.CameraHalfWidth() + 400;
        activeLightsBody = SpawnBody(1.5f, 0, distance / 4.5f, BodyType.Planet, 78, 400);
        // Only the even-indexed light of each pair is changed, turning one light per direction
        // red.
        for (int i = 0; i < concertLights.Count; i += 2)
        {
          concertLights[i].SetRotation(intro, false);
          concertLights[i].SetColor(Color.Red);
          concertLights[i].SetScale(intro);
        }
        this.showTimer.Reset(beat * 3 / 4);
      });

      showScript.Wait(intro);
      length = 6;
      // Mirror of the earlier sweep: 1 - delta on the top edge and 2 + delta on the bottom edge
      // both move right to left.
      showScript.UpdateEvent(length, (elapsed, total) =>
      {
        float delta = total / length;
        if (showTimer.Update(elapsed))
        {
          SpawnMissile(1 - delta, 0);
          SpawnMissile(2 + delta, 0);
        }
      });
      showScript.Wait(intro);
      showScript.Event(() =>
      {
        SpawnMissileSpray(0.5f, spray_outwards); SpawnMissileSpray(1.5f, spray_outwards); SpawnMissileSpray(2.5f, spray_outwards); SpawnMissileSpray(3.5f, spray_outwards);
        SpawnMissileSpray(3.35f, spray_finerake);SpawnMissileSpray(3.65f, spray_finerake);
      });
      showScript.Wait(beat * 12);
      // Linear spacing: 80 missiles evenly placed up the left edge, from location 3 to 3.9875.
      showScript.Event(() => { for (int i = 0; i < 80; i++) { float eased = Ease.linear((float)i / 80f, 0, 1, 1); SpawnMissile(3 + eased, 0); } });
      showScript.Wait(beat * 2);
      showScript.Event(() => 
        {
          float distance = world.Camera.CameraHalfWidth() + 150;
          // Two heavy stars from the right edge, 150 units out, whose speed covers half the width
          // plus 150 in two beats.
          SpawnBody(1.35f, 0, distance / (beat*2), BodyType.Star, 1900, 150);
          SpawnBody(1.65f, 0, distance / (beat * 2), BodyType.Star, 1900, 150);
        });
      showScript.Wait(beat*10);
      showScript.Event(() =>
        {
          float distance = world.Camera.CameraHalfHeight() + 150;
          // Same distance spread over thirty beats, so this star from the bottom edge drifts
          // slowly.
          SpawnBody(2.5f, 0, distance / (beat * 30), BodyType.Star, 1900, 150);
        });
      showScript.Wait(beat * 10);
      showScript.Event(() => { for (int i = 0; i < 110; i++) { float eased = Ease.linear((float)i / 110f, 0, 1, 1); SpawnMissile(2 + eased, 0); } });
      showScript.Wait(beat * 12);
      showScript.Event(() => { for (int i = 0; i < 70; i++) { float eased = Ease.linear((float)i / 70f, 0, 1, 1); SpawnMissile(3 + eased, 0); } });
      showScript.Wait(beat * 12);
      showScript.Event(() => { for (int i = 0; i < 70; i++) { float eased = Ease.linear((float)i / 70f, 0, 1, 1); SpawnMissile(1 + eased, 0); } });
      showScript.Wait(beat * 12);
      showScript.Event(() => { for (int i = 0; i < 110; i++) { float eased = Ease.linear((float)i / 110f, 0, 1, 1); SpawnMissile(0 + eased, 0); } });
      showScript.Wait(beat * 4);
      showScript.Event(() => { SpawnMissileSpray(0.2f, spray_heavyrake);});
      showScript.Wait(beat*2);
      showScript.Event(() => { SpawnMissileSpray(1.2f, spray_heavyrake);});
      showScript.Wait(beat*2);
      showScript.Event(() => { SpawnMissileSpray(2.2f, spray_heavyrake);});
      showScript.Wait(beat*2);
      showScript.Event(() => { SpawnMissileSpray(3.2f, spray_heavyrake);});
      showScript.Wait(beat*2);
      showScript.Event(() => { SpawnMissileSpray(2.8f, spray_heavyrake);});
      showScript.Wait(beat*2);
      showScript.Event(() => { SpawnMissileSpray(0.6f, spray_heavyrake);});
      showScript.Wait(beat*2);
      showScript.Event(() => { SpawnMissileSpray(1.5f, spray_heavyrake);});
      showScript.Wait(beat*2);
      showScript.Event(() => { SpawnMissileSpray(2.2f, spray_heavyrake);});
      showScript.Wait(beat*2);
      showScript.Event(() => { SpawnMissileSpray(3.2f, spray_heavyrake);});
      showScript.Wait(beat*2);
      showScript.Event(() => { SpawnMissileSpray(0.6f, spray_heavyrake);});
      showScript.Wait(beat*2);
      showScript.Event(() => { SpawnMissileSpray(1.2f, spray_heavyrake);});
      // Fifty beats, 18.75 s, of quiet before the script ends the run.
      showScript.Wait(beat * 50);

      // ShowOver is also reached through the 130-second cap in Update and through player
      // destruction in MissionFail.
      showScript.Event(ShowOver);
      showScript.EndBuild();

      Reset();
    }


    /// <summary>
    /// Fires one missile per pattern entry from the same edge location.
    /// </summary>
    void SpawnMissileSpray(float location, float[] pattern)
    {
      for (int i = 0; i < pattern.Length; i++)
        SpawnMissile(location, pattern[i]);
    }

    /// <summary>
    /// firing directions clamped to -1->1.
    /// 0 is directly toward center, 1 is perpendicular clockwise, -1 perpendicular counterclockwise.
    /// </summary>
    void SpawnMissile(float location, float firingDirection)
    {
      SpawnMissile(location, firingDirection, float.MaxValue);
    }
    /// <summary>
    /// The edge point is moved one unit along the edge normal, and the firing angle is the normal's
    /// angle plus firingDirection quarter turns. The missile is placed 5 units back from that
    /// point, opposite the firing angle, and is given firingAngle + Pi with a striker created
    /// beyond the screen, which is then destroyed with false.
    /// </summary>
    void SpawnMissile(float location, float firingDirection, float fuelTime)
    {
      // Out-of-range directions are treated as ±1, so a missile is never aimed more than a quarter
      // turn from the normal.
      firingDirection = MathHelper.Clamp(firingDirection, -1, 1);

      Vector2 locationVector = LocationToVector(location);
      Vector2 locationNormal = LocationToNormal(location);
      locationVector += locationNormal;

      float firingAngle = locationNormal.VectorToAngle() + firingDirection * (MathHelper.TwoPi * 0.25f);
      var strikerLocation = world.Camera.BeyondScreen(locationVector, firingAngle, 300);
      var striker = Striker.NewStriker(world.strikers, strikerLocation);

      var missile = Missile.NewMissile(world.missiles, locationVector + Funk.Polar(firingAngle + MathHelper.Pi, 5), firingAngle + MathHelper.Pi, 5, null, striker);
      missile.SetFuelTime(fuelTime);
      missile.SetSurpressExplosion();

      striker.Destroy(false);
    }

    Body SpawnBody(float location, float firingDirection, float speed, BodyType type, float mass)
    {
      return SpawnBody(location, firingDirection, speed, type, mass, -1);
    }
    /// <summary>
    /// Same placement and aim as SpawnMissile. A pushOffAmount of -1 selects the default set-back
    /// behind the edge point (20 for asteroids and planets, 50 for stars), and velocity is speed
    /// along the firing angle. Mass is not passed for asteroids, and any other BodyType returns
    /// null.
    /// </summary>
    Body SpawnBody(float location, float firingDirection, float speed, BodyType type, float mass, float pushOffAmount)
    {
      firingDirection = MathHelper.Clamp(firingDirection, -1, 1);

      Vector2 locationVector = LocationToVector(location);
      Vector2 locationNormal = LocationToNormal(location);
      locationVector += locationNormal;

      float firingAngle = locationNormal.VectorToAngle() + firingDirection * (MathHelper.TwoPi * 0.25f);

      Body ret = null;
      switch (type)
      {
        case BodyType.Asteroid:
          ret = Asteroid.NewAsteroid(world.asteroids, locationVector + Funk.Polar(firingAngle + MathHelper.Pi, pushOffAmount == -1 ? 20 : pushOffAmount), AsteroidType.Normal);
          ret.velocity = Funk.Polar(firingAngle, speed);
          break;
        case BodyType.Planet:
          ret = Planet.NewPlanet(world.planets, locationVector + Funk.Polar(firingAngle + MathHelper.Pi, pushOffAmount == -1 ? 20 : pushOffAmount), mass);
          ret.velocity = Funk.Polar(firingAngle, speed);
          break;
        case BodyType.Star:
          ret = Star.NewStar(world.stars, locationVector + Funk.Polar(firingAngle + MathHelper.Pi, pushOffAmount == -1 ? 50 : pushOffAmount), mass);
          ret.velocity = Funk.Polar(firingAngle, speed);
          break;
      }

      return ret;
    }

    /// <summary>
    /// 0-1 top edge
    /// 1-2 right edge
    /// 2-3 down edge
    /// 3-4 left edge
    /// </summary>
    Vector2 LocationToVector(float location)
    {
      // Walks the camera rectangle's edges in turn: for example 1.25 is on the right edge, a
      // quarter of the way from top to bottom. Exactly 4 is accepted as the top-left corner;
      // anything below 0 or above 4 throws.
      if (location >= 0 && location < 1f)
      {
        return new Vector2(MathHelper.Lerp(world.Camera.CameraLeft(), world.Camera.CameraRight(), location),
          world.Camera.CameraTop());
      }
      if (location >= 1 && location < 2f)
      {
        return new Vector2(world.Camera.CameraRight(),
          MathHelper.Lerp(world.Camera.CameraTop(), world.Camera.CameraBottom(), location - 1));
      }
      if (location >= 2 && location < 3f)
      {
        return new Vector2(MathHelper.Lerp(world.Camera.CameraRight(), world.Camera.CameraLeft(), location - 2),
          world.Camera.CameraBottom());
      }
      if (location >= 3 && location <= 4f)
      {
        return new Vector2(world.Camera.CameraLeft(),
          MathHelper.Lerp(world.Camera.CameraBottom(), world.Camera.CameraTop(), location - 3));
      }

      throw new Exception("Location GEmotery challenge out of range, 0-4 expected: " + location);
    }

    /// <summary>
    /// Uses the same four ranges as LocationToVector and returns one axis-aligned unit vector per
    /// edge. Direction 0 in SpawnMissile and SpawnBody fires along it.
    /// </summary>
    Vector2 LocationToNormal(float location)
    {
      if (location >= 0 && location < 1f)
      {
        return new Vector2(0, 1);
      }
      if (location >= 1 && location < 2f)
      {
        return new Vector2(-1, 0);
      }
      if (location >= 2 && location < 3f)
      {
        return new Vector2(0, -1);
      }
      if (location >= 3 && location <= 4f)
      {
        return new Vector2(1, 0);
      }

      throw new Exception("Location GEmotery challenge out of range, 0-4 expected: " + location);
    }

    public override void Update(float elapsed)
    {
      // The script runs before the pulses and clamps, so a position lock enabled by an event this
      // frame is applied immediately.
      showScript.Update(elapsed);
      for(int i=0;i<concertLights.Count;i++)
        concertLights[i].Update(elapsed);

      Body playerControl = world.Player.Control;
      // The short-circuit order means the timer is updated only while a player body exists; each
      // pulse spawns a particle at the player and rearms for four beats.
      if (playerControl != null && beatTimer.Update(elapsed) && beginPositionLock)
      {
        world.Particles.StarAbsorbParticles.NewSimpleParticle(
          world.Graphics.GetAnim("gameplay",67), null, playerControl.position, Vector2.Zero,
          0, .1875f, Color.White, 0.8f, 0, 0.2f, 0.7f, SpriteEffects.None);

        beatTimer.Reset(intro);
      }
      
      if (playerControl != null && beatTimer2.Update(elapsed) && beginPositionLock)
      {
        world.Particles.StarAbsorbParticles.NewSimpleParticle(
          world.Graphics.GetAnim("gameplay",67), null, playerControl.position, Vector2.Zero,
          0, .1875f, Color.White, 0.7f, 0, 0.2f, 0.5f, SpriteEffects.None);

        beatTimer2.Reset(intro);
      }

      if (playerControl != null && beginPositionLock)
      {
        // Keeps the player at least 50 units inside each camera edge and reverses any velocity
        // component pointing outward; for example velocity.X = -30 at the left edge becomes 30, so
        // the player bounces off the border.
        if (playerControl.position.X < world.Camera.CameraLeft() + 50)
        {
          playerControl.position.X = world.Camera.CameraLeft() + 50;
          if (playerControl.velocity.X < 0) playerControl.velocity.X = -playerControl.velocity.X;
        }
        if (playerControl.position.X > world.Camera.CameraRight() - 50)
        {
          playerControl.position.X = world.Camera.CameraRight() - 50;
          if (playerControl.velocity.X > 0) playerControl.velocity.X = -playerControl.velocity.X;
        }
        if (playerControl.position.Y < world.Camera.CameraTop() + 50)
        {
          playerControl.position.Y = world.Camera.CameraTop() + 50;
          if (playerControl.velocity.Y < 0) playerControl.velocity.Y = -playerControl.velocity.Y;
        }
        if (playerControl.position.Y > world.Camera.CameraBottom() - 50)
        {
          playerControl.position.Y = world.Camera.CameraBottom() - 50;
          if (playerControl.velocity.Y > 0) playerControl.velocity.Y = -playerControl.velocity.Y;
        }
      }
      
      // challengeFinished, set by the base class, freezes the clock and the popup text.
      if (!challengeFinished)
      {
        time += elapsed;

        if (popup != null)
        {
          // The popup text is cleared and rewritten every frame as the elapsed time in
          // milliseconds.
          popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
          ChallengeMission.FormatTimeAppendToStringBuilder((int)(time * 1000), ref popup.UnderBox.TextBuilder);
        }

        for (int i = 0; i < world.allShips.Count; i++)
          world.allShips[i].UpdateNearbyBodies();

        // Hard cap: 130 seconds ends the run even if the script is still playing.
        if (time > 130)
        {
          ShowOver();
        }
      }
    }

    /// <summary>
    /// Shows the final time in a popup, reports MissionDone with the time in milliseconds and
    /// switches the music back to ambient.
    /// </summary>
    void ShowOver()
    {
      popup = world.RightInterface.AddBasicPopup(-1, Strung.Get("challenge_units_time") + ":", null, 0);
      popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
      ChallengeMission.FormatTimeAppendToStringBuilder((int)(time * 1000), ref popup.UnderBox.TextBuilder);

      MissionDone(3, (int)(time * 1000));
      world.Music.PlayAmbient();
    }

    protected override Body InitPlayerSystem()
    {
      // The player body is a mass-5 asteroid placed at this random offset; startPos is also the
      // camera-lock centre used in InitChallenge.
      startPos = api.SafePlayerPosition() + Funk.RandVector(8000);
      var asteroid = Asteroid.NewAsteroid(world.asteroids, startPos, AsteroidType.Normal);
      asteroid.mass = 5;
      return asteroid;
    }

    protected override void InitPhysicsOptions()
    {
      // Overrides the player speed factor to 2.2 and gravity to 0.4 while the challenge is active.
      GameStats.Adjust_PlayerSpeed_Factor.SetOverride(true, 2.2f);
      GameStats.Adjust_Grav_Factor.SetOverride(true, 0.4f);
    }

    protected override void InitChallenge()
    {
      api.ClearAllMessages();
      api.AddTimedMessageToQueue(0, -1, MissionData.GetDescription(Identifier), 8, null);

      // Offscreen objects are removed before the script starts, and the script starts in the same
      // call as the track, so the beat-timed waits begin together with the music.
      world.DespawnAllOffscreen(400);
      api.AddQuarantine(QuarantineType.Nothing, world.Player.Control.position, float.MaxValue);

      showScript.Start();

      world.Music.PlayTrack("music_geom", false);

      world.Player.SetCameraLock(true, startPos, 0.65f);
      world.ForceShipBodyCollisionMax = true;
    }

    public override void MissionFail(MissionFailReason reason)
    {
      base.MissionFail(reason);
      MissionFailControlChanged(reason);
      // Being destroyed during an active run ends it with the time survived, reported through
      // ShowOver.
      if (reason == MissionFailReason.PlayerDestroyed && !challengeFinished && api.HasActiveMission)
      {
        ShowOver();
      }
    }

    protected override void ResetChallenge()
    {
      // Aborting stops any pending events, so a restarted run replays the timeline from its start.
      if (showScript.IsRunning)
        showScript.Abort();

      beatTimer.Reset();
      beatTimer2.Reset();
      showTimer.Reset();

      world.ForceShipBodyCollisionMax = false;

      time = 0;

      for (int i = 0; i < concertLights.Count; i++)
      {
        // Lights return to their starting rotation range and zero scale, and their timers are set
        // to float.MaxValue so they do not fire until the script sets them again.
        concertLights[i].rotationRange.AbsoluteValue = 0.5f;
        concertLights[i].scale.AbsoluteValue = 0f;
        concertLights[i].beat.AbsoluteValue = 0;
        concertLights[i].beatTimer.Reset(float.MaxValue);
        concertLights[i].colorTimer.Reset(float.MaxValue);
        concertLights[i].rotationTimer.Reset(float.MaxValue);
        concertLights[i].scaleTimer.Reset(float.MaxValue);
      }

      beginPositionLock = false;
      // Clearing the carrier hides the lights, and clearing the lock stops clamping and pulses
      // until the first event runs again.
      activeLightsBody = null;

      world.Music.PlayAmbient();

      if (popup != null)
      {
        popup.BeginFadeOut();
        popup = null;
      }

      world.Player.SetCameraLock(false, Vector2.Zero, 1);
    }

    #region Draw
    public void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet)
    {
      // The lights are drawn only while the script is running and a live carrier planet exists.
      if (!showScript.IsRunning)
        return;

      if (showLights && activeLightsBody != null && activeLightsBody.isActive)
      {
        for (int i = 0; i < concertLights.Count; i++)
        {
          concertLights[i].Draw(spriteBatch, spriteSheet, activeLightsBody);
        }
      }
    }
    #endregion
  }
}
