/*
 * Defines the abstract base for every object in the world. It holds shared position, motion, size,
 * mass, sprite and audio emitter state, plus an objectType tag that the helpers check before
 * casting to Body, Planet or Ship. Subclasses supply activation, removal, update, damage and
 * drawing. The comments on Activate and Deactivate expect those methods to set isActive. Helper
 * predicates combine the type tag, the active flag and subclass fields to classify other objects.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using SpriteSheetRuntime;
using Power;

namespace Solar2
{
    /// <summary>
    /// The world reference passed to the constructor is stored once and used by subclasses for
    /// effects, audio and other world services.
    /// </summary>
    public abstract class GameObject : IDrawableObject, IRelativePosition
    {
        protected World world;
        public Vector2 position = Vector2.Zero;
        public Vector2 velocity = Vector2.Zero;
        public float rotation;
        public float radius;
        public float scale = 1f;
        public float mass;
        public SpriteSheetRuntime.Anim anim;

        public AudioEmitter emitter = new AudioEmitter();

        /// <summary>
        /// Must match the runtime type: the helpers cast on this tag alone.
        /// </summary>
        public ObjectType objectType;

        public bool isActive;
        public bool missionObject;

        // PURE VIRTUALS

        public abstract void Activate();              // Derived classes should set isActive = true; here

        public abstract void Deactivate();            // Derived classes should set isActive = false; here

        public abstract void Remove();

        public abstract void Update(float elapsed);

        public abstract void Damage(GameObject obj, float damage, float rotation);

        public abstract void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet);


        // PROVIDED FUNCTIONALITY

        public GameObject(World world)
        {
            this.world = world;
        }

        /// <summary>
        /// Returns the position field unless a subclass overrides it.
        /// </summary>
        public virtual Vector2 Position 
        {
            get 
            {
                return position;
            }
        }

        #region Helpers

        public bool IsAliveLifePlanet(GameObject obj)
        {
            // The && chain makes sure the casts to Body and Planet happen only after the Body tag
            // and planet type have been confirmed.
            return obj.objectType == ObjectType.Body && (obj as Body).bodyType == BodyType.Planet && (obj as Planet).life.isLife && obj.isActive;
        }
        public bool IsAliveShip(GameObject obj)
        {
            return obj.objectType == ObjectType.Ship && (obj as Ship).isActive;
        }
        public bool IsDeadShip(GameObject obj)
        {
            // True for ships that exist but are inactive; any non-ship returns false.
            return obj.objectType == ObjectType.Ship && !(obj as Ship).isActive;
        }
        public bool IsAliveLifeShip(GameObject obj)
        {
            // Counts only active ships that are not nomads.
            return obj.objectType == ObjectType.Ship && obj.isActive && !(obj as Ship).isNomad;
        }
        #endregion

        public virtual void DebugDraw()
        {
            // Debug outline of the collision radius, drawn in the plane at z = 0.
            DebugShapeRenderer.AddBoundingSphere(new BoundingSphere(new Vector3(position, 0), radius), Color.HotPink);
        }
    }
}
