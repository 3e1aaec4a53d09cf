using System.Linq;
using Microsoft.Xna.Framework;
namespace Solar2
{
    /// <summary>Contains an exterior mission's data and functions.</summary>
    public abstract class Mission
    {
        /// <summary>
        /// Display times for timed messages, in the same units as the elapsed value passed to
        /// Update.
        /// </summary>
        public const float MessageTimeStandard = 8.0f;
        public const float MessageTimeLong = 16.0f;
        /// <summary>The world this mission is taking place within.</summary>
        protected World world;
        /// <summary>The API that this mission uses for accessing its functions.</summary>
        protected MissionAPI api;
        /// <summary>The unique identifier of the mission. Used for saving data to disk.</summary>
        protected string identifier;

        /// <summary>
        /// Icon index handed to the indicator system when this mission's map icon is created.
        /// </summary>
        protected int missionIndicator;
        /// <summary>The type of universe body that the player must be to play this mission.</summary>
        protected BodyType requiredPlayerBodyType;
        /// <summary>An array of all missions that must be completed before this one can be played.</summary>
        protected string[] requiredMissionsCompleted;
        /// <summary>Called when a mission has been began. This is called from the API.</summary>
        public abstract void Begin();
        /// <summary>Called when a mission has failed. This is called from the API.</summary>
        public abstract void MissionFail(MissionFailReason reason);
        /// <summary>The unique identifier of the mission. Used for saving data to disk.</summary>
        public string Identifier { get { return identifier; } }
        /// <summary>An integer that indicates where on the map this mission icon should display.</summary>
        public int MissionIndicator { get { return missionIndicator; } }
        /// <summary>Constructs a new mission object.</summary>
        /// <param name="world">The world this mission is taking place within.</param>
        /// <param name="identifier">A unique string to identify this mission.</param>
        /// <param name="requiredPlayerBodyType">The type of universe body that the player must be to play this mission.</param>
        /// <param name="missionIndicator">An integer that indicates where on the map this mission icon should display.</param>
        /// <param name="requiredMissions">An array of all missions that must be completed before this one can be played.</param>
        public Mission(World world, string identifier, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions)
        {
            this.world = world;
            this.identifier = identifier;
            this.missionIndicator = missionIndicator;
            // The API is taken from world.God, so world.God must be set up before any mission is
            // constructed.
            api = world.God.Missions;
            this.requiredPlayerBodyType = requiredPlayerBodyType;
            requiredMissionsCompleted = requiredMissions;
        }
        /// <summary>Determines whether or not a mission is locked or can be played by the player.</summary>
        /// <returns>If a mission can be played.</returns>
        public virtual bool MissionReady()
        {
            // if the player isn't the proper body type, the mission isn't ready
            if (!PlayerIsRequiredType())
                return false;
            // if the mission as already been beaten, this mission is not ready
            if (MissionData.IsCompleted(identifier) || MissionData.IsCheatCompleted(identifier))
                return false;
            // if all required missions have not been completed, this mission is not ready
            if (requiredMissionsCompleted != null)
            {
                // Each prerequisite counts whether it was completed normally or by cheat. A null
                // or empty array means there are no prerequisites.
                for (int i = 0; i < requiredMissionsCompleted.Length; i++)
                {
                    if (!MissionData.IsCompleted(requiredMissionsCompleted[i]) && !MissionData.IsCheatCompleted(requiredMissionsCompleted[i]))
                        return false;
                }
            }
            // if all other checks have been passed the mission is ready
            return true;
        }
        /// <summary>Determines if the player is the required body type for this mission.</summary>
        /// <returns>If the player is of the required body type.</returns>
        protected bool PlayerIsRequiredType()
        {
            // check if the mission requires a star -- no planet allowed
            if (requiredPlayerBodyType == BodyType.Star)
            {
                // A star requirement also accepts a multi-star.
                if (!world.Player.isType(BodyType.Star) && !world.Player.isType(BodyType.MultiStar))
                    return false;
            }
            else if (requiredPlayerBodyType != BodyType.None)
            {
                if (!world.Player.isType(requiredPlayerBodyType))
                    return false;
            }
            // Reached for BodyType.None, which accepts any body, and for any player that passed
            // the type check above.
            return true;
        }
        /// <summary>The scale of the mission icon on the radar where the mission lies.</summary>
        public virtual float GetMissionIconScale() { return 0.6f; }
        /// <summary>The color of the mission icon when it appears on the map.</summary>
        public virtual Color GetMissionIconColor() { return Color.White; }
        /// <summary>The distance from the player's ship that information about the mission will appear.</summary>
        public virtual float GetMissionIconProximityDistance() { return 150.0f; }
        /// <summary>Called per frame.</summary>
        /// <param name="elapsed">The time elapsed since the last frame.</param>
        public virtual void Update(float elapsed) { }
        /// <summary>Called when a mission is aborted, and not finished.</summary>
        public virtual void Reset() { }
        /// <summary>Should be used to abort a mission that the user just did not feel like playing.</summary>
        public virtual void Abort() { MissionFail(MissionFailReason.Abort); }
        /// <summary>Called when the player's ship has been destroyed.</summary>
        public virtual void PlayerDestroyedEvent() { MissionFail(MissionFailReason.PlayerDestroyed); }
        /// <summary>Called when the player's changes control from one ship to another.</summary>
        public virtual void PlayerControlChanged() { MissionFail(MissionFailReason.PlayerControlChange); }
        /// <summary>Called when a collision is taking place in the game world.</summary>
        /// <param name="body1">One of the bodies that collided.</param>
        /// <param name="body2">The second body that collided.</param>
        public virtual void BodyCollisionEvent(Body body1, Body body2) { }
        /// <summary>Called when a ship has achieved orbit of a sattelite moon.</summary>
        /// <param name="parent">The parent body that the moon is orbiting.</param>
        /// <param name="moon">The moon orbit that has been initiated.</param>
        public virtual void OrbitInitiatedEvent(Body parent, Body moon) { }
        /// <summary>Called when a moon orbit terminates.</summary>
        /// <param name="parent">The parent body that the moon is orbiting.</param>
        /// <param name="moon">The moon orbit that has been terminated.</param>
        public virtual void OrbitTerminatedEvent(Body parent, Body moon) { }
        /// <summary>Called when a ship is destroyed by a universe body.</summary>
        /// <param name="nearestBody">The universe body that destroyed the ship.</param>
        /// <param name="shipKilled">The ship that was destroyed.</param>
        public virtual void ShipDestroyedByBodyEvent(Body nearestBody, Ship shipKilled) { }
        /// <summary>Called when a ship is destroyed by a game object.</summary>
        /// <param name="obj">The universe body that destroyed the ship.</param>
        /// <param name="shipKilled">The ship that was destroyed.</param>
        public virtual void ShipDestroyedByObjectEvent(GameObject obj, Ship shipKilled) { }
        /// <summary>Called when anything is sucked into a black hole.</summary>
        /// <param name="blackHole">The black hole sucking things in.</param>
        /// <param name="sucked">The object that is being sucked.</param>
        public virtual void BlackHoleSucked(BlackHole blackHole, GameObject sucked) { }
        /// <summary>The the player absorbs something.</summary>
        /// <param name="absorbed">The universe body that was absorbed.</param>
        public virtual void PlayerAbsorbedSomething(Body absorbed) { }
        /// <summary>Called when a message at the end of a misison is finished.</summary>
        /// <param name="msgID">The message object's id.</param>
        protected void FinalSuccessMessage(int msgID)
        {
            // Matches the MessageEvent signature so it can be given as a message callback and end
            // the mission as a success once the message leaves.
            api.EndMission(true);
        }
        /// <summary>Called when a message at the end of a misison is finished.</summary>
        /// <param name="msgID">The message object's id.</param>
        protected void FinalFailMessage(int msgID)
        {
            // Same as FinalSuccessMessage, but ends the mission as a failure.
            api.EndMission(false);
        }
    }
}
