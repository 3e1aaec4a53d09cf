/*
 * Runs the life cycle of one planet's inhabitants. While phase is 0, Update advances an evolution
 * timer; from phase 1 on, it works through a build queue that spawns ships and turrets into world
 * pools and keeps the planet's shield active. Once evolved, phase follows experience level, and
 * slot counts derived from that level decide how many strikers and turrets the Fill methods queue.
 * Event methods add experience, queue replacement ships and send idle ships toward threats,
 * sometimes pulling in sibling planets under the same orbit root. SetLife and GetLife copy state
 * to and from a LifeValues record, and Draw renders the symbols and progress bars.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;
using SpriteSheetRuntime;

namespace Solar2
{
    #region Life data structures
    
    /// <summary>
    /// One pending build order in the life queue. Update multiplies time by
    /// GameStats.Adjust_LifeCreationTime_Factor before comparing it with elapsed queue time,
    /// animIndex is the sprite shown on the inner bar while the item is at the head of the queue,
    /// and type selects what QueueEnd spawns.
    /// </summary>
    public struct LifeBuildItem
    {
        public float time;
        public LifeBuildType type;

        public int animIndex;

        public LifeBuildItem(float time, LifeBuildType type, int animIndex)
        {
            this.time = time;
            this.type = type;
            this.animIndex = animIndex;
        }
    }

    #endregion


    /// <summary>
    /// A class for controlling a dynamic symbol above a planet
    /// The symbol shows the "life" status for that planet, such
    /// as if the planet can create life, and if life is progressing
    /// everything will be udpated with this data
    /// </summary>
    public class Life
    {
        protected World world;

        public Body body;
        public bool isLife = false;
        /// <summary>
        /// Phase is -1 when there is no life and 0 while evolving. Once evolved it is xp.Level + 1,
        /// as set by CalculatePhase. The value must stay within -1..5, or GetAnimIndexOnPhase
        /// throws.
        /// </summary>
        public int phase = -1;
        /// <summary>
        /// Counts up from -GameStats.Life_MaxEvolutionDownTime during phase 0, and MinorDamage
        /// pushes it back down. Phase 1 begins when it reaches totalEvolutionTime, and afterwards
        /// Update pins it there.
        /// </summary>
        public float evolutionTime = 0.0f;
        public float totalEvolutionTime = GameStats.Life_TotalEvolutionTime;
        /// <summary>
        /// Time spent on the item at the head of the queue. It resets to zero whenever that item
        /// completes, so any overshoot past the item's build time is not carried over to the next
        /// item.
        /// </summary>
        public float queueTime = 0.0f;
        /// <summary>
        /// Ships and turrets waiting to be built, processed one at a time from the head and only
        /// while phase is above 0. Queued ships count against slots through TotalShips, so repeated
        /// Fill calls do not over-queue.
        /// </summary>
        public Queue<LifeBuildItem> queue = new Queue<LifeBuildItem>(10);
        public UpgradeStat xp = new UpgradeStat(true, GameStats.Life_XPLevels);

        public DynamicGraphic phaseGraphic; // to show current phase
        public DynamicGraphic barGraphic; // shows bar for how far it has come in build queue
        public DynamicGraphic innerBarGraphic; // shows particular item being built
        public DynamicGraphic[] lifeSymbols; // shows Life symbol

        /// <summary>
        /// Eased fade values for the evolution symbols, the phase ring and the build bars. Update
        /// sets their targets, and the eased Value is applied as alpha at the end of every Update.
        /// </summary>
        public DynamicEasedFloat symbolAlpha = new DynamicEasedFloat(40.0f);
        public DynamicEasedFloat phaseAlpha = new DynamicEasedFloat(30.0f);
        public DynamicEasedFloat barAlpha = new DynamicEasedFloat(20.0f);

        /// <summary>
        /// While above zero, AttackingAsteroids stays true even with the shield up. Update drains
        /// it by elapsed down to zero once phase is above 0, and OwnPlanetHitEvent or
        /// SetHatesAsteroidsForever raise it.
        /// </summary>
        public float asteroidAttackCooldown = 0.0f;

        /// <summary>
        /// Ships and turrets owned by this life. LifeEnd releases the ships as nomads and removes
        /// the turrets from the world, then empties both lists.
        /// </summary>
        public List<Ship> ships = new List<Ship>(6);
        public List<Turret> turrets = new List<Turret>(4);

        float speedFactor = 1.0f; // to slow down creation and transition
        public int kills = 0; // shown to player on right click

        // defines ships which are to be ignored by anyone within the
        // current system (as defined by Life.IsIgnoringBody)
        public List<Body> ignoreSystems = new List<Body>();

        public Vector2 Position
        {
            get
            {
                return this.body.position;
            }
        }
        public bool isActive
        {
            get
            {
                return this.body.isActive;
            }
        }
        /// <summary>
        /// True when life exists and has evolved beyond its creation phase (index 0)
        /// </summary>
        public bool HasEvolvedLife
        {
            get 
            {
                return (this.isLife == true && this.phase > 0);
            }
        }
        public int ShipSlots
        {
            get
            {
                // The slot count grows with experience level. The extra-ship factor goes through
                // Math.Round, which rounds halves to even, so a factor of 2.5 adds 2 and 3.5 adds
                // 4. A level outside the range of Life_ShipSlotsOnLevel would throw.
                return GameStats.Life_ShipSlotsOnLevel[this.xp.Level] +
                    (int)Math.Round(GameStats.Adjust_ExtraShips_Factor.Value);
            }
        }
        public int TurretSlots
        {
            get
            {
                return GameStats.Life_TurretSlotsOnLevel[this.xp.Level] +
                    (int)Math.Round(GameStats.Adjust_ExtraTurrets_Factor.Value);
            }
        }
        public bool AttackingAsteroids
        {
            get
            {
                // True when the shield is down, or when a recent asteroid hit or guard mode has
                // left a cooldown running.
                return (!body.shield.ShieldActive || asteroidAttackCooldown > 0 ? true : false);
            }
        }

        /// <summary>
        /// Creates a life with the given specifications
        /// </summary>
        public Life(World world, Body body)
        {
            this.world = world;
            this.body = body;
            // The three symbols spin at different speeds and directions. During phase 0, Update
            // eases their rotation by evolution progress, so they only become visible once
            // evolutionTime climbs above zero.
            this.lifeSymbols = new DynamicGraphic[3];
            this.lifeSymbols[0] = new DynamicGraphic((int)GameplaySheet.robotics_basic1, Funk.RandAngle(), Color.White);
            this.lifeSymbols[1] = new DynamicGraphic((int)GameplaySheet.robotics_basic2, Funk.RandAngle(), Color.White);
            this.lifeSymbols[2] = new DynamicGraphic((int)GameplaySheet.robotics_basic3, Funk.RandAngle(), Color.White);
            this.lifeSymbols[0].rotationSpeed = 1000.0f;
            this.lifeSymbols[1].rotationSpeed = -400.0f;
            this.lifeSymbols[2].rotationSpeed = 100.0f;
            this.phase = 0;
            this.phaseGraphic = new DynamicGraphic(-1, 0, Color.White);
            this.phaseGraphic.rotationSpeed = 0.9424779f;
            phaseAlpha.AbsoluteValue = 0;
            barGraphic = new DynamicGraphic(-1, 0, Color.White);
            innerBarGraphic = new DynamicGraphic(-1, 0, Color.White);
            // The inner bar starts fully transparent, and barAlpha starts at zero, so no build bar
            // shows until the queue has something in it.
            innerBarGraphic.SetAlpha(0);
            innerBarGraphic.rotationSpeed = -0.62831855f;
            barAlpha.AbsoluteValue = 0;
        }
        #region Import/Export

        public void SetLife(ref LifeValues lifeValues)
        {
            // LifeBegin registers this life with the world and queues default slot fills. The
            // queue is cleared straight after, so only the saved counts decide which ships exist.
            if (lifeValues.phase >= 0 && this.isLife == false)
            {
                this.LifeBegin();
            }
            this.queue.Clear();
            this.phase = lifeValues.phase;
            this.evolutionTime = lifeValues.evolutionTime;
            // Experience is restored before any spawning, because ShipSlots and TurretSlots index
            // tables by xp.Level and these caps decide how many saved ships fit.
            this.xp.SetExperience(lifeValues.xp);

            if (world != null)
            {
                int turrets = lifeValues.turrets;
                int strikers = lifeValues.strikers;
                int capitals = lifeValues.capitals;
                int heavys = lifeValues.heavys;
                int auras = lifeValues.auras;

                // Each saved ship is spawned silently, but only while slots remain. If the saved
                // counts exceed the current level's slots, the later types are dropped first:
                // strikers fill before capitals, heavies and auras.
                for (int i = 0; i < strikers; i++)
                {
                    if (this.FreeShipSlots() > 0)
                    {
                        this.SpawnStriker(false);
                    }
                }
                for (int i = 0; i < capitals; i++)
                {
                    if (this.FreeShipSlots() > 0)
                    {
                        this.SpawnCapital(false);
                    }
                }
                for (int i = 0; i < heavys; i++)
                {
                    if (this.FreeShipSlots() > 0)
                    {
                        this.SpawnHeavy(false);
                    }
                }
                for (int i = 0; i < auras; i++)
                {
                    if (this.FreeShipSlots() > 0)
                    {
                        this.SpawnAura(false);
                    }
                }
                // Turrets are restored as basic turrets, matching GetLife, which saves only basic
                // turret counts.
                for (int i = 0; i < turrets; i++)
                {
                    if (this.FreeTurretSlots() > 0)
                    {
                        this.SpawnTurret(false);
                    }
                }
            }
            // CalculatePhase only recomputes a phase above 0, so a saved phase of 0 keeps evolving
            // from the restored evolutionTime, and an evolved phase is realigned to the restored
            // level.
            this.CalculatePhase();
            if (this.phase < 0 && this.isLife == true)
            {
                this.LifeEnd();
            }
            // Any slots left empty after restoring are queued for building. They are built
            // normally once phase is above 0.
            if (world != null && isLife == true)
            {
                this.FillShipSlots();
                this.FillTurretSlots();
            }
            this.kills = lifeValues.kills;
        }
        public void GetLife(ref LifeValues lifeValues)
        {
            lifeValues.phase = this.phase;
            lifeValues.evolutionTime = this.evolutionTime;
            lifeValues.xp = this.xp.Experience;

            // Only active ships and basic turrets are counted. Inactive entries still held in the
            // lists are not saved.
            lifeValues.strikers = this.AmountInShips(ShipType.Striker);
            lifeValues.capitals = this.AmountInShips(ShipType.Capital);
            lifeValues.heavys = this.AmountInShips(ShipType.Heavy);
            lifeValues.auras = this.AmountInShips(ShipType.Aura);
            lifeValues.turrets = this.AmountInTurrets(TurretType.Basic);
            lifeValues.kills = kills;
        }

        #endregion

        /// <summary>
        /// Updates the specials for self, and all attached turrets and ships
        /// </summary>
        public void UpdateSpecial(SpecialAsteroidContainer special)
        {
            // The SpecialAsteroidContainer is passed to every owned turret and ship, and
            // speedFactor is reset to 1.
            for (int i = 0; i < turrets.Count; i++)
            {
                turrets[i].UpdateComposition(special);
            }
            for (int i = 0; i < ships.Count; i++)
            {
                ships[i].UpdateComposition(special);
            }
            this.speedFactor = 1.0f;
        }
        public void Update(float elapsed, bool lifeActive)
        {
            // Keeps isLife in step with the caller's flag, so begin and end run once on each
            // change of lifeActive.
            if (lifeActive == true)
            {
                if (this.isLife == false)
                {
                    this.LifeBegin();
                }
            }
            else
            {
                if (this.isLife == true)
                {
                    this.LifeEnd();
                }
            }

            if (lifeActive == true && this.isLife == true)
            {
                if (this.phase == 0)
                {
                    barAlpha.Value = 0;
                    phaseAlpha.Value = 0;
                    if (body.shield != null)
                    {
                        body.shield.ShieldActive = false;
                    }
                    // A body with an orbit evolves twice as fast. For example, elapsed 0.016 with
                    // speedFactor 1 adds 0.032 when ownOrbit is set, and 0.016 when it is not.
                    this.evolutionTime += elapsed * this.speedFactor * ((this.body.ownOrbit != null) ? 2 : 1);
                    float ratio = this.evolutionTime / this.totalEvolutionTime;
                    if (ratio >= 1.0f)
                    {
                        // Evolution is complete. The shield is set to 5 here, and from the next
                        // frame on the evolved branch keeps it active and raises its maximum by
                        // level.
                        this.phase = 1;
                        if (body.shield != null)
                        { 
                            body.shield.SetShield(5.0f);
                        }
                    }
                    else if (ratio > 0.0f)
                    {
                        this.symbolAlpha.Value = 1;
                        for (int i = 0; i < this.lifeSymbols.Length; i++)
                        {
                            float rotationSpeed;
                            // The symbol spin for this frame is scaled through Ease.quadEaseIn by
                            // ratio, so symbols turn slowly right after evolutionTime passes zero
                            // and reach their full rotationSpeed * elapsed near completion.
                            rotationSpeed = Ease.quadEaseIn(ratio, 0.0f, this.lifeSymbols[i].rotationSpeed * elapsed, 1.0f);
                            this.lifeSymbols[i].rotation += rotationSpeed;
                        }
                    }
                    else
                    {
                        // Until evolutionTime climbs above zero, the negative start set by
                        // LifeBegin or the setback from MinorDamage keeps the symbols faded out.
                        this.symbolAlpha.Value = 0;
                    }
                }//if phase = 0
                else
                {
                    this.asteroidAttackCooldown -= elapsed;
                    if (this.asteroidAttackCooldown < 0f)
                    {
                        this.asteroidAttackCooldown = 0f;
                    }
                    this.symbolAlpha.Value = 0;
                    this.phaseAlpha.Value = 1;
                    this.evolutionTime = this.totalEvolutionTime;

                    this.innerBarGraphic.rotation += this.innerBarGraphic.rotationSpeed * elapsed;
                    // check if we have anything in queue
                    if (this.queue.Count > 0)
                    {
                        this.barAlpha.Value = 1;
                        this.queueTime += elapsed*speedFactor;
                        float ratio = 1.0f;
                        // A creation-time factor of zero would divide by zero, so ratio stays 1
                        // and the head item completes on this frame. For example, an item time of
                        // 10 with factor 0.5 and queueTime 2.5 gives ratio 0.5, which selects bar
                        // frame 4.
                        if (GameStats.Adjust_LifeCreationTime_Factor.Value != 0)
                        {
                            ratio = this.queueTime / (this.queue.Peek().time * GameStats.Adjust_LifeCreationTime_Factor.Value);
                        }
                        this.barGraphic.SetAnim(this.GetBarGraphicOnRatio(ratio));
                        this.innerBarGraphic.SetAnim(this.queue.Peek().animIndex);
                        // The item is spawned before it is dequeued. A spawn that fails, because
                        // slots or the world pool are full, still removes the item. Only the head
                        // item can finish on a given frame.
                        if (ratio >= 1.0f)
                        {
                            this.QueueEnd(this.queue.Peek().type);
                            this.queue.Dequeue();
                            this.queueTime = 0.0f;
                        }
                    }//queue count
                    else
                    {
                        this.barAlpha.Value = 0;
                    }
                    if (body.shield != null)
                    {
                        body.shield.ShieldActive = true;
                        // The shield maximum rises linearly with experience level: Shield_Base at
                        // level 0, plus Shield_PerLevel for each level.
                        float maxShield = GameStats.Shield_Base + ((float)this.xp.Level * GameStats.Shield_PerLevel);
                        body.shield.SetMaxShield(maxShield);
                    }
                }//else
            }// life and lifeActive
            // These display steps run every frame, with or without life, so fades out after
            // LifeEnd still complete. For an unlisted phase, GetAnimIndexOnPhase throws here.
            this.phaseGraphic.SetAnim(this.GetAnimIndexOnPhase());
            this.phaseGraphic.rotation += this.phaseGraphic.rotationSpeed * elapsed;
            this.symbolAlpha.Update(elapsed);
            this.barAlpha.Update(elapsed);
            this.phaseAlpha.Update(elapsed);
            // The bar and phase ring are drawn at 70% of their eased alpha, while the inner bar
            // and the symbols use the full value.
            this.barGraphic.SetAlpha(barAlpha.Value * 0.7f);
            this.innerBarGraphic.SetAlpha(barAlpha.Value * 1.0f);
            this.phaseGraphic.SetAlpha(phaseAlpha.Value * 0.7f);
            for (int i = 0; i < this.lifeSymbols.Length; i++)
            {
                this.lifeSymbols[i].SetAlpha(symbolAlpha.Value);
            }
        }//update function
        public void UpdateTurrets(float elapsed)
        {
            for (int i = 0; i < turrets.Count; i++)
            {
                turrets[i].Update(elapsed);
            }
        }

        public void MinorDamage(float amount, float rotation)
        {
            // While evolving, damage only sets evolution back, by four times the amount. For
            // example, amount 2 removes 8, clamped at -Life_MaxEvolutionDownTime. In any other
            // phase, damage ends life outright.
            if (this.phase == 0)
            {
                this.evolutionTime -= amount * 4.0f;
                if (this.evolutionTime < -GameStats.Life_MaxEvolutionDownTime)
                {
                    this.evolutionTime = -GameStats.Life_MaxEvolutionDownTime;
                }
            }
            else
            {
                this.LifeEnd();
            }
        }
        #region Life events

        public void LifeBegin()
        {
            this.isLife = true;
            if (this.world != null)
            {
                // Registers with the world's active list. Callers such as Update and SetLife check
                // isLife first, so a life is not added twice.
                world.activeLife.Add(this);
            }
            // Starting below zero gives a grace period in which the symbols stay hidden and damage
            // can push evolution back further.
            this.evolutionTime = -GameStats.Life_MaxEvolutionDownTime;
            // Assumes the body is a Planet; for any other body type, the cast throws.
            this.UpdateSpecial(((Planet)this.body).specials);
            this.phase = 0;
            this.asteroidAttackCooldown = 0f;
            this.queueTime = 0;
            this.ClearShipIgnores();
            this.phaseAlpha.Value = 0;
            this.xp.SetExperience(0);
            // Queues strikers and turrets up to the level-0 slot counts. Update does not process
            // the queue until phase reaches 1.
            if (world != null)
            {
                this.FillShipSlots();
                this.FillTurretSlots();
            }
            kills = 0; // kills =)
        }
        public void LifeEnd()
        {
            this.isLife = false;
            if (this.world != null)
            {
                this.world.activeLife.Remove(this);
            }
            // Climax effect
            if (this.world != null && this.phase > 0)
            {
                // The effect only plays for evolved life and grows with phase. At phase 3, the
                // arguments are 60 for the sparks and 120 and 220 for the plume.
                this.world.Particles.CreateCircularSparks(this.body.position, this.body.velocity,
                    20 * this.phase, 0.0f, 300.0f, 1.0f);
                this.world.Particles.CreateCircularShipPlume(this.body.position, this.body.velocity,
                    Color.White, 40 * this.phase, 0, 
                    100 + 40 * this.phase, 1.0f);
            }
            // Setting phase to -1 here also makes the phase ring's anim index -1 on the next
            // Update, and clears any half-built queue.
            this.phase = -1;
            this.queue.Clear();
            this.queueTime = 0;
            this.symbolAlpha.Value = 0;
            this.barAlpha.Value = 0;
            this.phaseAlpha.Value = 0;
            if (body.shield != null)
            {
                this.body.shield.ShieldActive = false;
                this.body.shield.SetShield(0); // To compensate for story events
            }
            for (int i = 0; i < turrets.Count; i++)
            {
                this.world.RemoveObject(this.turrets[i]);
            }
            this.turrets.Clear();
            // Ships are not destroyed. Each is turned into a nomad at its current position, then
            // dropped from this life's list.
            for (int i = this.ships.Count - 1; i >= 0; i--)
            {
                this.ships[i].SetNomad(ships[i].position);
            }
            this.ships.Clear();
            this.ClearShipIgnores();
        }

        public void OwnShipDestroyedEvent(GameObject cause)
        {
            // Free slots are measured once, before any replacement is queued, and the same value
            // is used for every cause below.
            int freeShipSlots = this.FreeShipSlots();
            if (cause != null)
            {
                if (cause.objectType == ObjectType.Ship)
                {
                    if (freeShipSlots > 0)
                    {// Option is for life to react by creating new ship
                        // Losing a ship to another ship queues a capital 60% of the time and
                        // otherwise a striker.
                        if (Funk.Chance(60.0f))
                        {
                            this.AddToQueue(GameStats.Life_Capital_BuildTime, LifeBuildType.Capital);
                        }
                        else
                        {
                            this.AddToQueue(GameStats.Life_Striker_BuildTime, LifeBuildType.Striker);
                        }
                    }
                    this.SendIdleShipsToTarget(cause, 100.0f);
                    this.TagTargetForOtherSystemLife(cause, 30.0f);
                }
                else if (cause.objectType == ObjectType.Turret)
                {
                    if (freeShipSlots > 0)
                    {
                        // Losing a ship to a turret queues a heavy 80% of the time. Of the
                        // remaining 20%, a second roll at 30% picks a capital, giving 6% capital
                        // and 14% striker overall.
                        if (Funk.Chance(80.0f))
                        {
                            this.AddToQueue(GameStats.Life_Heavy_BuildTime, LifeBuildType.Heavy);
                        }
                        else if (Funk.Chance(30.0f))
                        {
                            this.AddToQueue(GameStats.Life_Capital_BuildTime, LifeBuildType.Capital);
                        }
                        else
                        {
                            this.AddToQueue(GameStats.Life_Striker_BuildTime, LifeBuildType.Striker);
                        }
                    }
                    this.SendIdleShipsToTarget(cause, 100.0f);
                    this.TagTargetForOtherSystemLife(cause, 50.0f);
                }
                else if (cause.objectType == ObjectType.Body)
                {
                    Body body = cause as Body;
                    if (freeShipSlots > 0)
                    {
                        if (body.bodyType == BodyType.Asteroid)
                        {
                            // An asteroid kill queues a capital 20% of the time and otherwise a
                            // striker.
                            if (Funk.Chance(20.0f))
                            {
                                this.AddToQueue(GameStats.Life_Capital_BuildTime, LifeBuildType.Capital);
                            }
                            else
                            {
                                this.AddToQueue(GameStats.Life_Striker_BuildTime, LifeBuildType.Striker);
                            }
                        }
                        else if (body.bodyType == BodyType.Planet || body.bodyType == BodyType.Star)
                        {
                            if (!this.FriendlyBody(body) &&
                                cause != body)
                            {
                                this.AddToQueue(GameStats.Life_Heavy_BuildTime, LifeBuildType.Heavy);
                            }
                            else
                            {
                                this.AddToQueue(GameStats.Life_Striker_BuildTime, LifeBuildType.Striker);
                            }
                        }
                    }
                }
            }
            // The replacement queued above already counts as a ship, so FillShipSlots only tops up
            // slots that are still free, and it does so with strikers.
            this.CalculatePhase();
            this.FillShipSlots();
        }
        public void EnemyShipDestroyedEvent(GameObject killed)
        {
            if (killed.objectType == ObjectType.Ship)
            {
                // Only ship kills earn experience and alert sibling planets. Every kill, whatever
                // its type, adds to kills.
                this.xp.AddExperience(GameStats.Life_XPPerShipDestroyed);

                this.TagTargetForOtherSystemLife(killed, 20.0f);
            }
            this.kills++;
            if (this.body.ownOrbit != null)
            {
                // The objectives tracker is told about the kill only when this planet orbits the
                // body the player controls.
                if (this.body.ownOrbit.parent == world.Player.Control)
                {
                    world.WorldObjectives.PlayerLifeDestroyedShip(this.kills);
                }
            }
            this.CalculatePhase();
            // Turrets are queued before ships, so after a level-up new turret orders sit ahead of
            // new ship orders in the queue.
            this.FillTurretSlots();
            this.FillShipSlots();
        }
        /// <summary>
        /// An enemy controlled the planet has hit the this life planet.
        /// </summary>
        public void OwnPlanetHitEvent(GameObject cause, float amount)
        {
            // Hits are ignored until life has evolved past phase 0. MinorDamage handles damage
            // during evolution.
            if (phase < 1)
            {
                return;
            }
            if (cause != null)
            {
                if (cause.objectType == ObjectType.Ship)
                {
                    this.xp.AddExperience(GameStats.Life_XPPerPlanetDamage * amount);
                    this.SendIdleShipsToTarget(cause, 100.0f);
                }
                else if (cause.objectType == ObjectType.Body)
                {
                    Body body = cause as Body;
                    if (body.bodyType == BodyType.Asteroid)
                    {
                        this.xp.AddExperience(GameStats.Life_XPPerPlanetDamage * amount);
                        // Each asteroid hit adds 3 to the cooldown. Values above 20 are capped
                        // back to 20, so a cooldown of 19 becomes 22 and then 20. A cooldown above
                        // 100000, as set by SetHatesAsteroidsForever, is left uncapped.
                        this.asteroidAttackCooldown += 3.0f;
                        if (this.asteroidAttackCooldown > 20.0f &&
                            this.asteroidAttackCooldown < 100000.0f)
                        {
                            this.asteroidAttackCooldown = 20.0f;
                        }
                    }
                }
            }
            this.CalculatePhase();
            this.FillTurretSlots();
            this.FillShipSlots();
        }
        /// <summary>
        /// An enemy controlled the planet has hit another planet
        /// </summary>
        public void EnemyPlanetHitEvent(GameObject hurtPlanet, float amount)
        {
            return;
        }
        public void TurretDestroyedEvent()
        {
            return;
        }

        #endregion
        #region Ship/turret destroyed/control
        /// <summary>
        /// Orders the ships controlled by this planet life to move to the target
        /// object. This probability is the trigger percentage of successfully
        /// moving the ships.
        /// </summary>
        /// <param name="target"></param>
        /// <param name="percentageChanceOfSend"></param>
        public void SendIdleShipsToTarget(GameObject target, float percentageChanceOfSend)
        {
            // Only active ships that are idle are considered, and each rolls the chance
            // independently. At 30%, roughly three in ten idle ships react.
            for (int i = 0; i < ships.Count; i++)
            {
                if (ships[i].isActive == true)
                {
                    if (ships[i].states.ActiveState == (int)Ship.State.Idle)
                    {
                        if (Funk.Chance(percentageChanceOfSend))
                        {
                            // Only strikers, capitals and auras attack, and only a target that is
                            // an active, unfriendly ship. Heavies, friendly ships and any other
                            // target only set a destination at the target's position.
                            if (target != null && target.isActive && target.objectType == ObjectType.Ship)
                            {
                                if (ships[i].shipType == ShipType.Striker || 
                                    ships[i].shipType == ShipType.Capital ||
                                    ships[i].shipType == ShipType.Aura)
                                {
                                    if (!ships[i].FriendlyShip((Ship)target))
                                    {
                                        ships[i].target = target;
                                        ships[i].states.ChangeToState((int)Ship.State.Attacking);
                                    }
                                    else
                                    {
                                        ships[i].targetPosition = target.Position;
                                    }
                                }
                                else
                                {
                                    ships[i].targetPosition = target.Position;
                                }
                            }
                            else
                            {
                                ships[i].targetPosition = target.Position;
                            }
                        }// chance
                    }// if ship active state
                }
            }// ship for loop
        }// send ship to target
        /// <summary>
        /// Takes the target and finds the top of the orbit tree, then finds moons to
        /// send the target to. This is so the target can be transfered to the other planet moons.
        /// </summary>
        public void TagTargetForOtherSystemLife(GameObject target, float percentageChanceOfSend)
        {
            // Bodies that are not in an orbit have no system to alert, so nothing happens for
            // them.
            if (body.ownOrbit != null)
            {
                Body top = world.Orbits.TopOfOrbitTree(body.ownOrbit);
                // Only direct moons of the orbit root are visited. Moons of moons are not reached.
                for (int i = 0; i < top.moonOrbits.Count; i++) // get moon on stack
                {
                    if (top.moonOrbits[i].moon.bodyType == BodyType.Planet)
                    {
                        Planet planet = top.moonOrbits[i].moon as Planet;//get moon in orbit
                        // Sibling planets still evolving or without life are skipped, and so is
                        // this planet itself. Each evolved sibling then applies its own chance to
                        // every idle ship.
                        if (planet.life.HasEvolvedLife == true && planet != body)// moon has evolved life, is not self life
                        {
                            planet.life.SendIdleShipsToTarget(target, percentageChanceOfSend);
                        }//life body check
                    }//planet check
                }// moon for loop
            }
        }
        /// <summary>
        /// Planet danger ethic, used for guard mode
        /// </summary>
        public void SetHatesAsteroidsForever()
        {
            // This value is above the 100000 threshold in OwnPlanetHitEvent, so asteroid hits
            // never cap it back to 20. It drains only by elapsed in Update.
            this.asteroidAttackCooldown = 200000.0f;
        }
        #endregion
        /// <summary>
        /// Sets the given body to be ignored by any controlling life
        /// </summary>
        /// <param name="body"></param>
        public void SetIgnoresSystem(Body body)
        {
            // Duplicates are skipped, so repeated calls leave a single entry. The list is emptied
            // by ClearShipIgnores on both LifeBegin and LifeEnd.
            if (!this.ignoreSystems.Contains(body))
            {
                this.ignoreSystems.Add(body);
            }
        }
        /// <summary>
        /// Clears all committed ignored bodies for this life.
        /// </summary>
        public void ClearShipIgnores()
        {
            this.ignoreSystems.Clear();
        }
        public bool IsIgnoringBody(Body body)
        {
            // An orbiting body is matched by the root of its orbit tree, so registering a system
            // root ignores every body under it. A body with no orbit is matched directly.
            if (ignoreSystems.Count == 0)
            {
                return false;
            }
            else if (body.ownOrbit == null)
            {
                return this.ignoreSystems.Contains(body);
            }
            else
            {
                return this.ignoreSystems.Contains(world.Orbits.TopOfOrbitTree(body.ownOrbit));
            }
        }
        #region Spawn ships/turret functions
        /// <summary>
        /// Automatically fills free ship slots
        /// </summary>
        public void FillShipSlots()
        {
            // Queued ships already count as used slots. For example, 5 slots with 2 ships and 1
            // queued item gives 2, so two strikers are queued. A negative result, after slots
            // shrink, queues nothing.
            int free = this.FreeShipSlots();
            if (free <= 0)
            {
                return;
            }
            for (int i = 0; i < free; i++)
            {
                this.AddToQueue(GameStats.Life_Striker_BuildTime, LifeBuildType.Striker);
            }
        }
        public void FillTurretSlots()
        {
            int free = this.FreeTurretSlots();
            if (free <= 0)
            {
                return;
            }
            for (int i = 0; i < free; i++)
            {
                this.AddToQueue(GameStats.Life_Turret_BuildTime, LifeBuildType.Turret);
            }
        }
        public int FreeShipSlots()
        {
            // Ship entries are counted whether active or not, and queued ship orders count too, so
            // the result can go negative when ShipSlots drops.
            return (this.ShipSlots - this.TotalShips());
        }
        public int FreeTurretSlots()
        {
            return (this.TurretSlots - this.TotalTurrets());
        }
        public void AddToQueue(float time, LifeBuildType type)
        {
            // A build type with no case here keeps -1 as its inner bar animation.
            int anim = -1;
            switch (type)
            {
                case LifeBuildType.Striker: anim = (int)GameplaySheet.robotics_bar_striker; break;
                case LifeBuildType.Capital: anim = (int)GameplaySheet.robotics_bar_capital; break;
                case LifeBuildType.Turret: anim = (int)GameplaySheet.robotics_bar_turret; break;
                case LifeBuildType.Heavy: anim = (int)GameplaySheet.robotics_bar_heavy; break;
                case LifeBuildType.Aura: anim = (int)GameplaySheet.robotics_bar_aura; break;
            }
            this.queue.Enqueue(new LifeBuildItem(time, type, anim));
        }
        public void QueueEnd(LifeBuildType type)
        {
            switch (type)
            {
                case LifeBuildType.Striker:
                    this.SpawnStriker(true);
                    break;
                case LifeBuildType.Capital:
                    this.SpawnCapital(true);
                    break;
                case LifeBuildType.Heavy:
                    this.SpawnHeavy(true);
                    break;
                case LifeBuildType.Aura:
                    this.SpawnAura(true);
                    break;
                case LifeBuildType.Turret:
                    this.SpawnTurret(true);
                    break;
                default:
                    break;
            }
        }
        public int TotalAmount(ShipType shipType, LifeBuildType buildType)
        {
            // Adds built units of the given type to queued orders of the matching build type.
            return (this.AmountInShips(shipType) + this.AmountInQueue(buildType));
        }
        public int TotalAmount(TurretType turretType, LifeBuildType buildType)
        {
            return (this.AmountInTurrets(turretType) + this.AmountInQueue(buildType));
        }
        public int TotalShips()
        {
            // Unlike AmountInShips, this counts every entry in the ships list, active or not, plus
            // queued orders of each ship build type.
            return (this.ships.Count +
                    this.AmountInQueue(LifeBuildType.Striker) +
                    this.AmountInQueue(LifeBuildType.Heavy) +
                    this.AmountInQueue(LifeBuildType.Capital) +
                    this.AmountInQueue(LifeBuildType.Aura));
        }
        public int TotalTurrets()
        {
            // Active basic and missile turrets plus queued Turret and MissileTurret orders.
            return (this.TotalAmount(TurretType.Basic, LifeBuildType.Turret) +
                    this.TotalAmount(TurretType.Missile, LifeBuildType.MissileTurret));
        }
        public int AmountInQueue(LifeBuildType buildType)
        {
            int amount = 0;
            foreach (LifeBuildItem item in this.queue)
            {
                if (item.type == buildType)
                {
                    amount++;
                }
            }
            return amount;
        }
        public int AmountInShips(ShipType shipType)
        {
            int amount = 0;
            for (int i = 0; i < ships.Count; i++)
            {
                if (ships[i].isActive)
                {
                    if (ships[i].shipType == shipType)
                    {
                        amount++;
                    }
                }
            }
            return amount;
        }
        public int AmountInTurrets(TurretType turretType)
        {
            int amount = 0;
            for (int i = 0; i < turrets.Count; i++)
            {
                if (turrets[i].isActive)
                {
                    if (turrets[i].turretType == turretType)
                    {
                        amount++;
                    }
                }
            }
            return amount;
        }
        public void SpawnStriker(bool useAudio)
        {
            // The cap uses only built ships, not queued ones. Queued orders reserve slots, but
            // they never stop their own spawn.
            if (this.ships.Count < this.ShipSlots)
            {
                // Returns silently when the world's striker pool cannot supply another ship.
                // Update still dequeues the order, and a later Fill call queues a replacement.
                if (world.God.Create.CanCreateShip<Striker>(world.strikers) == false)
                {
                    return;
                }
                Striker striker = Striker.NewStriker(world.strikers, Vector2.Zero, this);
                Vector2 pos; float angle;
                ShipSpawnPoint(out pos, out angle, striker.radius);
                striker.position = pos;
                // The new ship takes on the planet's velocity, so it starts at rest relative to
                // the planet. Its rotation is half a turn from the spawn direction.
                striker.velocity = this.body.velocity;
                striker.thrust = 100.0f;
                striker.rotation = angle+MathHelper.Pi;
                this.ships.Add(striker);
                if (useAudio == true)
                {
                    world.AudioXACT.PlayBasicCue("spawned_striker", this.body.emitter, world.Camera);
                }
            }
        }
        public void SpawnCapital(bool useAudio)
        {
            if (this.ships.Count < this.ShipSlots)
            {
                // Same pattern as SpawnStriker, using the capital pool and the capital cue.
                if (world.God.Create.CanCreateShip<Capital>(world.capitals) == false)
                {
                    return;
                }
                Capital capital = Capital.NewCapital(world.capitals, Vector2.Zero, this);
                Vector2 pos; float angle;
                ShipSpawnPoint(out pos, out angle, capital.radius);
                capital.position = pos;
                capital.velocity = this.body.velocity;
                capital.thrust = 100.0f;
                capital.rotation = angle + MathHelper.Pi;
                this.ships.Add(capital);
                if (useAudio == true)
                {
                    world.AudioXACT.PlayBasicCue("spawned_capital", this.body.emitter, world.Camera);
                }
            }
        }
        public void SpawnHeavy(bool useAudio)
        {
            if (this.ships.Count < this.ShipSlots)
            {
                // Same pattern as SpawnStriker, using the heavy pool and the heavy cue.
                if (world.God.Create.CanCreateShip<Heavy>(world.heavys) == false)
                {
                    return;
                }
                Heavy heavy = Heavy.NewHeavy(world.heavys, Vector2.Zero, this);
                Vector2 pos; float angle;
                ShipSpawnPoint(out pos, out angle, heavy.radius);
                heavy.position = pos;
                heavy.velocity = this.body.velocity;
                heavy.thrust = 100.0f;
                heavy.rotation = angle + MathHelper.Pi;
                this.ships.Add(heavy);
                if (useAudio == true)
                {
                    world.AudioXACT.PlayBasicCue("spawned_heavy", this.body.emitter, world.Camera);
                }
            }
        }
        public void SpawnAura(bool useAudio)
        {
            if (this.ships.Count < this.ShipSlots)
            {
                // Same pattern as SpawnStriker, using the aura pool and the aura cue.
                if (world.God.Create.CanCreateShip<Aura>(world.auras) == false)
                {
                    return;
                }
                Aura aura = Aura.NewAura(world.auras, Vector2.Zero, this);
                Vector2 pos; float angle;
                ShipSpawnPoint(out pos, out angle, aura.radius);
                aura.position = pos;
                aura.velocity = this.body.velocity;
                aura.thrust = 100.0f;
                aura.rotation = angle + MathHelper.Pi;
                this.ships.Add(aura);
                if (useAudio == true)
                {
                    world.AudioXACT.PlayBasicCue("spawned_aura", this.body.emitter, world.Camera);
                }
            }
        }
        public void SpawnTurret(bool useAudio)
        {
            if (this.turrets.Count < this.TurretSlots)
            {
                /* Turret layout algorithm.
                 * For new turrets being built by this life: Find randomly an unoccupied spot in
                 * the arc of the planet radius (that is, in 360 degrees around it) and place the
                 * new turret there. Unoccupied places are spots not filled by other turrets.
                 * 
                 * We do this by trying random angles and testing the absolute differences with 
                 * all other turrets, finally using the angle which is independant from all others
                 * as long as possible (using a minimum value comparison). This algorithm is approximate 
                 * unless run a large number of times resulting in a calculation per each turret added.
                 */

                float rotation = Funk.RandAngle();
                // Best-candidate score: the largest nearest-neighbour angle seen so far. Any first
                // candidate beats float.MinValue, so the random starting rotation is always
                // replaced.
                float maximum = float.MinValue;

                // More samples are tried as turrets accumulate: 3 per basic turret plus 4. For
                // example, 2 basic turrets give 10 tries. With no turrets, every candidate scores
                // float.MaxValue and the first one wins.
                for (int i = 0, d = AmountInTurrets(TurretType.Basic) * 3 + 4; i < d; i++ )
                {
                    float tester = Funk.RandAngle();
                    float lowestDiff = float.MaxValue;
                    for (int j = 0; j < turrets.Count; j++)
                    {
                        Turret turret = turrets[j];
                        float diff = Funk.AbsAngleDiff(turret.rotation, tester);
                        if (diff < lowestDiff) 
                        {
                            lowestDiff = diff;
                        }
                    }
                    if (lowestDiff > maximum)
                    {
                        rotation = tester;
                        maximum = lowestDiff;
                    }
                }

                // The turret is placed on the planet at the chosen angle, taken from the world's
                // turret pool.
                Turret turret1 = Turret.NewTurret(world.turrets, body as Planet, rotation);
                this.turrets.Add(turret1);

                if (useAudio == true)
                {
                    world.AudioXACT.PlayBasicCue("spawned_turret", this.body.emitter, world.Camera);
                }
            }
        }
        public void ShipSpawnPoint(out Vector2 pos, out float angle, float shipRadius)
        {
            angle = 0f;
            // A planet moving faster than 100 spawns ships opposite its direction of travel. A
            // slower one picks a random direction.
            if (this.body.velocity.Length() > 100.0f)
            {// greater 100 speed
                angle = Funk.VectorToAngle(this.body.velocity) + MathHelper.Pi;
            }
            else
            {// slower or motionless, use random angle
                angle = Funk.RandAngle();
            }
            // Spawn distance is 1.5 times the combined radii. For example, a planet of radius 100
            // and a ship of radius 10 give 165 from the centre.
            Vector2 pointFromCenter = Funk.Polar(angle, (this.body.radius + shipRadius) * 1.5f);
            pos = this.body.position + pointFromCenter;
        }
        #endregion
        #region Phase specific functionality
        public void CalculatePhase()
        {
            // No life (-1) and evolving life (0) are left unchanged. Only evolved life follows the
            // experience level, from phase 1 at level 0 upward.
            if (this.phase <= 0)
            {
                return;
            }
            this.phase = xp.Level + 1;
        }

        public bool FriendlyBody(Body other)
        {
            // Two bodies are friendly when they share the same orbit root. A root body is friendly
            // with anything orbiting under it. Two bodies that are both without an orbit are never
            // friendly, even when they are the same body.
            if (this.body.ownOrbit == null && other.ownOrbit != null)
            {
                return (this.body == world.Orbits.TopOfOrbitTree(other.ownOrbit));
            }
            else if (this.body.ownOrbit != null && other.ownOrbit == null)
            {
                return (world.Orbits.TopOfOrbitTree(this.body.ownOrbit) == other);
            }
            else if (this.body.ownOrbit != null && other.ownOrbit != null)
            {
                return (world.Orbits.TopOfOrbitTree(this.body.ownOrbit) ==
                        world.Orbits.TopOfOrbitTree(other.ownOrbit));
            }
            return false;
        }

        public int GetAnimIndexOnPhase()
        {
            // Phases -1 and 0 show no ring graphic. Any phase above 5 throws, so xp levels must
            // stay within the range that CalculatePhase maps to 1..5.
            switch (this.phase)
            {
                case -1: return -1;
                case 0: return -1;
                case 1: return 62;
                case 2: return 63;
                case 3: return 64;
                case 4: return 65;
                case 5: return 66;
                default: throw new Exception("Phase not recognised: " + this.phase);
            }
        }

        public int GetBarGraphicOnRatio(float ratio)
        {
            // Progress is split into nine frames. For example, ratio 0.3 gives 2.4, which becomes
            // frame 2. Math.Round rounds halves to even, so 2.5 also gives 2. Overshoot above 1 is
            // clamped to frame 8.
            int val = (int)Math.Round(ratio * 8);
            if (val < 0)
            {
                val = 0;
            }
            else if (val > 8)
            {
                val = 8;
            }
            switch (val)
            {
                case 0: return (int)GameplaySheet.robotics_bar0;
                case 1: return (int)GameplaySheet.robotics_bar1;
                case 2: return (int)GameplaySheet.robotics_bar2;
                case 3: return (int)GameplaySheet.robotics_bar3;
                case 4: return (int)GameplaySheet.robotics_bar4;
                case 5: return (int)GameplaySheet.robotics_bar5;
                case 6: return (int)GameplaySheet.robotics_bar6;
                case 7: return (int)GameplaySheet.robotics_bar7;
                case 8: return (int)GameplaySheet.robotics_bar8;
                default: throw new Exception("Wrong value in GetBarGraphicOnRatio");
            }
        }
        #endregion
        #region Drawing
        public void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet, Vector2 localPosition, float localScale)
        {
            // Drawn in the order symbols, inner bar, outer bar, phase ring, each using the alpha
            // set in Update. Turrets are drawn separately through DrawTurrets.
            for (int i = 0; i < this.lifeSymbols.Length; i++)
            {
                this.lifeSymbols[i].Draw(spriteBatch, spritesheet, localPosition, localScale);
            }
            this.innerBarGraphic.Draw(spriteBatch, spritesheet, localPosition, localScale);
            this.barGraphic.Draw(spriteBatch, spritesheet, localPosition, localScale);
            this.phaseGraphic.Draw(spriteBatch, spritesheet, localPosition, localScale);
        }
        public void DrawTurrets(SpriteBatch spriteBatch, SpriteSheet spritesheet, Vector2 localPosition, float localScale)
        {
            for (int i = 0; i < turrets.Count; i++)
            {
                turrets[i].Draw(spriteBatch, spritesheet, localPosition, localScale);
            }
        }
        #endregion
    }// end of class
}
