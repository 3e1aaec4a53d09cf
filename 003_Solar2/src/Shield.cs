/*
 * Tracks a body's shield strength and draws it as up to four spinning layers plus a flash. Damage
 * lowers the strength, possibly below zero down to a floor. Update regenerates it when a world is
 * given, caps it at the maximum, and eases alpha, flash and colour toward their targets. While
 * strength is zero or below, the layers are hidden and Damage reports hits as not absorbed.
 * Crossing back above zero plays a power-up cue and flashes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;
using Power;

namespace Solar2 {
	public class Shield {
		public bool ShieldActive;
		private float shield;
		private float maxShield;
		
		private DynamicGraphic[] shieldGraphics;
		private DynamicGraphic shieldFlash;
		
		public bool HasShield { get { return ShieldActive && shield > 0; } }
		/// <summary>
		/// The ratio is negative while a broken shield recovers, which the alpha and spin code both
		/// rely on.
		/// </summary>
		public float ShieldRatio { get { return shield / maxShield; } }
		public float ShieldValue { get { return shield; } }
		
		// State transitions
		private DynamicEasedFloat shieldAlpha = new DynamicEasedFloat(20);
		private DynamicEasedFloat shieldFlashAlpha = new DynamicEasedFloat(20);
		private EasedColor shieldColor = new EasedColor(1, Ease.quadEaseInOut);
		
		public Shield() {
			shieldGraphics = new DynamicGraphic[4];
			shieldGraphics[0] = new DynamicGraphic((int)GameplaySheet.ai_shield, Funk.RandAngle(), Color.White);
			shieldGraphics[1] = new DynamicGraphic((int)GameplaySheet.ai_shield, Funk.RandAngle(), Color.White);
			shieldGraphics[2] = new DynamicGraphic((int)GameplaySheet.ai_shield, Funk.RandAngle(), Color.White);
			shieldGraphics[3] = new DynamicGraphic((int)GameplaySheet.ai_shield, Funk.RandAngle(), Color.White);
			// Each layer spins at its own base speed, randomised by ±10%, and layers 1 and 3 are
			// mirrored.
			shieldGraphics[0].rotationSpeed = 11.45f * Funk.RandFloat(0.9f, 1.1f);
			shieldGraphics[1].rotationSpeed = -17.12f * Funk.RandFloat(0.9f, 1.1f);
			shieldGraphics[1].SetFlip(SpriteEffects.FlipHorizontally);
			shieldGraphics[2].rotationSpeed = 22.63f * Funk.RandFloat(0.9f, 1.1f);
			shieldGraphics[3].rotationSpeed = -28.69f * Funk.RandFloat(0.9f, 1.1f);
			shieldGraphics[3].SetFlip(SpriteEffects.FlipHorizontally);
			
			shieldFlash = new DynamicGraphic((int)GameplaySheet.ai_shield_flash, 0, Color.White);
			shieldFlash.SetAlpha(0);
			
			shieldColor.AbsoluteValue = Color.White;
		}
		
		public void StartShield(float shield, float maxShield) {
			this.shield = shield;
			this.maxShield = maxShield;
			ShieldActive = true;
		}
		public void SetShield(float shield) {
			this.shield = shield;
		}
		public float GetShield() {
			return shield;
		}
		public void SetColor(Color color) {
			shieldColor.Value = color;
		}
		public void SetMaxShield(float maxShield) {
			this.maxShield = maxShield;
		}
		public void SetFullStrength() {
			// The maximum is the shield at the last XP level: base plus the per-level amount times
			// (levels − 1).
			maxShield = (GameStats.Life_XPLevels.Length - 1) * GameStats.Shield_PerLevel + GameStats.Shield_Base;
			shield = maxShield;
		}
		public void ResetShield() {
			shieldAlpha.AbsoluteValue = 0;
			shieldFlashAlpha.AbsoluteValue = 0;
			ShieldActive = false;
		}
		
		public void Update(float elapsed, Body parent, World world) {
			if (ShieldActive) {
				bool wasNegative = shield < 0;
				if (world != null) {
					// Regeneration scales with maxShield. For example, with maxShield 100 and a
					// rate of 0.1 per second, 10 units return each second.
					shield += maxShield * GameStats.Shield_RecoverPercentPerSecond * elapsed;
				}
				if (wasNegative && shield > 0) {
					// Reactivate shield
					
					if (world != null) {
						world.AudioXACT.PlayBasicCue("shield_powerup", parent.emitter, world.Camera);
					}
					FlashShield(0.7f);
				}
				if (shield > maxShield) {
					shield = maxShield;
				}
			
				// Target alpha runs from 0.5 just above empty to 1 at full strength, and a
				// negative ratio hides the layers.
				shieldAlpha.Value = ShieldRatio < 0 ? 0 : ShieldRatio * 0.5f + 0.5f;
			
				for (int i = 0; i < shieldGraphics.Length; i++) {
					// Spin is 10% of the base speed plus 90% scaled by strength. At half strength
					// a layer turns at 0.55 of its base speed.
					shieldGraphics[i].rotation += (shieldGraphics[i].rotationSpeed * 0.9f * ShieldRatio + shieldGraphics[i].rotationSpeed * 0.1f) * elapsed;
				}
			} else {
				shieldAlpha.Value = 0;
				shieldFlashAlpha.Value = 0;
			}
			
			// Easing runs whether or not the shield is active, so a deactivated shield fades out.
			shieldAlpha.Update(elapsed);
			shieldFlashAlpha.Update(elapsed);
			shieldColor.Update(elapsed);
			
			shieldFlash.SetAlpha(shieldFlashAlpha.Value);
			for (int i = 0; i < shieldGraphics.Length; i++) {
				shieldGraphics[i].SetAlpha(shieldAlpha.Value * 0.8f);
				shieldGraphics[i].SetColor(shieldColor.Value);
			}
		}
		
		/// <summary>
		/// Returns true only when the shield was above zero before this hit, meaning it absorbed
		/// the hit even if it broke. Returns false when the shield is inactive or already down.
		/// </summary>
		public bool Damage(float amount, float rotation, Body parent, World world) {
			//return false breaks shield
			if (!ShieldActive) {
				return false;
			}
			bool wasPositive = shield > 0;
			shield -= amount;
			// Strength cannot fall below −maxShield × Shield_MaxDownPercent, which limits how long
			// regeneration needs to bring it back.
			if (shield < -maxShield * GameStats.Shield_MaxDownPercent) {
				shield = -maxShield * GameStats.Shield_MaxDownPercent;
			}
			if (wasPositive) {
				FlashShield(1f);
				if (shield < 0) {
					// Shield wore out
					if (world != null) {
						world.AudioXACT.PlayBasicCue("shield_powerdown", parent.emitter, world.Camera);
					}
				}
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Sets the flash alpha straight to amount and then its target to 0, so Update eases it
		/// back down from there.
		/// </summary>
		public void FlashShield(float amount) {
			shieldFlashAlpha.AbsoluteValue = amount;
			shieldFlashAlpha.Value = 0;
		}
		
		public void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet, Vector2 localPosition, float localScale) {
			if (shieldFlash.alpha > 0) {
				shieldFlash.Draw(spriteBatch, spritesheet, localPosition, localScale);
			}
			if (shieldAlpha.Value > 0 && shield > 0) {
				float percent = shield / maxShield;
				// The layer count follows strength. Percent 1 gives 3.7 and draws 4 layers, 0.5
				// gives 2.35 and draws 3, and any small positive value draws 2.
				float numShields = percent * 2.7f + 1;
				for (int i = 0; i < numShields; i++) {
					shieldGraphics[i].Draw(spriteBatch, spritesheet, localPosition, localScale);
				}
			}
		}
		
	}
}
