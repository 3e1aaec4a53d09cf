/*
 * Owns and pools the Indicator objects, builds each kind of indicator through an Add method and
 * drives them every frame. The constructor fills the pool with 30 indicators, and GetFromPool adds
 * ten more whenever it runs dry. Update eases a shared transition value and passes it to every
 * live indicator as its interface alpha, so Toggle fades all indicators in or out together. Draw
 * wraps the base container's drawing in its own SpriteBatch pass, because indicator positions are
 * already in screen space.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Power;
using Microsoft.Xna.Framework.Input;

namespace Solar2 {
    public class IndicatorManager : PooledDepthContainer<Indicator> {

        public static float InterfaceScale = 1f;

        public World world;
        
        private bool isVisible;

        private EasedFloat transition = new EasedFloat(0.2f, Ease.quadEaseOut);
        private Vector2 interfaceCenterPos = Vector2.Zero;
        private Vector2 latestPlayerPos = Vector2.Zero;
        
        public IndicatorManager(World world) {
            this.world = world;

            // 30 indicators are created up front; each keeps a reference to this manager so it can
            // reach the world and return itself.
            Indicator[] indic = new Indicator[30];
            for (int i = 0; i < indic.Length; i++) {
                indic[i] = new Indicator(this);
            }
            FillPool(indic);
            // With both values at 0, indicators draw at zero interface alpha until the first
            // Toggle.
            transition.AbsoluteValue = 0;
            transition.Value = 0;
        }

        /// <summary>
        /// Viewports of at least 1280×720 keep indicators at full scale; smaller ones shrink them
        /// by the camera zoom factor.
        /// </summary>
        public static void SetViewport(Viewport viewport) {
            if (viewport.Width >= 1280 && viewport.Height >= 720) {
                InterfaceScale = 1;
            } else {
                InterfaceScale = WorldCamera.ZoomFactor;
            }
        }

        /// <summary>
        /// only used by player
        /// </summary>
        public void Toggle() {
            // Each branch snaps the start value and eases to the other end over 0.2 s, so a toggle
            // always runs a full fade.
            if (isVisible) {
                isVisible = false;
                transition.AbsoluteValue = 1;
                transition.Value = 0;
            } else {
                isVisible = true;
                transition.AbsoluteValue = 0;
                transition.Value = 1;
            }
        }

        public void Update(float elapsed) {
            transition.Update(elapsed);
            
            if (world.Player.Control != null) {
                latestPlayerPos = world.Player.Control.position;
            }
            interfaceCenterPos = world.Camera.ToScreen(latestPlayerPos);


            // Going from the end keeps the loop index valid if an indicator returns itself to the
            // pool during its Update.
            for (int i = objects.Count - 1; i >= 0; i--) {
                objects[i].Update(elapsed, transition.Value);
            }
        }
        
        public Indicator AddSimpleIndicator(GameObject target, Color color, float scale, IndicatorTargetDestroyed targetDestroyedCallback) {
            Indicator newInd = GetFromPool();
            newInd.ActivateSimple(target, color, scale, targetDestroyedCallback);
            return newInd;
        }

        public Indicator AddSimpleIndicator(Vector2 targetPosition, Color color, float scale) {
            Indicator newInd = GetFromPool();
            newInd.ActivateSimple(targetPosition, color, scale);
            return newInd;
        }

        public Indicator AddMissionIndicator(GameObject target, Color color, float scale, int missionIconAnimIndex, IndicatorTargetDestroyed targetDestroyedCallback) {
            Indicator newInd = GetFromPool();
            newInd.ActivateMission(target, color, scale, missionIconAnimIndex, targetDestroyedCallback);
            return newInd;
        }

        public Indicator AddMissionIndicator(Vector2 targetPosition, Color color, float scale, int missionIconAnimIndex) {
            Indicator newInd = GetFromPool();
            newInd.ActivateMission(targetPosition, color, scale, missionIconAnimIndex);
            return newInd;
        }

        public Indicator AddBlackHoleIndicator(GameObject target) {
            Indicator newInd = GetFromPool();
            newInd.ActivateBlackHole(target);
            return newInd;
        }

        public Indicator AddSimpleDistanceIndicator(GameObject target, Color color, float scale, float arrowMaxDist, IndicatorTargetDestroyed targetDestroyedCallback) {
            Indicator newInd = GetFromPool();
            newInd.ActivateSimpleDistance(target, color, scale, arrowMaxDist, targetDestroyedCallback);
            return newInd;
        }

        public Indicator AddSimpleDistanceIndicator(Vector2 targetPosition, Color color, float scale, float arrowMaxDist) {
            Indicator newInd = GetFromPool();
            newInd.ActivateSimpleDistance(targetPosition, color, scale, arrowMaxDist);
            return newInd;
        }

        #region Object Stuff
        /// <summary>
        /// Growth happens in steps of ten, so callers never get an empty result.
        /// </summary>
        private Indicator GetFromPool() {
            if (IsPoolEmpty()) {
                for (int i = 0; i < 10; i++) {
                    AddToPool(new Indicator(this));
                }
            }
            return GetNewObject();
        }
        #endregion

        public override void Draw(SpriteBatch spriteBatch, SpriteSheetRuntime.SpriteSheet spriteSheet) {
            // An identity matrix means no camera transform, since indicators already hold screen
            // coordinates.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, Matrix.Identity);
            base.Draw(spriteBatch, spriteSheet);
            spriteBatch.End();
        }
    }
}
