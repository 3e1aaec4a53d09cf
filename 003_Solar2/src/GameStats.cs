/*
 * Holds the game's tuning numbers in one static table. Constants cover gravity, life evolution,
 * shields and each ship kind, and a set of AdjustableFloat factors can be changed at run time. The
 * ship stats come in Base and Factor pairs; Turret.UpdateComposition, for one, combines its pair
 * as x * Factor + Base. The adjustable factors are handled as a group: IsDefaultGod reports
 * whether all seven and two World settings are at their defaults, and DefaultPhysics resets the
 * seven. SetDefaultOverridePhysics passes each one's default into SetOverride, and TotalShips
 * picks a ship cap from the extra-ships factor.
 */
using Microsoft.Xna.Framework;

using Power;

namespace Solar2 {
	public static class GameStats {
		//Universal
		public const float Grav_Dist = 9000000;
		public const float Grav_Constant = 80;

		//Life
		public const float Life_TendencyReaction = 0.8f;

		//Life - Build Times
		public readonly static float[] Life_XPLevels = new float[] { 2, 4, 6, 8 };
		/// <summary>
		/// Both slot tables hold five entries, one more than Life_XPLevels, so indexes 0 through 4
		/// are valid and any index past 4 throws.
		/// </summary>
		public readonly static int[] Life_ShipSlotsOnLevel = new int[] { 2, 3, 4, 5, 6 };
		public readonly static int[] Life_TurretSlotsOnLevel = new int[] { 2, 2, 3, 3, 4 };
		public const float Life_Striker_BuildTime = 3f;
		public const float Life_Capital_BuildTime = 5f;
		public const float Life_Heavy_BuildTime = 5f;
		public const float Life_Aura_BuildTime = 5f;
		public const float Life_Turret_BuildTime = 4f;

		//Life - General
		public const float Life_MaxEvolutionDownTime = 4f;
		public const float Life_TotalEvolutionTime = 25f;
		public const float Life_XPPerShipDestroyed = 1f;
		public const float Life_XPPerPlanetDamage = 0.05f;
		public const int Life_MaxShips = 6;
		public const int Life_MaxTurrets = 4;

		//Shield
		public const float Shield_MaxDownPercent = 0.15f;
		public const float Shield_RecoverPercentPerSecond = 0.02f;
		public const float Shield_PerLevel = 15;
		public const float Shield_Base = 20;
		public const float Shield_StarPerPhase = 20;
		public const float Shield_StarMinPhase = 6;
		public const float Shield_MultiplierFactor = 1f;

		//Ship - Attack
		public const float Turret_AttackPerSecond_Base = 1.4f;
		public const float Turret_AttackPerSecond_Factor = 3f;
		public const float Turret_AttackSpeed_Base = 0.3f;
		public const float Turret_AttackSpeed_Factor = -0.3f;
		public const float Turret_SightRange_Base = 300f;
		public const float Turret_SightRange_Factor = 100f;

		public const float Striker_AttackPerSecond_Base = 1.7f;
		public const float Striker_AttackPerSecond_Factor = 1f;
		public const float Striker_AttackSpeed_Base = 1f;
		public const float Striker_AttackSpeed_Factor = -0.4f;
		public const float Striker_Thrust_Base = 260f;
		public const float Striker_Thrust_Factor = 80f;
		public const float Striker_RotationEase = 16f;
		public const float Striker_AvoidEase = 6f;
		public const float Striker_Health_Base = 8f;
		public const float Striker_Health_Factor = 6f;
		public const float Striker_AttackRange = 200f;
		public const float Striker_SightRange = 600f;

		public const float Capital_AttackPerSecond_Base = 0.9f;
		public const float Capital_AttackPerSecond_Factor = 0.7f;
		public const float Capital_AttackSpeed_Base = 4f;
		public const float Capital_AttackSpeed_Factor = 0f;
		public const float Capital_Thrust_Base = 220f;
		public const float Capital_Thrust_Factor = 80f;
		public const float Capital_RotationEase = 18f;
		public const float Capital_AvoidEase = 8f;
		public const float Capital_Health_Base = 12f;
		public const float Capital_Health_Factor = 8f;
		public const float Capital_AttackRange = 350f;
		public const float Capital_SightRange = 600f;
		public const float Capital_AvoidBodyRange = 80;
		public const float Capital_MoveProxRange = 120;

		public const float Heavy_AttackPerSecond_Base = 7f;
		public const float Heavy_AttackPerSecond_Factor = 2f;
		public const float Heavy_AttackSpeed_Base = 0.3f;
		public const float Heavy_AttackSpeed_Factor = -0.1f;
		public const float Heavy_Thrust_Base = 180f;
		public const float Heavy_Thrust_Factor = 80f;
		public const float Heavy_RotationEase = 20f;
		public const float Heavy_AvoidEase = 10f;
		public const float Heavy_Health_Base = 20f;
		public const float Heavy_Health_Factor = 10f;
		public const float Heavy_AttackRange = 200f;
		public const float Heavy_SightRange = 600f;
		public const float Heavy_AvoidBodyRange = 80;
		public const float Heavy_MoveProxRange = 120;

