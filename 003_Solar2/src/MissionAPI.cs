/*
 * Coordinates mission play: it owns every mission object, runs at most one current mission, and
 * each frame its Update polls destruction and distance monitors, counts down timed events, moves
 * or triggers map mission indicators, and advances an on-screen message queue. Collision, orbit,
 * black-hole and absorb monitors fire from the event methods the game calls, after each event is
 * forwarded to the current mission. Every monitor and timed event is removed from its list before
 * its callback runs, so each fires once, and the backward loops recheck their index in case a
 * callback shrank the list. Only the head of the message queue is drawn, faded by an eased value
 * with a typewriter reveal. CreateMissions must run before Update or GetMission, since the mission
 * lists stay null until then.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;
using SpriteSheetRuntime;

namespace Solar2
{
    /// <summary>
    /// This class is used to manage notification messages, mission elements, 
    /// setting monitors and callbacks, etc.
    /// </summary>
    public class MissionAPI : IDrawableObject
    {
        //Static to handle the interface offset
        public static Vector2 InterfacePosition = Vector2.Zero;
        /// <summary>
        /// Set by SetViewport: 1 when the viewport is at least 1280x720, otherwise the viewport
        /// width divided by 1280.
        /// </summary>
        public static float InterfaceScale = 1f;
        /// <summary>
        /// Unscaled size of the message panel; Draw subtracts it, times InterfaceScale, from the
        /// lower-right corner to find the panel's top-left.
        /// </summary>
        public static readonly Vector2 BackgroundSize = new Vector2(1100, 85);



        #region Mission Object Handling

        #region Monitors
        /// <summary>
        /// The handler receives the eventID given at registration, so one method can serve several
        /// monitors; the Xenos fleet passes each ship's list index this way.
        /// </summary>
        public delegate void MonitorEvent(int eventID);

        /// <summary>
        /// Each kind also has its own list below, and the Update and event methods choose what to
        /// check by which list holds a monitor.
        /// </summary>
        private enum MonitorType { TargetDistance, PositionDistance, Destroy, InOrbit, NotInOrbit, Collision, BlackHoleSucked, PlayerAbsorb }

        /// <summary>
        /// A value type, so list entries are copies; the trigger code copies an entry into a local
        /// before RemoveAt so its callback and eventID are still at hand after removal.
        /// </summary>
        private struct Monitor
        {
            public MonitorType type;
            public MonitorEvent callback;
            public int eventID;

            /// <summary>
            /// obj1 is the watched object, or the parent body for orbit monitors; obj2 is the
            /// second body for collision monitors and the moon for orbit monitors.
            /// </summary>
            public GameObject obj1;
            public GameObject obj2;

            /// <summary>
            /// targetPosition is read only by position-distance monitors; distance is the trigger
            /// radius, to which the player body's radius is added.
            /// </summary>
            public Vector2 targetPosition;
            public float distance;

            /// <summary>
            /// Pair form, used for collision and orbit monitors; every other field is zeroed
            /// because a struct constructor must assign all fields.
            /// </summary>
            public Monitor(MonitorType type, GameObject obj1, GameObject obj2)
            {
                this.type = type;
                this.obj1 = obj1;
                this.obj2 = obj2;
                targetPosition = Vector2.Zero;
                distance = 0;
                callback = null;
                eventID = 0;
            }

            /// <summary>
            /// Object-plus-radius form, used for target-distance monitors.
            /// </summary>
            public Monitor(MonitorType type, GameObject obj1, float distance)
            {
                this.type = type;
                this.obj1 = obj1;
                this.obj2 = null;
                targetPosition = Vector2.Zero;
                this.distance = distance;
                callback = null;
                eventID = 0;
            }

            /// <summary>
            /// Fixed-position form; obj1 stays null, and the position-distance loop in Update never
            /// reads it.
            /// </summary>
            public Monitor(MonitorType type, Vector2 targetPosition, float distance)
            {
                this.type = type;
                this.obj1 = null;
                this.obj2 = null;
                this.targetPosition = targetPosition;
                this.distance = distance;
                callback = null;
                eventID = 0;
            }

            /// <summary>
            /// Single-object form, used for destruction, black-hole and player-absorb monitors.
            /// </summary>
            public Monitor(MonitorType type, GameObject obj1)
            {
                this.type = type;
                this.obj1 = obj1;
                obj2 = null;
                targetPosition = Vector2.Zero;
                distance = 0f;
                callback = null;
                eventID = 0;
            }

            /// <summary>
            /// Every constructor leaves callback null, so each Monitor* method calls this right
            /// after construction; the trigger code invokes the callback without a null check.
            /// </summary>
            public void SetCallback(MonitorEvent callback, int eventID)
            {
                this.callback = callback;
                this.eventID = eventID;
            }
        }
        #endregion

        #region Messages
        /// <summary>
        /// The handler receives the msgID the message was queued with.
        /// </summary>
        public delegate void MessageEvent(int msgID);

        /// <summary>
        /// Static stays until something transitions it out or it times out, Timed leaves after its
        /// own time, PressToContinue waits for SingleInputPressed, and YesOrNo waits for
        /// YesInputPressed or NoInputPressed.
        /// </summary>
        protected enum MessageType { Static, Timed, PressToContinue, YesOrNo }

        private struct Message
        {
            public MessageType type;
            public int msgID;
            /// <summary>
            /// callback1 is the transition-off callback for Static and Timed messages, the input
            /// callback for PressToContinue, and the yes callback for YesOrNo; callback2 is only
            /// the no callback.
            /// </summary>
            public MessageEvent callback1;
            public MessageEvent callback2;
            /// <summary>
            /// Animation index into the sprite sheet used by Draw; -1 means no icon is drawn and no
            /// "message_new" cue plays when the message appears.
            /// </summary>
            public int entityIconIndex;
            public string msg;
            /// <summary>
            /// Seconds a Timed message stays fully shown; the other constructors leave it at zero.
            /// </summary>
            public float time;
            /// <summary>
            /// When true, the message transitions out once it has been fully shown for timeOutTime
            /// seconds.
            /// </summary>
            public bool timeOutEventually;

            /// <summary>
            /// Used for Static and PressToContinue messages, which need one callback and no display
            /// time.
            /// </summary>
            public Message(MessageType type, int msgID, int entityIconIndex, string msg, bool timeOutEventually, MessageEvent callback)
            {
                this.type = type;
                this.msgID = msgID;
                this.entityIconIndex = entityIconIndex;
                this.msg = msg;
                this.callback1 = callback;
                callback2 = null;
                time = 0f;
                this.timeOutEventually = timeOutEventually;
            }

            /// <summary>
            /// Used for Timed messages; time is counted only after the fade-in finishes.
            /// </summary>
            public Message(MessageType type, int msgID, int entityIconIndex, string msg, bool timeOutEventually, MessageEvent callback, float time)
            {
                this.type = type;
                this.msgID = msgID;
                this.entityIconIndex = entityIconIndex;
                this.msg = msg;
                this.callback1 = callback;
                callback2 = null;
                this.time = time;
                this.timeOutEventually = timeOutEventually;
            }

            /// <summary>
            /// Used for YesOrNo messages, which carry separate yes and no callbacks.
            /// </summary>
            public Message(MessageType type, int msgID, int entityIconIndex, string msg, bool timeOutEventually, MessageEvent callback1, MessageEvent callback2)
            {
                this.type = type;
                this.msgID = msgID;
                this.entityIconIndex = entityIconIndex;
                this.msg = msg;
                this.callback1 = callback1;
                this.callback2 = callback2;
                time = 0f;
                this.timeOutEventually = timeOutEventually;
            }
        }
        #endregion

        #region Timed Events
        public delegate void TimedEvent(int msgID);

        /// <summary>
        /// Also a value type, so Update copies an entry, adds elapsed to currentTime and writes it
        /// back; the event fires once currentTime reaches totalTime.
        /// </summary>
        private struct TimedEventStruct
        {
            public TimedEvent callback;
            public int msgID;
            public float currentTime;
            public float totalTime;

            public TimedEventStruct(TimedEvent callback, int msgID, float currentTime, float totalTime)
            {
                this.callback = callback;
                this.msgID = msgID;
                this.currentTime = currentTime;
                this.totalTime = totalTime;
            }
        }
        #endregion

        #region Mission Indicators
        /// <summary>
        /// Pairs a mission with its map indicator and its bounding area; proximityDistance plus the
        /// player body's radius is how close the player must come to start the mission.
        /// </summary>
        private struct MissionIndicator
        {
            public Mission mission;
            public Indicator indicator;
            public BoundingArea area;
            public float proximityDistance;
            public bool closeProximity;

            public MissionIndicator(Mission mission, Indicator indicator, BoundingArea area, float proximityDistance)
            {
                this.mission = mission;
                this.indicator = indicator;
                this.area = area;
                this.proximityDistance = proximityDistance;
                this.closeProximity = false;
            }
        }
        #endregion

        #region Simple Indicators
        /// <summary>
        /// target is null for position-based indicators, which RemoveSimpleIndicator(Vector2) then
        /// finds by position instead.
        /// </summary>
        private struct SimpleIndicator
        {
            public GameObject target;
            public Indicator indicator;

            public SimpleIndicator(GameObject target, Indicator indicator)
            {
                this.target = target;
                this.indicator = indicator;
            }
        }
        #endregion

        #region Simple Bounding Areas
        /// <summary>
        /// As with SimpleIndicator, target is null for position-based areas, and
        /// RemoveBoundingArea(Vector2) finds those by position.
        /// </summary>
        private struct SimpleBoundingArea
        {
            public GameObject target;
            public BoundingArea area;

            public SimpleBoundingArea(GameObject target, BoundingArea area)
            {
                this.target = target;
                this.area = area;
            }
        }
        #endregion

        #endregion

        #region Private MissionAPI Data
        /// <summary>
        /// Seconds a message with timeOutEventually stays fully shown before Update starts its
        /// fade-out.
        /// </summary>
        private const float timeOutTime = 60f;
        /// <summary>
        /// Radius around the camera centre within which new mission indicator positions are
        /// sampled.
        /// </summary>
        private const float spawnDistance = 8000f;
        /// <summary>
        /// When an indicator's Distance exceeds this while no mission runs, Update moves it to a
        /// fresh position near the camera.
        /// </summary>
        private const float maxDistance = 16000f;
        private World world;
        
        /// <summary>
        /// At most one mission runs at a time; null means free roaming, and BeginMission throws if
        /// this is already set.
        /// </summary>
        private Mission currentMission;
        /// <summary>
        /// Missions that start when the player reaches their map indicator.
        /// </summary>
        private List<Mission> indicatorMissions;
        /// <summary>
        /// Polled in list order every frame while no mission runs, so one of them can start itself.
        /// </summary>
        private List<SideMission> sideMissions;
        /// <summary>
        /// Reached only by identifier through GetMission.
        /// </summary>
        private List<Mission> specialMissions;
        private List<ChallengeMission> challengeMissions;

        /// <summary>
        /// One list per monitor kind; every entry is one-shot and is dropped when it fires.
        /// </summary>
        private List<Monitor> targetDistanceMonitors = new List<Monitor>(10);
        private List<Monitor> positionDistanceMonitors = new List<Monitor>(10);

        /// <summary>
        /// Destruction monitors are checked in Update; the other lists here fire from the matching
        /// event methods.
        /// </summary>
        private List<Monitor> destroyMonitors = new List<Monitor>(10);
        private List<Monitor> inOrbitMonitors = new List<Monitor>(10);
        private List<Monitor> notInOrbitMonitors = new List<Monitor>(10);
        private List<Monitor> collisionMonitors = new List<Monitor>(10);
        private List<Monitor> blackHoleAbsorbMonitors = new List<Monitor>(10);
        private List<Monitor> playerAbsorbMonitors = new List<Monitor>(10);

        /// <summary>
        /// FIFO queue; index 0 is the message on screen, and the rest wait until it has faded out.
        /// </summary>
        private List<Message> messages = new List<Message>(10);
        /// <summary>
        /// Eases between 0 (hidden) and 1 (shown); Draw uses it as alpha and as the icon's width
        /// fraction, and Update treats values above 0.99 as fully in and below 0.01 as fully out.
        /// </summary>
        private EasedFloat messageTransition = new EasedFloat(1, Ease.quartEaseOut);
        /// <summary>
        /// isTransition is true while the head message fades; transitionIn tells which direction.
        /// </summary>
        private bool isTransition;
        private bool transitionIn = true;
        /// <summary>
        /// Seconds the head message has been fully shown; it does not advance during fades and
        /// resets when the head is removed.
        /// </summary>
        private float messageTimer;

        /// <summary>
        /// A single text box shared by all messages; Draw refills it from the head message every
        /// frame.
        /// </summary>
        private TextBox messageTextBox;
        private TextBox pressToContinueTextBox;
        private TextBox yesOrNoTextBox;
        /// <summary>
        /// Incremented once per Update while messages exist; Draw shows only this many characters,
        /// so a 40-character message is fully revealed after 40 updates.
        /// </summary>
        private int characterCount;

        /// <summary>
        /// Pending timed callbacks; each counts its own elapsed time from when it was added.
        /// </summary>
        private List<TimedEventStruct> timedEvents = new List<TimedEventStruct>(100);

        private List<MissionIndicator> missionIndicators = new List<MissionIndicator>(10);
        /// <summary>
        /// Objects flagged missionObject; Update drops entries that have become inactive.
        /// </summary>
        private List<GameObject> missionObjects = new List<GameObject>(70);
        private List<SimpleIndicator> simpleIndicators = new List<SimpleIndicator>(10);
        private List<SimpleBoundingArea> boundingAreas = new List<SimpleBoundingArea>(10);

        /// <summary>
        /// Only one fleet exists at a time; both SpawnXenosFleet overloads return early while this
        /// is set.
        /// </summary>
        private bool xenosFleetActive = false;
        /// <summary>
        /// A ship's index here is the eventID of its destroy monitor, so destroyed ships are set to
        /// null rather than removed, keeping later indices valid.
        /// </summary>
        private List<Ship> xenosFleetShips = new List<Ship>(70);
        /// <summary>
        /// When the number of surviving ships falls to exactly this, the survivors get simple
        /// indicators.
        /// </summary>
        private int indicatorAmount;
        /// <summary>
        /// Called once when the last fleet ship is destroyed.
        /// </summary>
        private MonitorEvent eventOnAllDead = null;

        /// <summary>
        /// Reset to true by BeginMission and updated each frame while a mission runs; once false it
        /// stays false for that mission, and EndMission passes its negation to
        /// MissionData.SetCompleted.
        /// </summary>
        private bool godIsDefaultDuringMission = true;

        /// <summary>
        /// Mirrors the left interface's visibility; when false, reaching a mission indicator
        /// relocates it instead of starting the mission, and the trigger radius is doubled.
        /// </summary>
        private bool canStartLocationMissions;
        #endregion

        #region Index Properties
        public bool HasActiveMission
        {
            get
            {
                return currentMission != null;
            }
        }

        public Mission CurrentMission
        {
            get
            {
                return currentMission;
            }
        }

        public bool IsChallengeMission
        {
            get
            {
                // The is test alone already fails for null, so the null check only makes the
                // intent explicit.
                return currentMission != null && currentMission is ChallengeMission;
            }
        }
        #endregion

        #region Initialize and Update
        /// <summary>
        /// Builds the three text boxes the message panel reuses; the message box sits beside the
        /// icon, and both prompt boxes share one position because only one of them is drawn for a
        /// message.
        /// </summary>
        public MissionAPI(World world)
        {
            this.world = world;

            // Starting at zero keeps the panel hidden until the first message fades in.
            messageTransition.AbsoluteValue = 0f;
            messageTextBox = new TextBox(world.epsilon.Main.FontsContent[Fonts.venus_14.ToString()],
                null, new Vector2(0.7f, 1f))
            {
                Position = new Vector2(105f, 5f),
                Color = Color.LightGray,
            };
            // The prompt strings are looked up once here, from the control scheme in effect at
            // construction.
            pressToContinueTextBox = new TextBox
                (world.epsilon.Main.FontsContent[Fonts.venus_10.ToString()],
                Strung.Get(Main.XboxControls ? "interface_missionapi_presscontinue_xbox" : "interface_missionapi_presscontinue_pc"),
                Vector2.One, 1000f, TextBoxAlign.Right)
            {
                Position = new Vector2(85f, 60f),
                Color = new Color(150, 150, 150),
            };
            yesOrNoTextBox = new TextBox(world.epsilon.Main.FontsContent[Fonts.venus_10.ToString()], 
                Strung.Get(Main.XboxControls ? "interface_missionapi_yesorno_xbox" : "interface_missionapi_yesorno_pc"),
                Vector2.One, 1000f, TextBoxAlign.Right)
            {
                Position = new Vector2(85f, 60f),
                Color = new Color(150, 150, 150),
            };

            //Add an outline to the message text box so it can be seen against the light UI
            messageTextBox.SetOutline(1f, MenuScreen.OutlineColor);
        }

        /// <summary>
        /// Builds every mission list, in an order that matters: GetMission searches indicator,
        /// side, special and challenge missions in that order, and Update polls side missions in
        /// list order, stopping once one starts a mission.
        /// </summary>
        public void CreateMissions()
        {
            sideMissions = new List<SideMission>(10);
            sideMissions.Add(new Introduction(world, BodyType.Asteroid, null));
            sideMissions.Add(new IntroPlanet(world, BodyType.Planet, null));
            sideMissions.Add(new IntroLife(world, BodyType.Planet, null));
            sideMissions.Add(new IntroStar(world, BodyType.Star, null));
            sideMissions.Add(new IntroBlackHole(world, BodyType.BlackHole, null));
            sideMissions.Add(new IntroSaved(world, BodyType.Star, null));
            // The trial mission is registered only when Main.IsFullVersion is false.
            if (!Main.IsFullVersion)
            {
                sideMissions.Add(new TrialMission(world, BodyType.None, null));
            }

            // Special missions are never polled or given indicators; they run only when started by
            // identifier.
            specialMissions = new List<Mission>(5);
            specialMissions.Add(new IntroRespawn(world, BodyType.None, null));

            // The numeric argument is passed through unexplained here; the string array, when
            // present, names other missions by identifier.
            indicatorMissions = new List<Mission>(40);
            //General Tier
            indicatorMissions.Add(new AssassinMission1(world, BodyType.Asteroid, 23, null));
            indicatorMissions.Add(new AssassinMission2(world, BodyType.Asteroid, 23, new string[] { "m_assassin1" }));
            indicatorMissions.Add(new AssassinMission3(world, BodyType.Asteroid, 23, new string[] { "m_assassin2" }));
            indicatorMissions.Add(new MissileAvoider1(world, BodyType.Asteroid, 19, null));
            indicatorMissions.Add(new MissileAvoider2(world, BodyType.Asteroid, 19, new string[] { "m_missileAvoider1" }));
            indicatorMissions.Add(new StarDodger(world, BodyType.Asteroid, 17, new string[] { "m_missileAvoider2" }));
            indicatorMissions.Add(new Kamikaze1(world, BodyType.Asteroid, 21, null));
            indicatorMissions.Add(new Kamikaze2(world, BodyType.Asteroid, 24, new string[] { "m_kamikaze1" }));
            indicatorMissions.Add(new BestFriend(world, BodyType.Asteroid, 22, null));

            //Planet Tier
            indicatorMissions.Add(new XenosPlanet1(world, BodyType.Planet, 23, null));
            indicatorMissions.Add(new XenosPlanet2(world, BodyType.Planet, 23, new string[]{"m_xenosPlanet1"}));
            indicatorMissions.Add(new XenosPlanet3(world, BodyType.Planet, 23, new string[]{"m_xenosPlanet2"}));
            indicatorMissions.Add(new DuelPlanet1(world, BodyType.Planet, 21, null));
            indicatorMissions.Add(new DuelPlanet2(world, BodyType.Planet, 24, new string[]{"m_duelPlanet1"}));
            indicatorMissions.Add(new Pruning1(world, BodyType.Planet, 20, null));
            indicatorMissions.Add(new OrbitFixer(world, BodyType.Planet, 20, new string[]{"m_pruning1"}));
            indicatorMissions.Add(new Pruning2(world, BodyType.Planet, 20, new string[]{"m_orbitFixer"}));
            indicatorMissions.Add(new UntouchablePlanet(world, BodyType.Planet, 13, null));
            indicatorMissions.Add(new PlanetDodger(world, BodyType.Planet, 22, new string[]{"m_untouchablePlanet"}));

            //Star Tier
            indicatorMissions.Add(new DuelStar2(world, BodyType.Star, 24, null));
            indicatorMissions.Add(new DuelStar3(world, BodyType.Star, 24, new string[]{"m_duelStar2"}));
            indicatorMissions.Add(new DuelStar4(world, BodyType.Star, 18, new string[]{"m_duelStar3"}));
            indicatorMissions.Add(new XenosStar1(world, BodyType.Star, 23, null));
            indicatorMissions.Add(new XenosStar2(world, BodyType.Star, 23, new string[]{"m_xenosStar1"}));
            indicatorMissions.Add(new XenosStar3(world, BodyType.Star, 23, new string[]{"m_xenosStar2"}));
            indicatorMissions.Add(new LifeProtector1(world, BodyType.Star, 17, null));
            indicatorMissions.Add(new UntouchableStar(world, BodyType.Star, 13, new string[]{"m_lifeProtector1"}));
            indicatorMissions.Add(new StripperStar(world, BodyType.Star, 15, new string[]{"m_untouchableStar"}));
            indicatorMissions.Add(new PlanetStealer1(world, BodyType.Star, 20, null));
            indicatorMissions.Add(new PlanetStealer2(world, BodyType.Star, 20, new string[]{"m_planetStealer1"}));
            indicatorMissions.Add(new Getaway(world, BodyType.Star, 22, new string[]{"m_planetStealer2"}));

            //Ultimate tier
            sideMissions.Add(new FinalBossMessage(world, BodyType.None, MissionTrees.StoryEndTierMissions));
            indicatorMissions.Add(new FinalBoss(world, BodyType.Star, 16, new string[]{"m_finalBossMessage"}));

            //Challenges!
            challengeMissions = new List<ChallengeMission>(10);
            challengeMissions.Add(new ConcertChallenge(world));
            challengeMissions.Add(new StayYoungChallenge(world));
            challengeMissions.Add(new PlanetSurvivalChallenge(world));
            challengeMissions.Add(new GetawayChallenge(world));
            challengeMissions.Add(new PlanetStealerChallenge(world));
            challengeMissions.Add(new AtomChallenge(world));
            challengeMissions.Add(new DarkDodgerChallenge(world));
            challengeMissions.Add(new StarDuelChallenge(world));
            challengeMissions.Add(new GeometryChallenge(world));
            challengeMissions.Add(new SnowballFight(world));
        }

        /// <summary>
        /// Initializes all the static data based on a viewport
        /// </summary>
        /// <param name="viewport"></param>
        public static void SetViewport(Viewport viewport)
        {
            // Both dimensions must reach 1280x720 for the first branch. At 1920x1080, mul is
            // 640/640 = 1, giving position (90, 50) and scale 1; at 1280x720, mul is 0, giving
            // (30, 20). The offset grows with width only, Y included.
            if (viewport.Width >= 1280 && viewport.Height >= 720)
            {
                float mul = (viewport.Width - 1280) / 640f;
                InterfacePosition.X = (int)Math.Floor(30 + mul * 60f);
                InterfacePosition.Y = (int)Math.Floor(20 + mul * 30f);
                InterfaceScale = 1f;
            }
            else
            {
                // Below 1280x720 the offsets shrink in proportion. At 1024x576 this gives X =
                // floor(24) = 24, Y = floor(16) = 16 and scale 0.8; at 1280x600, X = 30, Y =
                // floor(16.67) = 16 and scale 1.
                InterfacePosition.X = (int)Math.Floor(30 * viewport.Width / 1280f);
                InterfacePosition.Y = (int)Math.Floor(20 * viewport.Height / 720f);
                InterfaceScale = viewport.Width / 1280f;
            }
        }

        /// <summary>
        /// Must be called whenever the left interface is shown or hidden, since Update only reads
        /// the cached flag.
        /// </summary>
        public void InterfaceToggled()
        {
            canStartLocationMissions = world.LeftInterface.InterfaceVisible;
        }

        /// <summary>
        /// Handles various monitors, timeout's, and mission logic
        /// </summary>
        /// <param name="elapsed"></param>
        public void Update(float elapsed)
        {
            // Null when the player controls no body; the distance monitors and mission starting
            // are then skipped for the frame.
            Body playerControl = world.Player.Control;

            //Handle destroy monitors
            for (int i = destroyMonitors.Count - 1; i >= 0; i--)
            {
                // Callbacks can remove monitors, so the index is rechecked before each read.
                if (i >= destroyMonitors.Count) continue;
                // Destruction is detected by polling isActive, so a monitor fires on the first
                // Update after its object goes inactive.
                if (!destroyMonitors[i].obj1.isActive)
                {
                    Monitor mon = destroyMonitors[i];
                    destroyMonitors.RemoveAt(i);
                    mon.callback(mon.eventID);
                }
            }

            //Clear out the mission objects from game
            for (int i = missionObjects.Count - 1; i >= 0; i--)
            {
                // Same guard as above; inactive objects are dropped from the list without clearing
                // their missionObject flag.
                if (i >= missionObjects.Count) continue;
                if (!missionObjects[i].isActive)
                {
                    missionObjects.RemoveAt(i);
                }
            }

            //Update Xenos Fleet targeting of player
            if (xenosFleetActive)
            {
                // Fleet ships follow the player's body, or the camera centre when there is none.
                Vector2 playerPos = SafePlayerPosition();
                for (int i = 0; i < xenosFleetShips.Count; i++)
                {
                    // Null slots are destroyed ships kept in place to preserve indices.
                    if (xenosFleetShips[i] == null) continue;

                    xenosFleetShips[i].homePosition = playerPos;
                    // The hunting target is overwritten only while the ship's active state index
                    // is 0, so other states keep their own target.
                    if (xenosFleetShips[i].states.ActiveState == 0)
                    {
                        xenosFleetShips[i].targetPosition = playerPos;
                    }
                }
            }

            //Distance monitors use player control position if player is in control
            if (playerControl != null)
            {
                //Target Distance Monitors
                for (int i = targetDistanceMonitors.Count - 1; i >= 0; i--)
                {
                    if (i >= targetDistanceMonitors.Count) continue;
                    // A monitor whose target went inactive is dropped without firing.
                    if (!targetDistanceMonitors[i].obj1.isActive) //In case target get destroyed
                    {
                        targetDistanceMonitors.RemoveAt(i);
                        continue;
                    }
                    // Compares squared lengths to avoid a square root: with distance 100 and
                    // player radius 50 it fires once the centres are closer than 150, that is,
                    // squared distance below 22500.
                    if (Vector2.DistanceSquared(targetDistanceMonitors[i].obj1.position, playerControl.position) <
                        (targetDistanceMonitors[i].distance + playerControl.radius) * (targetDistanceMonitors[i].distance + playerControl.radius))
                    {
                        Monitor mon = targetDistanceMonitors[i];
                        targetDistanceMonitors.RemoveAt(i);
                        mon.callback(mon.eventID);
                    }
                }

                //Position Distance Monitors
                for (int i = positionDistanceMonitors.Count - 1; i >= 0; i--)
                {
                    if (i >= positionDistanceMonitors.Count) continue;
                    // Same test against a fixed point: the player body's edge must come within
                    // distance of targetPosition.
                    if (Vector2.DistanceSquared(positionDistanceMonitors[i].targetPosition, playerControl.position) <
                        (positionDistanceMonitors[i].distance + playerControl.radius) * (positionDistanceMonitors[i].distance + playerControl.radius))
                    {
                        Monitor mon = positionDistanceMonitors[i];
                        positionDistanceMonitors.RemoveAt(i);
                        mon.callback(mon.eventID);
                    }
                }
            }

            //Handle timed events
            for (int i = timedEvents.Count - 1; i >= 0; i--)
            {
                if (i >= timedEvents.Count) continue;
                // A value type, so the copy is advanced here and written back below unless it
                // fires.
                TimedEventStruct eventStruct = timedEvents[i];
                eventStruct.currentTime += elapsed;
                if (eventStruct.currentTime >= eventStruct.totalTime)
                {
                    // Removed before the callback runs; an event the callback adds is appended
                    // past i and is not visited until the next Update.
                    timedEvents.RemoveAt(i);
                    eventStruct.callback(eventStruct.msgID);
                }
                else
                {
                    timedEvents[i] = eventStruct;
                }
            }

            //Update Mission Indicators and Begin new ones
            if (currentMission == null && playerControl != null)
            {
                // Indicators only move or trigger while no mission runs and the player controls a
                // body.
                for (int i = missionIndicators.Count - 1; i >= 0; i--)
                {
                    // The old indicator is replaced by a new one at a fresh position, while the
                    // bounding area is retargeted in place through the stored reference.
                    if (missionIndicators[i].indicator.Distance > maxDistance)
                    {
                        MissionIndicator missInd = missionIndicators[i];
                        missInd.indicator.Remove();
                        Vector2 pos = GetMissionIndicatorPosition();
                        missionIndicators[i].area.SetTarget(pos);
                        Mission miss = missInd.mission;
                        missInd.indicator = world.Indicators.AddMissionIndicator(pos, miss.GetMissionIconColor(), miss.GetMissionIconScale(), miss.MissionIndicator);
                        missionIndicators[i] = missInd;
                    }
                    else
                    {
                        // With proximityDistance 200 and player radius 50 the trigger radius is
                        // 250, or 500 while the interface is hidden.
                        float prox = missionIndicators[i].proximityDistance + playerControl.radius;
                        if (!canStartLocationMissions)
                        {
                            prox *= 2f;
                        }
                        if (missionIndicators[i].indicator.Distance < prox)
                        {
                            if (canStartLocationMissions)
                            {
                                // BeginMission clears every mission indicator, so the loop must
                                // stop here.
                                BeginMission(missionIndicators[i].mission);
                                break;
                            }
                            else
                            {
                                // With the interface hidden, the mission is not started; its
                                // indicator moves away as in the too-far case.
                                MissionIndicator missInd = missionIndicators[i];
                                missInd.indicator.Remove();
                                Vector2 pos = GetMissionIndicatorPosition();
                                missionIndicators[i].area.SetTarget(pos);
                                Mission miss = missInd.mission;
                                missInd.indicator = world.Indicators.AddMissionIndicator(pos, miss.GetMissionIconColor(), miss.GetMissionIconScale(), miss.MissionIndicator);
                                missionIndicators[i] = missInd;
                            }
                        }
                    }
                }

                //Side Missions
                for (int i = 0; i < sideMissions.Count; i++)
                {
                    // A ready side mission updates itself and may call BeginMission; once it does,
                    // the remaining side missions wait for a later frame.
                    if (sideMissions[i].MissionReady())
                    {
                        sideMissions[i].UpdateSideMission(elapsed);
                        if (currentMission != null)
                        {
                            break;
                        }
                    }
                }
            }

            //Update current mission
            if (currentMission != null)
            {
                currentMission.Update(elapsed);
                // Stays true only while default god settings are kept and the player is not dark
                // matter on every frame of the mission.
                if (godIsDefaultDuringMission)
                {
                    godIsDefaultDuringMission = GameStats.IsDefaultGod() && !world.Player.isDarkMatter();
                }
            }

            //Message queue handling
            messageTransition.Update(elapsed);
            // Fade end points: transitionIn finishes above 0.99, and a fade-out finishes below
            // 0.01 by removing the head and possibly fading the next one in.
            if (isTransition && messages.Count > 0)
            {
                if (transitionIn)
                {
                    if (messageTransition.Value > 0.99f)
                    {
                        TransitionInFinished();
                    }
                }
                else
                {
                    if (messageTransition.Value < 0.01f)
                    {
                        TransitionOutFinished();
                    }
                }
            }
            // The display timer runs only while the head is fully shown. A Timed message with time
            // 5 leaves 5 seconds after its fade-in; any message with timeOutEventually leaves
            // after 60 seconds.
            if (!isTransition && messages.Count > 0)
            {
                messageTimer += elapsed;
                if (messages[0].type == MessageType.Timed && messageTimer > messages[0].time)
                {
                    TransitionOutMessage();
                }
                else if (messages[0].timeOutEventually && messageTimer > timeOutTime)
                {
                    TransitionOutMessage();
                }
            }
            // The reveal count keeps growing through fades as well, and resets only when the head
            // is removed.
            if (messages.Count > 0)
            {
                characterCount++;
            }
        }
        #endregion

        #region Mission Methods
        /// <summary>
        /// Searches the four lists in order and returns the first identifier match; an unknown
        /// identifier throws rather than returning null.
        /// </summary>
        public Mission GetMission(string missionIdentifier)
        {
            for (int i = 0; i < indicatorMissions.Count; i++)
            {
                if (indicatorMissions[i].Identifier == missionIdentifier)
                {
                    return indicatorMissions[i];
                }
            }

            for (int i = 0; i < sideMissions.Count; i++)
            {
                if (sideMissions[i].Identifier == missionIdentifier)
                {
                    return sideMissions[i];
                }
            }

            for (int i = 0; i < specialMissions.Count; i++)
            {
                if (specialMissions[i].Identifier == missionIdentifier)
                {
                    return specialMissions[i];
                }
            }

            for (int i = 0; i < challengeMissions.Count; i++)
            {
                if (challengeMissions[i].Identifier == missionIdentifier)
                {
                    return challengeMissions[i];
                }
            }

            //Can't find one so error!
            throw new System.Exception("Mis: " + missionIdentifier + " missing mission object for mission identifier");
        }

        /// <summary>
        /// Looks up by identifier, so an unknown identifier throws from GetMission before anything
        /// changes.
        /// </summary>
        public void BeginMission(string missionIdentifier)
        {
            BeginMission(GetMission(missionIdentifier));
        }

        /// <summary>
        /// Starts up a mission with identifier
        /// </summary>
        /// <param name="mission"></param>
        public void BeginMission(Mission mission)
        {
            // Throws instead of replacing a running mission; callers must end or abort the current
            // one first.
            if (currentMission != null)
            {
                throw new System.Exception("Cannot start a mission with one already running");
            }

            // The player state is saved before anything else so that EndMission with respawnPlayer
            // can restore it. currentMission is set before Begin runs, so anything Begin calls on
            // this class already sees the mission as active.
            world.Player.SaveCurrentPlayerState();
            ClearAllMissionIndicators();
            godIsDefaultDuringMission = true;
            currentMission = mission;
            currentMission.Begin();
        }

        /// <summary>
        /// End the mission and will save result to GameStats
        /// </summary>
        /// <param name="missionPassed"></param>
        public void EndMission(bool missionPassed = false)
        {
            // Ends without respawning the player, so mission indicators are respawned instead.
            EndMission(missionPassed, false);
        }

        public void EndMission(bool missionPassed, bool respawnPlayer)
        {
            // Throws when no mission runs, so calls must pair with BeginMission.
            if (currentMission == null)
            {
                throw new System.Exception("Cannot end a mission if there isn't one");
            }

            if (missionPassed)
            {
                // The save happens only on the first completion and only in the full version; the
                // third argument is true when non-default god settings or dark matter were seen
                // during the mission.
                bool wasCompleted = MissionData.IsCompleted(currentMission.Identifier);
                MissionData.SetCompleted(currentMission.Identifier, true, !godIsDefaultDuringMission);
                if (!wasCompleted && Main.IsFullVersion)
                {
                    world.epsilon.SaveGame(false);
                }
            }
            // Queued messages go while the on-screen one fades out; monitors, timed events,
            // indicators and mission objects are left to their own Clear methods.
            ClearAllMessages();
            currentMission.Reset();
            currentMission = null;
            // Respawning restores the state saved in BeginMission; otherwise indicators for all
            // ready indicator missions are placed again.
            if (respawnPlayer)
            {
                world.Player.RespawnPlayerFromSaved();
            }
            else
            {
                SpawnAllMissionIndicators();
            }
        }

        /// <summary>
        /// End the misison (fail) without inducing a respawn on the player's position
        /// </summary>
        public void AbortMission()
        {
            // Leaves the ending to the mission's own Abort; nothing happens when no mission runs.
            if (currentMission != null)
            {
                currentMission.Abort();
            }
        }

        public bool WasDefaultGodMode()
        {
            return godIsDefaultDuringMission;
        }

        public void PlayerDestroyedEvent()
        {
            if (currentMission != null)
            {
                currentMission.PlayerDestroyedEvent();
            }
        }

        /// <summary>
        /// The running mission handles control changes itself; otherwise, once the player controls
        /// a body again, the indicator set is re-synced with mission readiness.
        /// </summary>
        public void PlayerControlChanged()
        {
            if (currentMission != null)
            {
                currentMission.PlayerControlChanged();
            }
            else
            {
                if (world.Player.Control != null)
                {//Regenerate mission indicators in case that's what causing the issue
                    UpdateMissionIndicatorsIfRequired();
                }
            }
        }

        public void PlayerManualRespawnEvent()
        {
            if (currentMission != null)
            {
                // A manual respawn counts as a failure with reason ManualRespawn.
                currentMission.MissionFail(MissionFailReason.ManualRespawn);
            }
        }

        public void BodyCollisionEvent(Body body1, Body body2)
        {
            // The current mission sees the collision before any collision monitor fires.
            if (currentMission != null)
            {
                currentMission.BodyCollisionEvent(body1, body2);
            }
            //Special Monitors
            for (int i = collisionMonitors.Count - 1; i >= 0; i--)
            {
                if (i >= collisionMonitors.Count) continue;
                // A collision monitor matches the pair in either order.
                if ((collisionMonitors[i].obj1 == body1 && collisionMonitors[i].obj2 == body2) ||
                    (collisionMonitors[i].obj1 == body2 && collisionMonitors[i].obj2 == body1))
                {
                    Monitor mon = collisionMonitors[i];
                    collisionMonitors.RemoveAt(i);
                    mon.callback(mon.eventID);
                }
            }
        }

        public void OrbitInitiatedEvent(Body parent, Body moon)
        {
            if (currentMission != null)
            {
                currentMission.OrbitInitiatedEvent(parent, moon);
            }
            //Special Monitors
            for (int i = inOrbitMonitors.Count - 1; i >= 0; i--)
            {
                if (i >= inOrbitMonitors.Count) continue;
                // Orbit monitors match only the exact parent and moon order given at registration.
                if (inOrbitMonitors[i].obj1 == parent && inOrbitMonitors[i].obj2 == moon)
                {
                    Monitor mon = inOrbitMonitors[i];
                    inOrbitMonitors.RemoveAt(i);
                    mon.callback(mon.eventID);
                }
            }
        }

        public void OrbitTerminatedEvent(Body parent, Body moon)
        {
            if (currentMission != null)
            {
                currentMission.OrbitTerminatedEvent(parent, moon);
            }
            //Special Monitors
            for (int i = notInOrbitMonitors.Count - 1; i >= 0; i--)
            {
                if (i >= notInOrbitMonitors.Count) continue;
                // Same exact parent-and-moon match as the in-orbit monitors.
                if (notInOrbitMonitors[i].obj1 == parent && notInOrbitMonitors[i].obj2 == moon)
                {
                    Monitor mon = notInOrbitMonitors[i];
                    notInOrbitMonitors.RemoveAt(i);
                    mon.callback(mon.eventID);
                }
            }
        }

        public void ShipDestroyedByBodyEvent(Body nearestBody, Ship shipKilled)
        {
            if (currentMission != null)
            {
                // Ship destruction is only forwarded; no monitor list watches it.
                currentMission.ShipDestroyedByBodyEvent(nearestBody, shipKilled);
            }
        }

        public void ShipDestroyedByObjectEvent(GameObject obj, Ship shipKilled)
        {
            if (currentMission != null)
            {
                currentMission.ShipDestroyedByObjectEvent(obj, shipKilled);
            }
        }

        public void BlackHoleSucked(BlackHole blackHole, GameObject sucked)
        {
            if (currentMission != null)
            {
                currentMission.BlackHoleSucked(blackHole, sucked);
            }
            //Special Monitors
            for (int i = blackHoleAbsorbMonitors.Count - 1; i >= 0; i--)
            {
                if (i >= blackHoleAbsorbMonitors.Count) continue;
                // Matches the sucked object only, whichever black hole did the sucking.
                if (blackHoleAbsorbMonitors[i].obj1 == sucked)
                {
                    Monitor mon = blackHoleAbsorbMonitors[i];
                    blackHoleAbsorbMonitors.RemoveAt(i);
                    mon.callback(mon.eventID);
                }
            }
        }

        public void PlayerAbsorbedSomething(Body absorbed)
        {
            if (currentMission != null)
            {
                currentMission.PlayerAbsorbedSomething(absorbed);
            }
            //Special Monitors
            for (int i = playerAbsorbMonitors.Count - 1; i >= 0; i--)
            {
                if (i >= playerAbsorbMonitors.Count) continue;
                // Matches the absorbed body only.
                if (playerAbsorbMonitors[i].obj1 == absorbed)
                {
                    Monitor mon = playerAbsorbMonitors[i];
                    playerAbsorbMonitors.RemoveAt(i);
                    mon.callback(mon.eventID);
                }
            }
        }
        #endregion

        #region Monitor Methods
        /// <summary>
        /// Fires once when the player's body comes within distanceForTrigger of the object's edge;
        /// if the object becomes inactive first, the monitor is dropped without firing.
        /// </summary>
        public void MonitorTargetDistance(int eventID, MonitorEvent callback, GameObject obj, float distanceForTrigger)
        {
            Monitor mon = new Monitor(MonitorType.TargetDistance, obj, distanceForTrigger);
            mon.SetCallback(callback, eventID);
            targetDistanceMonitors.Add(mon);
        }

        /// <summary>
        /// Fires once when the player's body comes within distanceForTrigger of a fixed world
        /// position.
        /// </summary>
        public void MonitorPositionDistance(int eventID, MonitorEvent callback, Vector2 position, float distanceForTrigger)
        {
            Monitor mon = new Monitor(MonitorType.PositionDistance, position, distanceForTrigger);
            mon.SetCallback(callback, eventID);
            positionDistanceMonitors.Add(mon);
        }

        /// <summary>
        /// Fires once, on the first Update after the object stops being active.
        /// </summary>
        public void MonitorDestruction(int eventID, MonitorEvent callback, GameObject obj)
        {
            Monitor mon = new Monitor(MonitorType.Destroy, obj);
            mon.SetCallback(callback, eventID);
            destroyMonitors.Add(mon);
        }

        public void MonitorNotInOrbit(int eventID, MonitorEvent callback, Body parent, Body moon)
        {
            // Fires on the next OrbitTerminatedEvent for exactly this parent and moon.
            Monitor mon = new Monitor(MonitorType.NotInOrbit, parent, moon);
            mon.SetCallback(callback, eventID);
            notInOrbitMonitors.Add(mon);
        }

        public void MonitorInOrbit(int eventID, MonitorEvent callback, Body parent, Body moon)
        {
            // Fires on the next OrbitInitiatedEvent for exactly this parent and moon.
            Monitor mon = new Monitor(MonitorType.InOrbit, parent, moon);
            mon.SetCallback(callback, eventID);
            inOrbitMonitors.Add(mon);
        }

        public void MonitorCollision(int eventID, MonitorEvent callback, Body obj1, Body obj2)
        {
            // Fires on the next collision between these two bodies, in either order.
            Monitor mon = new Monitor(MonitorType.Collision, obj1, obj2);
            mon.SetCallback(callback, eventID);
            collisionMonitors.Add(mon);
        }

        public void MonitorBlackHoleSuck(int eventID, MonitorEvent callback, GameObject obj)
        {
            // Fires when this object is reported sucked by any black hole.
            Monitor mon = new Monitor(MonitorType.BlackHoleSucked, obj);
            mon.SetCallback(callback, eventID);
            blackHoleAbsorbMonitors.Add(mon);
        }

        /// <summary>
        /// NOTE: The monitor is removed after it triggers once
        /// </summary>
        /// <param name="eventID"></param>
        /// <param name="callback"></param>
        /// <param name="obj"></param>
        public void MonitorPlayerAbsorb(int eventID, MonitorEvent callback, Body obj)
        {
            // Fires when the player absorbs exactly this body.
            Monitor mon = new Monitor(MonitorType.PlayerAbsorb, obj);
            mon.SetCallback(callback, eventID);
            playerAbsorbMonitors.Add(mon);
        }

        /// <summary>
        /// Drops every pending monitor without calling any callback.
        /// </summary>
        public void ClearAllMonitors()
        {
            targetDistanceMonitors.Clear();
            positionDistanceMonitors.Clear();
            destroyMonitors.Clear();
            inOrbitMonitors.Clear();
            notInOrbitMonitors.Clear();
            collisionMonitors.Clear();
            blackHoleAbsorbMonitors.Clear();
            playerAbsorbMonitors.Clear();
        }
        #endregion

        #region Message Methods
        /// <summary>
        /// Returns the shared text box, which shows whichever message is at the head of the queue,
        /// not necessarily this one.
        /// </summary>
        public TextBox AddStaticMessageToQueue(int msgID, int entityIconIndex, string msg, bool timeOutEventually = false, MessageEvent callbackOnTransitionOff = null)
        {
            Message message = new Message(MessageType.Static, msgID, entityIconIndex, msg, timeOutEventually, callbackOnTransitionOff);
            messages.Add(message);
            MessageAdded();
            return messageTextBox;
        }

        /// <summary>
        /// upTime counts only after the fade-in finishes, and this kind never uses the 60-second
        /// timeout.
        /// </summary>
        public TextBox AddTimedMessageToQueue(int msgID, int entityIconIndex, string msg, float upTime, MessageEvent callbackOnTransitionOff = null)
        {
            Message message = new Message(MessageType.Timed, msgID, entityIconIndex, msg, false, callbackOnTransitionOff, upTime);
            messages.Add(message);
            MessageAdded();
            return messageTextBox;
        }

        /// <summary>
        /// Waits for SingleInputPressed; the callback runs at the moment of input, not at the end
        /// of the fade-out.
        /// </summary>
        public TextBox AddInputMessageToQueue(int msgID, int entityIconIndex, string msg, bool timeOutEventually, MessageEvent callbackOnInput = null)
        {
            Message message = new Message(MessageType.PressToContinue, msgID, entityIconIndex, msg, timeOutEventually, callbackOnInput);
            messages.Add(message);
            MessageAdded();
            return messageTextBox;
        }

        /// <summary>
        /// Waits for YesInputPressed or NoInputPressed, which run callbackOnYes or callbackOnNo
        /// respectively.
        /// </summary>
        public TextBox AddInputMessageToQueue(int msgID, int entityIconIndex, string msg, bool timeOutEventually, MessageEvent callbackOnYes, MessageEvent callbackOnNo)
        {
            Message message = new Message(MessageType.YesOrNo, msgID, entityIconIndex, msg, timeOutEventually, callbackOnYes, callbackOnNo);
            messages.Add(message);
            MessageAdded();
            return messageTextBox;
        }

        public void TransitionOutMessage()
        {
            // Does nothing on an empty queue; calling it during a fade-out simply keeps the fade
            // heading to zero.
            if (messages.Count == 0) return;
            isTransition = true;
            transitionIn = false;
            messageTransition.Value = 0;
        }

        public void SingleInputPressed()
        {
            // Input is ignored unless the head is waiting for it and is not already fading out;
            // input during the fade-in is accepted.
            if (messages.Count == 0 || messages[0].type != MessageType.PressToContinue) return;
            if (isTransition && !transitionIn) return;
            if (messages[0].callback1 != null)
            {
                messages[0].callback1(messages[0].msgID);
            }
            TransitionOutMessage();
        }

        public void YesInputPressed()
        {
            // Same guards as SingleInputPressed, for YesOrNo messages.
            if (messages.Count == 0 || messages[0].type != MessageType.YesOrNo) return;
            if (isTransition && !transitionIn) return;
            if (messages[0].callback1 != null)
            {
                messages[0].callback1(messages[0].msgID);
            }
            TransitionOutMessage();
        }

        public void NoInputPressed()
        {
            // Same guards, running the no callback instead.
            if (messages.Count == 0 || messages[0].type != MessageType.YesOrNo) return;
            if (isTransition && !transitionIn) return;
            if (messages[0].callback2 != null)
            {
                messages[0].callback2(messages[0].msgID);
            }
            TransitionOutMessage();
        }

        public void ClearAllMessages()
        {
            // Keeps the on-screen message so it can fade out instead of vanishing; its
            // transition-off callback still runs if it is Static or Timed.
            if (messages.Count == 0) return;
            Message msg = messages[0];
            messages.Clear();
            messages.Add(msg);
            TransitionOutMessage();
        }

        public bool HasActiveMessage()
        {
            return messages.Count > 0;
        }

        /// <summary>
        /// Called from Update once a fade-out reaches its end. Input-type callbacks have already
        /// run at input time, so a PressToContinue or YesOrNo message that times out removes itself
        /// without calling either callback.
        /// </summary>
        private void TransitionOutFinished()
        {
            //Last one off the list which is out fading handling
            if (messages[0].type == MessageType.Timed || messages[0].type == MessageType.Static)
            {
                if (messages[0].callback1 != null)
                {
                    messages[0].callback1(messages[0].msgID);
                }
            }
            // The timer and reveal count restart so the next message begins hidden and untimed.
            messages.RemoveAt(0);
            messageTimer = 0;
            characterCount = 0;

            //Just transition in on other messages
            if (messages.Count > 0)
            {
                // The next queued message starts from zero and fades in.
                isTransition = true;
                transitionIn = true;
                messageTransition.AbsoluteValue = 0f;
                messageTransition.Value = 1f;
                if (messages[0].entityIconIndex != -1)
                {
                    world.AudioXACT.PlayBasicCue("message_new");
                }
            }
            else
            {
                // Queue empty: the panel rests at zero until MessageAdded starts a new fade-in.
                isTransition = false;
                messageTransition.AbsoluteValue = 0f;
            }
        }

        /// <summary>
        /// Clearing the flag lets Update start counting the display timer.
        /// </summary>
        private void TransitionInFinished()
        {
            isTransition = false;
        }

        private void MessageAdded()
        {
            // Only a message that arrives to an empty queue fades in at once; later ones wait
            // until TransitionOutFinished promotes them.
            if (messages.Count == 1)
            {
                isTransition = true;
                transitionIn = true;
                messageTransition.Value = 1f;
                if (messages[0].entityIconIndex != -1)
                {
                    world.AudioXACT.PlayBasicCue("message_new");
                }
            }
        }
        #endregion

        #region Timed Events Methods
        public void AddTimedEvent(TimedEvent callback, int msgID, float totalTime)
        {
            // Fires on the first Update where the accumulated time reaches totalTime, so a zero or
            // negative totalTime fires on the next Update.
            timedEvents.Add(new TimedEventStruct(callback, msgID, 0f, totalTime));
        }

        public void ClearAllTimedEvents()
        {
            // Drops all pending timed events without calling them.
            timedEvents.Clear();
        }
        #endregion

        #region Mission Indicators Methods
        public void AddMissionIndicator(Mission mission, Vector2 targetPosition, bool doFlash)
        {
            // The indicator and bounding area share the target position and the mission's icon
            // colour; the area's radius is the mission's proximity distance, and doFlash goes to
            // ForceTicks.
            Indicator indicator = world.Indicators.AddMissionIndicator(targetPosition,
                mission.GetMissionIconColor(), mission.GetMissionIconScale(), mission.MissionIndicator);
            BoundingArea area = world.BoundingAreas.AddBoundingArea(targetPosition, mission.GetMissionIconColor(),
                mission.GetMissionIconProximityDistance());
            area.FadesWithInterface = true;
            MissionIndicator ind = new MissionIndicator(mission, indicator, area, mission.GetMissionIconProximityDistance());
            missionIndicators.Add(ind);

            indicator.ForceTicks(doFlash);
        }

        public void RemoveMissionIndicator(Mission mission)
        {
            // Removes every entry for this mission, map objects included.
            for (int i = missionIndicators.Count - 1; i >= 0; i--)
            {
                if (missionIndicators[i].mission == mission)
                {
                    PrepForRemoveMissionIndicator(missionIndicators[i]);
                    missionIndicators.RemoveAt(i);
                }
            }
        }

        private void PrepForRemoveMissionIndicator(MissionIndicator missionIndicator)
        {
            // Removes both map objects; callers then drop the list entry themselves.
            missionIndicator.indicator.Remove();
            missionIndicator.area.Remove();
        }

        /// <summary>
        /// Returns a position that is the furthest distance from any current Indicator
        /// </summary>
        /// <returns></returns>
        private Vector2 GetMissionIndicatorPosition()
        {
            // Best-of-N sampling: tries six random candidates per existing indicator and keeps the
            // one whose nearest indicator is farthest. With 3 indicators it tests 18 candidates;
            // with none, the loop is skipped and the first random point is returned. Squared
            // distances suffice, since only their ordering matters.
            Vector2 basePos = world.Camera.CameraCenter();
            Vector2 bestPos = basePos + Funk.RandVector(spawnDistance);
            float bestDist = float.MinValue;
            int count = missionIndicators.Count * 6;
            for (int j = 0; j < count; j++)
            {
                Vector2 testPos = basePos + Funk.RandVector(spawnDistance);
                float dist = float.MaxValue;
                for (int i = 0; i < missionIndicators.Count; i++)
                {
                    float tempDist = Vector2.DistanceSquared(missionIndicators[i].indicator.GetTargetPosition(), testPos);
                    if (tempDist < dist)
                    {
                        dist = tempDist;
                    }
                }
                if (dist > bestDist)
                {
                    bestPos = testPos;
                    bestDist = dist;
                }
            }
            return bestPos;
        }

        public void SpawnAllMissionIndicators()
        {
            // No indicators are placed while the player controls no body, or in the trial version.
            if (world.Player.Control == null) return;

            if (!Main.IsFullVersion)
            {
                return;
            }

            // Adds one for every ready mission without checking for existing indicators, unlike
            // UpdateMissionIndicatorsIfRequired.
            for (int i = 0; i < indicatorMissions.Count; i++)
            {
                if (indicatorMissions[i].MissionReady())
                {
                    AddMissionIndicator(indicatorMissions[i], GetMissionIndicatorPosition(), false);
                }
            }
        }

        public void ClearAllMissionIndicators()
        {
            // Removes each map object before the list is emptied in one call.
            for (int i = missionIndicators.Count - 1; i >= 0; i--)
            {
                PrepForRemoveMissionIndicator(missionIndicators[i]);
            }
            missionIndicators.Clear();
        }

        private bool HasActiveMissionIndicator(Mission mission)
        {
            for (int i = 0; i < missionIndicators.Count; i++)
            {
                if (missionIndicators[i].mission == mission)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Should call anytime the player is changed on the map
        /// </summary>
        public void UpdateMissionIndicatorsIfRequired()
        {
            if (world.Player.Control == null)
            {
                return;
            }

            if (!Main.IsFullVersion)
            {
                return;
            }

            for (int i = 0; i < indicatorMissions.Count; i++)
            {
                if (!HasActiveMission && indicatorMissions[i].MissionReady() && !HasActiveMissionIndicator(indicatorMissions[i]))
                {
                    AddMissionIndicator(indicatorMissions[i], GetMissionIndicatorPosition(), false);
                }
                else if (!indicatorMissions[i].MissionReady() && HasActiveMissionIndicator(indicatorMissions[i]))
                {
                    RemoveMissionIndicator(indicatorMissions[i]);
                }
            }
        }
        #endregion

        #region Mission Object Methods
        public void AddMissionObject(GameObject obj)
        {
            // A duplicate add is ignored; Contains is a linear search.
            if (!missionObjects.Contains(obj))
            {
                obj.missionObject = true;
                missionObjects.Add(obj);
            }
        }

        public void RemoveMissionObject(GameObject obj)
        {
            // Clears the flag only for objects this list holds.
            if (missionObjects.Contains(obj))
            {
                obj.missionObject = false;
                missionObjects.Remove(obj);
            }
        }

        public void ClearAllMissionObjects()
        {
            // Unflags every object before the list is emptied.
            for (int i = 0; i < missionObjects.Count; i++)
            {
                missionObjects[i].missionObject = false;
            }
            missionObjects.Clear();
        }
        #endregion

        #region Simple Indicator's Methods
        public void AddSimpleIndicator(GameObject target, Color color, float scale)
        {
            // At most one target-based indicator per object; a second add is ignored.
            for (int i = 0; i < simpleIndicators.Count; i++)
            {
                if (simpleIndicators[i].target == target)
                {
                    return;
                }
            }

            // Passes IndicatorTargetDestroyed so this list can drop its entry when the target is
            // destroyed.
            Indicator indicator = world.Indicators.AddSimpleIndicator(target,
                color, scale, IndicatorTargetDestroyed);
            SimpleIndicator sInd = new SimpleIndicator(target, indicator);
            simpleIndicators.Add(sInd);
        }

        public void AddSimpleIndicator(Vector2 targetPosition, Color color, float scale)
        {
            // Position-based indicators are not deduplicated; several can sit at one point.
            Indicator indicator = world.Indicators.AddSimpleIndicator(targetPosition,
                color, scale);
            SimpleIndicator sInd = new SimpleIndicator(null, indicator);
            simpleIndicators.Add(sInd);
        }

        public void AddSimpleDistanceIndicator(GameObject target, Color color, float scale, float maxDist)
        {
            // Same one-per-target rule as AddSimpleIndicator; maxDist goes to the indicator
            // system.
            for (int i = 0; i < simpleIndicators.Count; i++)
            {
                if (simpleIndicators[i].target == target)
                {
                    return;
                }
            }

            Indicator indicator = world.Indicators.AddSimpleDistanceIndicator(target,
                color, scale, maxDist, IndicatorTargetDestroyed);
            SimpleIndicator sInd = new SimpleIndicator(target, indicator);
            simpleIndicators.Add(sInd);
        }

        public void AddSimpleDistanceIndicator(Vector2 targetPosition, Color color, float scale, float maxDist)
        {
            // Position-based, with no duplicate check.
            Indicator indicator = world.Indicators.AddSimpleDistanceIndicator(targetPosition,
                color, scale, maxDist);
            SimpleIndicator sInd = new SimpleIndicator(null, indicator);
            simpleIndicators.Add(sInd);
        }

        public void RemoveSimpleIndicator(GameObject target)
        {
            // Stops at the first match, which is the only one since target-based adds are
            // deduplicated.
            for (int i = 0; i < simpleIndicators.Count; i++)
            {
                if (simpleIndicators[i].target == target)
                {
                    simpleIndicators[i].indicator.Remove();
                    simpleIndicators.RemoveAt(i);
                    return;
                }
            }
        }

        public void RemoveSimpleIndicator(Vector2 targetPosition)
        {
            for (int i = simpleIndicators.Count - 1; i >= 0; i--)
            {
                // Removes every position-based indicator within 2 units of the point (squared
                // distance below 4).
                if (simpleIndicators[i].target == null &&
                    Vector2.DistanceSquared(simpleIndicators[i].indicator.GetTargetPosition(), targetPosition) < 4f)
                {
                    simpleIndicators[i].indicator.Remove();
                    simpleIndicators.RemoveAt(i);
                }
            }
        }

        private void IndicatorTargetDestroyed(GameObject target, Indicator indicator)
        {
            // Drops only this list's entry; the indicator object itself is left to the indicator
            // system.
            for (int i = 0; i < simpleIndicators.Count; i++)
            {
                if (simpleIndicators[i].target == target)
                {
                    simpleIndicators.RemoveAt(i);
                    return;
                }
            }
        }
          
        public void ClearAllSimpleIndicators()
        {
            // Removes each map indicator before the list is emptied.
            for (int i = 0; i < simpleIndicators.Count; i++)
            {
                simpleIndicators[i].indicator.Remove();
            }
            simpleIndicators.Clear();
        }
        #endregion

        #region Simple Bounding Areas
        public void AddBoundingArea(GameObject target, Color color, float radius)
        {
            // At most one area per target object; a second add is ignored.
            for (int i = 0; i < boundingAreas.Count; i++)
            {
                if (boundingAreas[i].target == target)
                {
                    return;
                }
            }

            BoundingArea area = world.BoundingAreas.AddBoundingArea(target, color, radius);
            SimpleBoundingArea sArea = new SimpleBoundingArea(target, area);
            boundingAreas.Add(sArea);
        }

        public void AddBoundingArea(Vector2 targetPosition, Color color, float radius)
        {
            // Position-based areas are not deduplicated.
            BoundingArea area = world.BoundingAreas.AddBoundingArea(targetPosition, color, radius);
            SimpleBoundingArea sArea = new SimpleBoundingArea(null, area);
            boundingAreas.Add(sArea);
        }

        public void RemoveBoundingArea(GameObject target)
        {
            // Removes the first area for this target, which is the only one.
            for (int i = 0; i < boundingAreas.Count; i++)
            {
                if (boundingAreas[i].target == target)
                {
                    boundingAreas[i].area.Remove();
                    boundingAreas.RemoveAt(i);
                    return;
                }
            }
        }

        public void RemoveBoundingArea(Vector2 targetPosition)
        {
            for (int i = boundingAreas.Count - 1; i >= 0; i--)
            {
                // Removes every position-based area whose target lies within about 3.16 units
                // (squared distance below 10).
                if (boundingAreas[i].target == null &&
                    Vector2.DistanceSquared(boundingAreas[i].area.GetTargetPosition(), targetPosition) < 10f)
                {
                    boundingAreas[i].area.Remove();
                    boundingAreas.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Drops the first entry for the target without removing the area object itself.
        /// </summary>
        private void BoundingAreaTargetDestroyed(GameObject target, Indicator indicator)
        {
            for (int i = 0; i < boundingAreas.Count; i++)
            {
                if (boundingAreas[i].target == target)
                {
                    boundingAreas.RemoveAt(i);
                    return;
                }
            }
        }
        
        public void ClearAllBoundingAreas()
        {
            // Removes each area object before the list is emptied.
            for (int i = 0; i < boundingAreas.Count; i++)
            {
                boundingAreas[i].area.Remove();
            }
            boundingAreas.Clear();
        }
        #endregion

        #region Manipulation Methods
        public void AddQuarantine(QuarantineType type, Vector2 location, float buffer)
        {
            // Forwarded to the world's seeding system; buffer goes through unchanged.
            world.God.Seeds.AddQuarantine(type, location, buffer);
        }

        public void ClearAllQuarantine()
        {
            world.God.Seeds.ClearQuarantines();
        }
        #endregion

        #region Xenos Fleet Methods
        public void SpawnXenosFleet(int indicatorAmount, MonitorEvent eventOnAllDead, int strikerCount, int capitalCount, int heavyCount, Vector2 spawnLocation, float spawnRadius)
        {
            // Ignored while a fleet is active. Each ship is placed at a random offset within
            // spawnRadius of spawnLocation, and SpawnXenosShip may skip some, so the fleet can be
            // smaller than requested.
            if (xenosFleetActive) return;
            
            xenosFleetActive = true;
            this.eventOnAllDead = eventOnAllDead;
            this.indicatorAmount = indicatorAmount;
            //Create Ships
            for (int i = 0; i < strikerCount; i++)
            {
                Vector2 spawnLoc = spawnLocation + Funk.RandVector(spawnRadius);
                SpawnXenosShip(ShipType.Striker, spawnLoc);
            }
            for (int i = 0; i < capitalCount; i++)
            {
                Vector2 spawnLoc = spawnLocation + Funk.RandVector(spawnRadius);
                SpawnXenosShip(ShipType.Capital, spawnLoc);
            }
            for (int i = 0; i < heavyCount; i++)
            {
                Vector2 spawnLoc = spawnLocation + Funk.RandVector(spawnRadius);
                SpawnXenosShip(ShipType.Heavy, spawnLoc);
            }
        }

        public void SpawnXenosFleet(int indicatorAmount, MonitorEvent eventOnAllDead, int strikerCount, int capitalCount, int heavyCount)
        {
            if (xenosFleetActive) return;

            xenosFleetActive = true;
            this.eventOnAllDead = eventOnAllDead;
            this.indicatorAmount = indicatorAmount;
            //Create Ships
            Vector2 playerPos = SafePlayerPosition();
            for (int i = 0; i < strikerCount; i++)
            {
                Vector2 spawnLoc = world.Camera.BeyondScreen(playerPos, Funk.RandAngle(),
                    Funk.RandFloat(100, 300));
                SpawnXenosShip(ShipType.Striker, spawnLoc);
            }
            for (int i = 0; i < capitalCount; i++)
            {
                Vector2 spawnLoc = world.Camera.BeyondScreen(playerPos, Funk.RandAngle(),
                    Funk.RandFloat(100, 300));
                SpawnXenosShip(ShipType.Capital, spawnLoc);
            }
            for (int i = 0; i < heavyCount; i++)
            {
                Vector2 spawnLoc = world.Camera.BeyondScreen(playerPos, Funk.RandAngle(),
                    Funk.RandFloat(100, 300));
                SpawnXenosShip(ShipType.Heavy, spawnLoc);
            }
        }

        private void SpawnXenosShip(ShipType shipType, Vector2 spawnLocation)
        {
            // Ships never appear within 30 units of the visible screen, and each type is skipped
            // when its creation limit is reached; a skipped ship is simply not created.
            if (world.Camera.OnScreen(spawnLocation, 30f)) return;

            Ship ship;
            switch (shipType)
            {
                case ShipType.Striker:
                    if (!world.God.Create.CanCreateShip<Striker>(world.strikers)) return;
                    ship = Striker.NewStriker(world.strikers, spawnLocation);
                    break;
                case ShipType.Capital:
                    if (!world.God.Create.CanCreateShip<Capital>(world.capitals)) return;
                    ship = Capital.NewCapital(world.capitals, spawnLocation);
                    break;
                case ShipType.Heavy:
                    if (!world.God.Create.CanCreateShip<Heavy>(world.heavys)) return;
                    ship = Heavy.NewHeavy(world.heavys, spawnLocation);
                    break;
                default:
                    throw new Exception("Trying to spawn not compatible xenos fleet ship: " + shipType);
            }
            ship.targetPosition = SafePlayerPosition();
            ship.homePosition = SafePlayerPosition();
            // Ships start aimed at the player; Update keeps re-aiming them while the fleet is
            // active.
            ship.maxRange = 1080f;
            xenosFleetShips.Add(ship);
            // The ship was just appended, so its index is its slot and becomes the destroy
            // monitor's eventID.
            MonitorDestruction(xenosFleetShips.IndexOf(ship), XenosFleetShipDestroyed, ship);

            AddMissionObject(ship);
            return;
        }

        private void XenosFleetShipDestroyed(int shipID)
        {
            // Nulling instead of removing keeps every other ship's slot equal to its eventID.
            xenosFleetShips[shipID] = null;

            int xenActiveCount = XenosTotalActiveShips();
            if (xenActiveCount == 0)
            {
                //They all dead
                MonitorEvent invoke = eventOnAllDead;
                ClearXenosFleet();
                if (invoke != null)
                {
                    invoke(0);
                }
            }
            else if (xenActiveCount == indicatorAmount)
            {
                //Enough dead that we create indicators for remainder
                for (int i = 0; i < xenosFleetShips.Count; i++)
                {
                    if (xenosFleetShips[i] == null) continue;

                    AddSimpleIndicator(xenosFleetShips[i], Color.White, 0.5f);
                }
            }
        }

        private int XenosTotalActiveShips()
        {
            // Counts non-null slots, that is, ships not yet reported destroyed.
            int count = 0;
            for (int n = 0; n < xenosFleetShips.Count; n++)
            {
                if (xenosFleetShips[n] != null)
                {
                    count++;
                }
            }
            return count;
        }

        public void ClearXenosFleet()
        {
            // Resets the fleet state and empties the list; the ships themselves are not removed
            // from the world.
            xenosFleetActive = false;
            eventOnAllDead = null;
            xenosFleetShips.Clear();
        }
        #endregion

        #region System Handling Methods
        /// <summary>
        /// Returns the player control position or the camera center if there is no control position
        /// </summary>
        /// <returns></returns>
        public Vector2 SafePlayerPosition()
        {
            // Lets fleet and spawn code work while the player controls no body.
            if (world.Player.Control != null)
            {
                return world.Player.Control.position;
            }
            else
            {
                return world.Camera.CameraCenter();
            }
        }

        /// <summary>
        /// Sets player ships to ignore the system and not get pissed off
        /// because it was scared off
        /// </summary>
        /// <param name="system"></param>
        public void SetPlayerShipsIgnoreSystem(Body system)
        {
            // A planet player sets the ignore on its own life; a star or multi-star player sets it
            // on each planet moon's life; any other body type does nothing.
            if (world.Player.isType(BodyType.Planet))
            {
                (world.Player.Control as Planet).life.SetIgnoresSystem(system);
            }
            else if (world.Player.isType(BodyType.Star) || world.Player.isType(BodyType.MultiStar))
            {
                for (int i = 0; i < world.Player.Control.moonOrbits.Count; i++)
                {
                    if (world.Player.Control.moonOrbits[i].moon.bodyType == BodyType.Planet)
                    {
                        (world.Player.Control.moonOrbits[i].moon as Planet).life.SetIgnoresSystem(system);
                    }
                }
            }
        }

        /// <summary>
        /// Clears all ship ignore systems
        /// </summary>
        public void ClearPlayerShipsIgnore()
        {
            // Mirrors SetPlayerShipsIgnoreSystem, clearing the same set of lives.
            if (world.Player.isType(BodyType.Planet))
            {
                (world.Player.Control as Planet).life.ClearShipIgnores();
            }
            else if (world.Player.isType(BodyType.Star) || world.Player.isType(BodyType.MultiStar))
            {
                for (int i = 0; i < world.Player.Control.moonOrbits.Count; i++)
                {
                    if (world.Player.Control.moonOrbits[i].moon.bodyType == BodyType.Planet)
                    {
                        (world.Player.Control.moonOrbits[i].moon as Planet).life.ClearShipIgnores();
                    }
                }
            }
        }
        #endregion

        #region Drawing
        public void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet)
        {
            // Nothing is drawn while paused, and only the head message is drawn at all.
            if (world.epsilon.isPaused) return;

            if (messages.Count > 0)
            {
                //Gets base drawing position at lower right corner of current viewport
                Vector2 basePos = new Vector2(spriteBatch.GraphicsDevice.Viewport.Bounds.Right, spriteBatch.GraphicsDevice.Viewport.Bounds.Bottom);
                //Remove position of lower right coner from interface background size (1100 x 85)
                basePos -= InterfacePosition;
                // At 1920x1080, InterfacePosition (90, 50) and scale 1 put the panel's top-left at
                // (1920-90-1100, 1080-50-85) = (730, 945).
                basePos -= BackgroundSize * InterfaceScale;
                //Transform matrix to use with spritebatch to base position and use interface scale
                Matrix transform = Matrix.Identity *
                    Matrix.CreateScale(InterfaceScale, InterfaceScale, 0f) *
                    Matrix.CreateTranslation(new Vector3(basePos, 0f));

                // The transform scales the panel's fixed layout by InterfaceScale and then moves
                // it to basePos, so every position below is in unscaled panel units.
                float messageAlpha = messageTransition.Value;
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, transform);

                //Draw the icon
                if (messages[0].entityIconIndex != -1)
                {
                    Rectangle sourceRect = spriteSheet.GetAnimRect(messages[0].entityIconIndex);
                    // The icon widens with the transition, wiping in from the left as the message
                    // fades in and back out as it fades.
                    sourceRect.Width = (int)Math.Ceiling(sourceRect.Width * messageTransition.Value);
                    spriteBatch.Draw(spriteSheet.Texture, new Vector2(13f, 10f), sourceRect,
                        Color.White * messageAlpha * 0.6f, 0f, Vector2.Zero, 1f, SpriteEffects.None, 1f);
                }

                if (!string.IsNullOrEmpty(messages[0].msg))
                {
                    int length = characterCount;
                    if (length > messages[0].msg.Length)
                    {
                        length = messages[0].msg.Length;
                    }
                    // The text is rebuilt each frame from the first characterCount characters,
                    // capped at the message length, producing the typewriter reveal.
                    messageTextBox.TextBuilder.Remove(0, messageTextBox.TextBuilder.Length);
                    messageTextBox.TextBuilder.Append(messages[0].msg, 0, length);
                }
                messageTextBox.Alpha = messageAlpha;
                messageTextBox.Draw(spriteBatch);

                //Draw Information text input text box
                if (messages[0].type == MessageType.PressToContinue)
                {
                    // Squaring the alpha makes the prompt lag the text: at transition 0.5 the
                    // prompt is at 0.25.
                    pressToContinueTextBox.Alpha = messageAlpha * messageAlpha;
                    pressToContinueTextBox.Draw(spriteBatch);
                }
                else if (messages[0].type == MessageType.YesOrNo)
                {
                    yesOrNoTextBox.Alpha = messageAlpha * messageAlpha;
                    yesOrNoTextBox.Draw(spriteBatch);
                }
                spriteBatch.End();
            }
        }
        #endregion
    }
}
