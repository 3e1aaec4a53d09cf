/*
 * Draws an on-screen HUD marker that points from the player's screen position toward a tracked
 * GameObject or a fixed world point. An Activate method picks the type, target, colour and scale,
 * then calls ResetVars to fade the marker in and start a blink. IndicatorManager calls Update each
 * frame with its interface alpha. Update recomputes the screen angle, the world distance to the
 * target and an eased radial offset, which Draw uses to place the marker at centerPos plus a polar
 * offset. Removal has two steps: Remove starts a fade-out at the target's last position, and once
 * alpha is nearly zero ActualRemove returns the indicator to its manager. If a tracked target
 * becomes inactive, the optional callback runs first.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Power;
using SpriteSheetRuntime;

namespace Solar2 {
    /// <summary>
    /// THINGS SHOULD NOT BE ADDING DIRECTLY TO A PLANET!!!
    /// 
    /// any objects that wants to add an indicator to a planet
    /// needs to be validated by the player manager in CheckTarget
    /// 
    /// => fortunately there are only like 3 places where indicators are added to planets
    /// </summary>
    public class Indicator : IDrawableObject {

        /// <summary>
        /// The blink timer uses these: each tick of 0.25 s flips visibility, for 6 ticks.
        /// </summary>
        private const float blinkTime = 0.25f;
        private const int blinkTicks = 6;

        public IndicatorManager manager;
        private enum IndicatorType {
            None, Simple, Mission, BlackHole, SimpleDistance
        }

        // callbacks
        private IndicatorTargetDestroyed targetDestroyedCallback;
        
        private GameObject target;
        private Vector2 targetPosition = Vector2.Zero;
        private float scale = 1;
        private Color color = Color.White;
        private float rotation;

        private float arrowMaxDist = 15000;
        private Vector2 latestPlayerPos;
        private Vector2 centerPos;

        /// <summary>
        /// The on-screen distance from centerPos at which the marker is drawn, eased toward either
        /// the target's screen distance or the minimap radius.
        /// </summary>
        private DynamicEasedFloat actualIndicatorDistance = new DynamicEasedFloat(10);
        private float interfaceTargetDistance;

        /// <summary>
        /// This fade multiplies every drawn alpha; Remove eases it to 0, and ActualRemove runs once
        /// it falls below 0.01.
        /// </summary>
        private EasedFloat alpha = new EasedFloat(0.5f, Ease.quadEaseIn);
        private bool isVisible;
        private bool isRemoving;
        private float interfaceAlpha = 1f;

        private Timer blinkTimer = new Timer(blinkTime, blinkTicks);
        private IndicatorType type;

        public float Distance;

        private int iconAnimIndex = -1;

        public Indicator(IndicatorManager manager) {
            this.manager = manager;
        }

        #region Activation
        public void ActivateSimple(GameObject target, Color color, float scale, IndicatorTargetDestroyed targetDestroyedCallback) {
            type = IndicatorType.Simple;
            SetTarget(target, targetDestroyedCallback);
            this.color = color;
            this.scale = scale;
            ResetVars();
        }

        public void ActivateSimple(Vector2 targetPosition, Color color, float scale) {
            type = IndicatorType.Simple;
            SetTarget(targetPosition);
            this.color = color;
            this.scale = scale;
            ResetVars();
        }

        public void ActivateMission(GameObject target, Color color, float scale, int iconAnimIndex, IndicatorTargetDestroyed targetDestroyedCallback) {
            type = IndicatorType.Mission;
            this.iconAnimIndex = iconAnimIndex;
            SetTarget(target, targetDestroyedCallback);
            this.color = color;
            this.scale = scale;
            arrowMaxDist = 15000f;
            ResetVars();
            // This runs after ResetVars, which started a blink, so mission markers replace it with
            // a zero timer and appear steadily.
            ForceTicks(false);
        }

        public void ActivateMission(Vector2 targetPosition, Color color, float scale, int iconAnimIndex) {
            type = IndicatorType.Mission;
            this.iconAnimIndex = iconAnimIndex;
            SetTarget(targetPosition);
            this.color = color;
            this.scale = scale;
            arrowMaxDist = 15000f;
            ResetVars();
            ForceTicks(false);
        }

        public void ActivateBlackHole(GameObject target) {
            type = IndicatorType.BlackHole;
            SetTarget(target, null);
            scale = 0.6f;
            color = Color.Red;
            // Black hole markers use a 5000 arrow range instead of 15000, so their arrows spread
            // at shorter distances.
            arrowMaxDist = 5000f;
            ResetVars();
        }

        public void ActivateSimpleDistance(GameObject target, Color color, float scale, float arrowMaxDist, IndicatorTargetDestroyed targetDestroyedCallback) {
            type = IndicatorType.SimpleDistance;
            SetTarget(target, targetDestroyedCallback);
            this.color = color;
            this.scale = scale;
            this.arrowMaxDist = arrowMaxDist;
            ResetVars();
        }

        public void ActivateSimpleDistance(Vector2 targetPosition, Color color, float scale, float arrowMaxDist) {
            type = IndicatorType.SimpleDistance;
            SetTarget(targetPosition);
            this.color = color;
            this.scale = scale;
            this.arrowMaxDist = arrowMaxDist;
            ResetVars();
        }

        public void ForceTicks(bool doTicks) {
            if (doTicks) {
                blinkTimer.Reset(blinkTime, blinkTicks);
            } else {
                // Whatever the timer state, isVisible is set true below, so the marker is never
                // left hidden by an earlier blink.
                blinkTimer.Reset(0, 0);   
            }
            isVisible = true;
        }

        private void ResetVars() {
            
            // float.MaxValue stands in for 'not measured yet' until the first Update computes the
            // real distance.
            Distance = float.MaxValue;
            isRemoving = false;
            // The fade starts from 0 and eases toward 1.
            alpha.AbsoluteValue = 0;
            alpha.Value = 1;
            actualIndicatorDistance.AbsoluteValue = 0;
            // This seeds the player position from the camera centre, so Update can place the
            // marker even before a controlled body exists.
            latestPlayerPos = manager.world.Camera.CameraCenter();
            ForceTicks(true);
        }

        public void SetTarget(GameObject target, IndicatorTargetDestroyed targetDestroyedCallback) {
            this.target = target;
            this.targetDestroyedCallback = targetDestroyedCallback;
            // Targeting an object clears the fixed position, and the other overload clears the
            // object, so GetTargetPosition reads exactly one of them.
            targetPosition = Vector2.Zero;
        }

        public void SetTarget(Vector2 targetPosition) {
            target = null;
            targetDestroyedCallback = null;
            this.targetPosition = targetPosition;
        }
        #endregion

        public bool HasTarget() {
            return target != null;
        }

        public Vector2 GetTargetPosition() {
            if (target == null) {
                return targetPosition;
            }
            return target.position;
        }

        /// <summary>
        /// mimic a fade away event
        /// </summary>
        public void Remove() {
            if (isRemoving) {
                return;
            }
            // The last position is kept so the fade-out stays where the target was after the
            // reference is dropped.
            if (target != null) {
                targetPosition = target.position;
            }
            target = null;
            targetDestroyedCallback = null;
            isRemoving = true;
            // Setting the eased target to 0 starts the fade; Update finishes removal later.
            alpha.Value = 0;
        }

        private void ActualRemove() {
            manager.ReturnObject(this);
        }

        #region Update Draw Etc
        public void Update(float elapsed, float interfaceAlpha) {
            this.interfaceAlpha = interfaceAlpha;

            // if target dead, remove
            if (target != null && !target.isActive) {
                if (targetDestroyedCallback != null) {
                    targetDestroyedCallback(target, this);
                }
                Remove();
                return;
            }

            alpha.Update(elapsed);
            actualIndicatorDistance.Update(elapsed);

            // blinker
            if (blinkTimer.Update(elapsed)) {
                isVisible = !isVisible;
            }

            // check
            if (isRemoving && alpha.Value < 0.01f) {
                ActualRemove();
            }

            // If the player has no controlled body, the last known position is kept.
            if (manager.world.Player.Control != null) {
                latestPlayerPos = manager.world.Player.Control.position;
            }

            // The angle comes from screen-space positions and Distance from world-space positions,
            // so on-screen direction and real range are measured separately.
            centerPos = manager.world.Camera.ToScreen(latestPlayerPos);

            Vector2 diff;
            diff = Vector2.Subtract(manager.world.Camera.ToScreen(GetTargetPosition()), centerPos);
            interfaceTargetDistance = diff.Length();
            rotation = (float) Math.Atan2(diff.Y, diff.X);

            diff = Vector2.Subtract(GetTargetPosition(), latestPlayerPos);
            Distance = diff.Length();
            
            // This cap is the radial offset used while the target is off screen.
            float maxScreenRadius = 190 * WorldCamera.ZoomFactor; // roughly the radius of the zoomed in minimap.
            // visible on screen? goes down to 100
            if (manager.world.Camera.OnScreen(GetTargetPosition(), -120)) {
                actualIndicatorDistance.Value = interfaceTargetDistance - 100;
            } else {
                actualIndicatorDistance.Value = maxScreenRadius;
            }

            // now transitioning away very close, fade away
            if (!isRemoving) {
                // Simple markers fade out when the eased offset drops below 100, that is, when the
                // target is within about 200 screen units. They fade back in past 100; the
                // AbsoluteValue checks avoid resetting an ease that is already heading there.
                if (type == IndicatorType.Simple || type == IndicatorType.SimpleDistance) {
                    if (actualIndicatorDistance.Value < 100 && alpha.AbsoluteValue != 0) {
                        alpha.Value = 0;
                        return;
                    } else if (actualIndicatorDistance.Value >= 100 && alpha.AbsoluteValue != 1) {
                        alpha.Value = 1;
                    }
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet) {
            // Nothing is drawn while the game is paused, even though Update keeps running.
            if (manager.world.epsilon.isPaused) {
                return;
            }
            if (!isVisible) {
                return;
            }

            float drawScale = scale * IndicatorManager.InterfaceScale;
            // rotation and actualIndicatorDistance both come from the latest Update.
            Vector2 pos = centerPos + Funk.Polar(rotation, actualIndicatorDistance.Value);
            bool addArrows = false;
            float arrowsStartDist = 500f;
            float arrowAlpha = 1;

            switch (type) {
                case IndicatorType.Mission:
                    // The ring uses 0.4 of the combined fade; the icon below multiplies that by
                    // 2.5, so at full fade it draws at alpha 1.0.
                    float checkMarkAlpha = 0.4f * alpha.Value * interfaceAlpha;
                    arrowAlpha = checkMarkAlpha;
                    addArrows = true;
                    Anim checkAnim = spritesheet.GetAnim((int)MenuSheet.indicator_ball);
                    Anim iconAnim = spritesheet.GetAnim(iconAnimIndex);
                    spriteBatch.Draw(spritesheet.Texture, pos, checkAnim.GetRectangle(), color * checkMarkAlpha, 0, checkAnim.GetOrigin(), drawScale * 0.6f, 0, 1);
                    spriteBatch.Draw(spritesheet.Texture, pos, iconAnim.GetRectangle(), color * checkMarkAlpha * 2.5f, 0, iconAnim.GetOrigin(), drawScale * 0.5f, 0, 1);
                    break;
                case IndicatorType.BlackHole:
                    checkMarkAlpha = 0.6f * alpha.Value * interfaceAlpha;
                    arrowAlpha = checkMarkAlpha;
                    addArrows = true;
                    Anim checkAnim2 = spritesheet.GetAnim((int)MenuSheet.indicator_blackhole);
                    spriteBatch.Draw(spritesheet.Texture, pos, checkAnim2.GetRectangle(), Color.White * checkMarkAlpha, 0, checkAnim2.GetOrigin(), drawScale * 0.6f, 0, 1);
                    break;
                case IndicatorType.Simple:
                    float indicatorAlpha = 0.4f * alpha.Value * interfaceAlpha;
                    Anim indAnim = spritesheet.GetAnim((int)MenuSheet.indicator_simple);
                    spriteBatch.Draw(spritesheet.Texture, pos, indAnim.GetRectangle(), color * indicatorAlpha, rotation + MathHelper.PiOver2, indAnim.GetOrigin(), drawScale, 0, 1);
                    break;
                case IndicatorType.SimpleDistance:
                    indicatorAlpha = 0.4f * alpha.Value * interfaceAlpha;
                    // SimpleDistance draws only the two arrows, with no centre sprite.
                    arrowAlpha = indicatorAlpha;
                    addArrows = true;
                    break;
            }
            if (addArrows) {
                Anim arrow = spritesheet.GetAnim((int)MenuSheet.indicator_arrow);
                // The arrows move apart with distance. For example, Distance 8000 with
                // arrowMaxDist 15000 gives (7500 / 15000) × 8 = 4, so each arrow sits 4 units from
                // pos. Beyond 15500 the offset caps at 8, and very near the player it bottoms out
                // at −0.4, which swaps the arrows slightly.
                float distLerp = MathHelper.Clamp((Distance - (arrowsStartDist)) / (arrowMaxDist), -0.05f, 1) * 8;
                Vector2 arrow1vec = new Vector2(0, distLerp);
                Funk.RotateVector(ref arrow1vec, rotation);
                Vector2 arrow2vec = new Vector2(0, -distLerp);
                Funk.RotateVector(ref arrow2vec, rotation);
                Rectangle r = arrow.GetRectangle();
                spriteBatch.Draw(spritesheet.Texture, pos + arrow1vec, r, color * arrowAlpha, rotation + MathHelper.PiOver2, arrow.GetOrigin(), drawScale * 0.4f, 0, 1);
                // The second arrow is flipped vertically, and its origin is flipped to match so it
                // stays on the opposite side of pos.
                spriteBatch.Draw(spritesheet.Texture, pos + arrow2vec, r, color * arrowAlpha, rotation + MathHelper.PiOver2, Funk.FlippedOrigin(SpriteEffects.FlipVertically, arrow.GetOrigin(), r), drawScale * 0.4f, SpriteEffects.FlipVertically, 1);
            }
        }
        #endregion
    }
}