		public const float Aura_AttackPerSecond_Base = 2f;
		public const float Aura_AttackPerSecond_Factor = 1f;
		public const float Aura_AttackSpeed_Base = 1f;
		public const float Aura_AttackSpeed_Factor = 0.5f;
		public const float Aura_Thrust_Base = 200f;
		public const float Aura_Thrust_Factor = 80f;
		public const float Aura_RotationEase = 16f;
		public const float Aura_AvoidEase = 8f;
		public const float Aura_Health_Base = 10f;
		public const float Aura_Health_Factor = 6f;
		public const float Aura_AttackRange = 250f;
		public const float Aura_SightRange = 600f;

		//Ship - General
		public const float Ship_AvoidBodyRange = 60f;
		public const float Ship_MaxRange = 1800;
		public const float Ship_MoveProxRange = 100f;

		//Ship Colors
		public readonly static SpecialAsteroidContainer Ship_NomadComposition = new SpecialAsteroidContainer();
		public readonly static Color Ship_NomadColor = Color.White;
		public readonly static Color Ship_FriendlyColor = Color.Green;
		public readonly static Color Ship_EnemyColor = Color.Red;

		//Physics
		public const float Physics_ShipToShipMaxDistSquared = 3650f * 3650f;

		//God Mode
		public readonly static AdjustableFloat Adjust_Grav_Factor = new AdjustableFloat(1f, -10f, 10f);
		public readonly static AdjustableFloat Adjust_PlayerSpeed_Factor = new AdjustableFloat(1f, 0.5f, 4.5f);
		public readonly static AdjustableFloat Adjust_LifeCreationTime_Factor = new AdjustableFloat(1f, 0f, 2f);
		public readonly static AdjustableFloat Adjust_CollisionDamage_Factor = new AdjustableFloat(1f, 0f, 10f);

		/// <summary>
		/// These two factors are built with a first argument of 0 where the other factors use 1,
		/// and their upper limits are 20 and 10.
		/// </summary>
		public readonly static AdjustableFloat Adjust_ExtraShips_Factor = new AdjustableFloat(0f, 0, 20f);
		public readonly static AdjustableFloat Adjust_ExtraTurrets_Factor = new AdjustableFloat(0f, 0, 10f);
		public readonly static AdjustableFloat Adjust_ShipSpeed_Factor = new AdjustableFloat(1f, 0.5f, 3f);

		/// <summary>
		/// Gives 220 normally and 4000 as soon as the extra-ships factor is off its default. The
		/// cap jumps straight to 4000 for any non-default value rather than scaling with the
		/// factor.
		/// </summary>
		public static int TotalShips {
			get {
				if(Adjust_ExtraShips_Factor != null
					&& !Adjust_ExtraShips_Factor.IsDefault()) {
					return 4000;
				}

				return 220;
			}
		}

		/// <summary>
		/// True only when all seven factors report IsDefault, World.FireOnAction is off and
		/// World.SpawnMode is Off. Any single changed setting makes it false.
		/// </summary>
		public static bool IsDefaultGod() {
			return Adjust_Grav_Factor.IsDefault()
				&& Adjust_PlayerSpeed_Factor.IsDefault()
				&& Adjust_LifeCreationTime_Factor.IsDefault()
				&& Adjust_CollisionDamage_Factor.IsDefault()
				&& Adjust_ExtraShips_Factor.IsDefault()
				&& Adjust_ExtraTurrets_Factor.IsDefault()
				&& Adjust_ShipSpeed_Factor.IsDefault()
				&& !World.FireOnAction
				&& World.SpawnMode == SpawnMode.Off;
		}

		/// <summary>
		/// Resets the same seven factors that IsDefaultGod checks but leaves World.FireOnAction and
		/// World.SpawnMode alone, so IsDefaultGod can still be false after this call.
		/// </summary>
		public static void DefaultPhysics() {
			Adjust_Grav_Factor.SetDefault();
			Adjust_PlayerSpeed_Factor.SetDefault();
			Adjust_LifeCreationTime_Factor.SetDefault();
			Adjust_CollisionDamage_Factor.SetDefault();

			Adjust_ShipSpeed_Factor.SetDefault();
			Adjust_ExtraShips_Factor.SetDefault();
			Adjust_ExtraTurrets_Factor.SetDefault();
		}
		public static void DefaultGod() {
		}

		/// <summary>
		/// Each factor gets its own DefaultValue as the override value, so switching overrides on
		/// here uses defaults rather than chosen numbers. SnowballFight, for example, passes its
		/// own values to two of these factors.
		/// </summary>
		public static void SetDefaultOverridePhysics(bool overrideOn) {
			Adjust_Grav_Factor.SetOverride(overrideOn, Adjust_Grav_Factor.DefaultValue);
			Adjust_PlayerSpeed_Factor.SetOverride(overrideOn, Adjust_PlayerSpeed_Factor.DefaultValue);
			Adjust_LifeCreationTime_Factor.SetOverride(overrideOn, Adjust_LifeCreationTime_Factor.DefaultValue);
			Adjust_CollisionDamage_Factor.SetOverride(overrideOn, Adjust_CollisionDamage_Factor.DefaultValue);
			Adjust_ShipSpeed_Factor.SetOverride(overrideOn, Adjust_ShipSpeed_Factor.DefaultValue);
			Adjust_ExtraShips_Factor.SetOverride(overrideOn, Adjust_ExtraShips_Factor.DefaultValue);
			Adjust_ExtraTurrets_Factor.SetOverride(overrideOn, Adjust_ExtraTurrets_Factor.DefaultValue);
		}
	}
}
