/*
 * Options screen with sliders for gameplay tuning factors held in GameStats. LoadContent creates
 * one slider per factor. A slider is locked when its required completion ratio exceeds the save's
 * highest mission completion ratio, unless overrideUnlockAll is set. LoadContent then adds a reset
 * item and calls InitMenu. Each slider callback writes its value straight into the matching
 * GameStats factor, so changes take effect while sliding. The reset item asks for confirmation,
 * restores defaults and pushes them back into the sliders.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Power;
using SpriteSheetRuntime;


namespace Solar2
{
    class PhysicsOptionsScreen : OptionsScreen
    {
        OptionsMenuItem gravOption;
        OptionsMenuItem collisionDamageOption;

        OptionsMenuItem playerSpeedOption;
        OptionsMenuItem lifeBuildTimeOption;
        OptionsMenuItem shipsSpeedOption;
        OptionsMenuItem lifeExtraShipsOption;
        OptionsMenuItem lifeExtraTurretsOption;

        PauseMenuScreen pauseScreen;
        /// <summary>
        /// When true, no slider is locked, whatever the save's progress.
        /// </summary>
        bool overrideUnlockAll;

        public PhysicsOptionsScreen(Epsilon epsilon, PauseMenuScreen pauseScreen, bool overrideUnlockAll)
            : base(epsilon)
        {
            this.pauseScreen = pauseScreen;
            this.overrideUnlockAll = overrideUnlockAll;
        }

        public override void LoadContent()
        {
            base.LoadContent();

            // Refreshes the save's highest completion ratio before the lock checks below read it.
            MissionData.UpdateHighestMissionCompletionRatio();

            // Back only exits, because the sliders have already written their values.
            AddBackItem(ApplySettingsAndDuck, Strung.Get("menu_back"));
            AddHeader(Strung.Get("god_physics"));

            // The first argument is the completion ratio needed to unlock the slider, e.g. 0.2
            // means 20%.
            gravOption = MenuItemOnAdjustableFloat(0.2f, Strung.Get("god_gravfactor"), Strung.Get("god_gravfactor_description"), GravChangedCallback, GameStats.Adjust_Grav_Factor);
            collisionDamageOption = MenuItemOnAdjustableFloat(0.6f, Strung.Get("god_collisiondamage"), Strung.Get("god_collisiondamage_description"), CollisionDamageChangedCallback, GameStats.Adjust_CollisionDamage_Factor);
            playerSpeedOption = MenuItemOnAdjustableFloat(0.7f, Strung.Get("god_playerspeed"), Strung.Get("god_playerspeed_description"), PlayerSpeedChangedCallback, GameStats.Adjust_PlayerSpeed_Factor);
            lifeBuildTimeOption = MenuItemOnAdjustableFloat(0.3f, Strung.Get("god_lifebuild"), Strung.Get("god_lifebuild_description"), LifeBuildTimeChangedCallback, GameStats.Adjust_LifeCreationTime_Factor);
            shipsSpeedOption = MenuItemOnAdjustableFloat(0.4f, Strung.Get("god_shipspeed"), Strung.Get("god_shipspeed_description"), ShipsSpeedChangedCallback, GameStats.Adjust_ShipSpeed_Factor);
            lifeExtraShipsOption = MenuItemOnAdjustableInt(1.0f, Strung.Get("god_lifeships"), Strung.Get("god_lifeships_description"), LifeExtraShipsChangedCallback, GameStats.Adjust_ExtraShips_Factor, 0.05f);
            lifeExtraTurretsOption = MenuItemOnAdjustableInt(0.8f, Strung.Get("god_lifeturrets"), Strung.Get("god_lifeturrets_description"), LifeExtraTurretsChangedCallback, GameStats.Adjust_ExtraTurrets_Factor, 0.1f);

            // Order in options, not creation order, sets display and navigation order.
            options.Add(gravOption);
            options.Add(lifeBuildTimeOption);
            options.Add(shipsSpeedOption);
            options.Add(collisionDamageOption);
            options.Add(playerSpeedOption);   

            options.Add(lifeExtraTurretsOption);
            options.Add(lifeExtraShipsOption);
   
            options.Add(new StandardMenuItem(Main.GlobalAudio, DefaultSelected, menuFont, Strung.Get("god_default"), Strung.Get("god_default_description")));

            InitMenu();
        }

        /// <summary>
        /// Both ratios are rounded to whole percentages before comparing. A required 0.6 becomes
        /// 60, so a saved ratio of 0.596 (60) unlocks it while 0.59 (59) does not. A locked slider
        /// shows the unlock message with the percentage instead of its description. The step is
        /// 0.025 of the range, shown to 2 decimals.
        /// </summary>
        private OptionsMenuItem MenuItemOnAdjustableFloat(float requiredCompletionRatio, string name, string description, SliderRatioCallback sliderCallback, AdjustableFloat adjustableFloat)
        {
            bool locked = false;
            int completionLockPercentage = (int)Math.Round((requiredCompletionRatio * 100.0f));
            if (!overrideUnlockAll && completionLockPercentage > (int)Math.Round(Solar2.Main.CurrentSaveGame.highestMissionCompletionRatio * 100.0f))
            {
                locked = true;
                description = string.Format(Strung.Get("god_unlock"), completionLockPercentage);
            }
            OptionsMenuItem option = new OptionsMenuItem(Main.GlobalAudio, menuFont, name, description, sliderCallback, adjustableFloat.Value, adjustableFloat.MinValue, adjustableFloat.MaxValue, SliderBox.StepFromRange(0.025f, adjustableFloat.MinValue, adjustableFloat.MaxValue), 2);
            option.IsDisabled = locked;
            return option;
        }

        /// <summary>
        /// Same locking as the float version, but the caller supplies the step ratio and the value
        /// is shown with 0 decimals.
        /// </summary>
        private OptionsMenuItem MenuItemOnAdjustableInt(float requiredCompletionRatio, string name, string description, SliderRatioCallback sliderCallback, AdjustableFloat adjustableFloat, float stepRatio)
        {
            bool locked = false;
            int completionLockPercentage = (int)Math.Round((requiredCompletionRatio * 100.0f));
            if (!overrideUnlockAll && completionLockPercentage > (int)Math.Round(Solar2.Main.CurrentSaveGame.highestMissionCompletionRatio * 100.0f))
            {
                locked = true;
                description = string.Format(Strung.Get("god_unlock"), completionLockPercentage);
            }
            OptionsMenuItem option = new OptionsMenuItem(Main.GlobalAudio, menuFont, name, description, sliderCallback, adjustableFloat.Value, adjustableFloat.MinValue, adjustableFloat.MaxValue, SliderBox.StepFromRange(stepRatio, adjustableFloat.MinValue, adjustableFloat.MaxValue), 0);
            option.IsDisabled = locked;
            return option;
        }

        void GravChangedCallback(float newValue)
        {
            // Writes straight to the shared factor, so the change applies at once without a
            // separate save step.
            GameStats.Adjust_Grav_Factor.Value = newValue;
        }

        void CollisionDamageChangedCallback(float newValue)
        {
            GameStats.Adjust_CollisionDamage_Factor.Value = newValue;
        }

        void CollisionVelocityChangedCallback(float newValue)
        {
        }

        void PlayerSpeedChangedCallback(float newValue)
        {
            GameStats.Adjust_PlayerSpeed_Factor.Value = newValue;
        }

        void LifeBuildTimeChangedCallback(float newValue)
        {
            GameStats.Adjust_LifeCreationTime_Factor.Value = newValue;
        }

        void ShipsSpeedChangedCallback(float newValue)
        {
            GameStats.Adjust_ShipSpeed_Factor.Value = newValue;
        }

        void LifeExtraShipsChangedCallback(float newValue)
        {
            GameStats.Adjust_ExtraShips_Factor.Value = newValue;
        }

        void LifeExtraTurretsChangedCallback(float newValue)
        {
            GameStats.Adjust_ExtraTurrets_Factor.Value = newValue;
        }
        
        // Allows the physics settings to be reset to defaults.
        void DefaultSelected()
        {
            // Defaults are applied only if the player accepts the confirmation box.
            MessageBoxScreen messageBox = new MessageBoxScreen(Strung.Get("god_defaultareyousure"), Strung.Get("menu_confirm"), Strung.Get("menu_cancel"));
            messageBox.Accepted += ApplyDefault;
            Main.AddScreen(messageBox, ControllingPlayer);
        }

        /// <summary>
        /// GameStats is reset before the sliders are updated, so each slider reads back the new
        /// default value.
        /// </summary>
        void ApplyDefault(object s, PlayerIndexEventArgs pIndex)
        {
            GameStats.DefaultPhysics();
            gravOption.SetSliderValue(GameStats.Adjust_Grav_Factor.Value);
            collisionDamageOption.SetSliderValue(GameStats.Adjust_CollisionDamage_Factor.Value);
            playerSpeedOption.SetSliderValue(GameStats.Adjust_PlayerSpeed_Factor.Value);
            lifeBuildTimeOption.SetSliderValue(GameStats.Adjust_LifeCreationTime_Factor.Value);
            shipsSpeedOption.SetSliderValue(GameStats.Adjust_ShipSpeed_Factor.Value);
            lifeExtraShipsOption.SetSliderValue(GameStats.Adjust_ExtraShips_Factor.Value);
            lifeExtraTurretsOption.SetSliderValue(GameStats.Adjust_ExtraTurrets_Factor.Value);
        }

        /// <summary>
        /// Only exits, because every value is already stored in GameStats.
        /// </summary>
        public void ApplySettingsAndDuck()
        {
            ExitScreen();
        }

        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void DrawMenu(SpriteBatch spriteBatch, float localAlpha)
        {
            base.DrawMenu(spriteBatch, localAlpha);
        }
    }
}
