/*
 * Builds one row of the challenges list: a menu item that shows a mission's name and the player's
 * best stat for it, plus either the easy/medium/hard targets or the result of the latest attempt.
 * The constructor creates every text box once, at fixed offsets from the item's position. The
 * Activate overloads then fill in text and colours for one mission. The two-argument overload sets
 * display mode 0 (targets). The five-argument overload runs it first and then switches to mode 1
 * (latest result). Draw reads the mode to choose which boxes to render.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;
using SpriteSheetRuntime;

namespace Solar2
{
    /// <summary>
    /// Holds properties for the missions to be shown on the challenges screen.
    /// </summary>
    public class ChallengeSelectionPopup : MenuItem
    {
        Epsilon epsilon;
        public SpriteFont font;

        TextBox nameTextBox;

        TextBox bestBox;
        TextBox bestValueBox;

        TextBox easyBox;
        TextBox mediumBox;
        TextBox hardBox;
        TextBox easyValueBox;
        TextBox mediumValueBox;
        TextBox hardValueBox;

        /// <summary>
        /// Mission key from the last Activate call. It is used for name, description and completion
        /// lookups and is returned by GetMis.
        /// </summary>
        string mis;
        /// <summary>
        /// Stat key copied from the ChallengeMission. The five-argument Activate formats its text
        /// with it, so the two-argument overload must run first to set it.
        /// </summary>
        string stat;

        /// <summary>
        /// 0 draws the difficulty targets and 1 draws the latest attempt. Only the Activate
        /// overloads change it.
        /// </summary>
        int mode = 0; // Display mode
        bool failed;

        int latestScore;
        TextBox latestBox;
        TextBox latestValueBox;

        public ChallengeSelectionPopup(SpriteFont font, Epsilon epsilon, MenuItemSelected selectedCallback)
            : base(selectedCallback)
        {
            this.epsilon = epsilon;
            this.font = font;

            SetAudio(epsilon.Main.GlobalAudio, "menu_rollover", "menu_select");

            // Width comes from the large font size and height from the header size, so long
            // mission names fit on one tall line.
            Vector2 textBoxSize = new Vector2(MenuScreen.GetSize(FontSize.Large).X, MenuScreen.GetSize(FontSize.Header).Y);
            nameTextBox = new TextBox(font, null, textBoxSize, 0, TextBoxAlign.Left);
            nameTextBox.Position = new Vector2(10, 6);
            nameTextBox.Color = MenuScreen.SolarYellow;
            // The name box is also handed to the base MenuItem as its TextBox.
            TextBox = nameTextBox;

            // Each label is right-aligned and its value box is left-aligned a few pixels to its
            // right (label at 830, value at 840). Each label therefore ends where its value
            // begins, whatever the text length.
            bestBox = new TextBox(font, Strung.Get("challenges_best"), MenuScreen.GetSize(FontSize.Medium), 0, TextBoxAlign.Right);
            bestBox.Position = new Vector2(830, 6);
            bestBox.Color = Color.LightGray;

            bestValueBox = new TextBox(font, null, MenuScreen.GetSize(FontSize.Header), 0, TextBoxAlign.Left);
            bestValueBox.Position = new Vector2(840, 6);
            bestValueBox.Color = Color.White;

            latestBox = new TextBox(font, Strung.Get("challenges_best"), MenuScreen.GetSize(FontSize.Medium), 0, TextBoxAlign.Right);
            latestBox.Position = new Vector2(485, 6);
            latestBox.Color = Color.LightGray;

            latestValueBox = new TextBox(font, null, MenuScreen.GetSize(FontSize.Header), 0, TextBoxAlign.Left);
            latestValueBox.Position = new Vector2(495, 6);
            latestValueBox.Color = Color.White;

            easyBox = new TextBox(font, Strung.Get("challenges_easy"), MenuScreen.GetSize(FontSize.Small), 0, TextBoxAlign.Right);
            easyBox.Position = new Vector2(374, 20);
            // Tier colours are blended from white toward a hue, with easy at 80% green. Activate
            // reuses these label colours to tint the best value by the tier it reached.
            easyBox.Color = Color.Lerp(Color.White, new Color(0, 220, 0), 0.8f);

            easyValueBox = new TextBox(font, null, MenuScreen.GetSize(FontSize.Medium), 0, TextBoxAlign.Left);
            easyValueBox.Position = new Vector2(380, 20);
            easyValueBox.Color = Color.White;

            mediumBox = new TextBox(font, Strung.Get("challenges_medium"), MenuScreen.GetSize(FontSize.Small), 0, TextBoxAlign.Right);
            mediumBox.Position = new Vector2(541, 20);
            mediumBox.Color = Color.Lerp(Color.White, Color.Yellow, 0.9f);

            mediumValueBox = new TextBox(font, null, MenuScreen.GetSize(FontSize.Medium), 0, TextBoxAlign.Left);
            mediumValueBox.Position = new Vector2(547, 20);
            mediumValueBox.Color = Color.White;


            hardBox = new TextBox(font, Strung.Get("challenges_hard"), MenuScreen.GetSize(FontSize.Small), 0, TextBoxAlign.Right);
            hardBox.Position = new Vector2(680, 20);
            hardBox.Color = Color.Lerp(Color.White, Color.Red, 0.8f);

            hardValueBox = new TextBox(font, null, MenuScreen.GetSize(FontSize.Medium), 0, TextBoxAlign.Left);
            hardValueBox.Position = new Vector2(686, 20);
            hardValueBox.Color = Color.White;

            // Every box gets the same one-pixel outline so text stays readable over the highlight
            // background.
            nameTextBox.SetOutline(1, MenuScreen.OutlineColor);
            bestBox.SetOutline(1, MenuScreen.OutlineColor);
            bestValueBox.SetOutline(1, MenuScreen.OutlineColor);
            latestBox.SetOutline(1, MenuScreen.OutlineColor);
            latestValueBox.SetOutline(1, MenuScreen.OutlineColor);
            easyBox.SetOutline(1, MenuScreen.OutlineColor);
            easyValueBox.SetOutline(1, MenuScreen.OutlineColor);
            mediumBox.SetOutline(1, MenuScreen.OutlineColor);
            mediumValueBox.SetOutline(1, MenuScreen.OutlineColor);
            hardBox.SetOutline(1, MenuScreen.OutlineColor);
            hardValueBox.SetOutline(1, MenuScreen.OutlineColor);

            // Draw adds 0.2 times this eased value to the background alpha, so the highlight fades
            // in rather than snapping.
            HighlightTransition = new EasedFloat(0.15f, Ease.quadEaseInOut);
        }

        /// <summary>
        /// Shows the outcome of a just-finished attempt. It calls the two-argument overload first
        /// so that mis, stat, the name and the best value are set, then overrides the mode to 1.
        /// </summary>
        public void Activate(string mis, ChallengeMission challengeMission, int newScore, bool highScore, bool failed)
        {
            Activate(mis, challengeMission);
            this.mode = 1;
            this.failed = failed;
            this.latestScore = newScore;

            // The label and its colour depend on whether the new score beat the stored best.
            latestBox.Text = highScore ? Strung.Get("challenges_newhighscore") : Strung.Get("challenges_latestscore");
            latestBox.Color = highScore ? new Color(0, 255, 0) : Color.LightGray;

            if (failed)
            {
                // Leading spaces push the fail text further from the right-aligned label.
                latestValueBox.Text = "   " + Strung.Get("challenges_latestfail");
                latestValueBox.Color = Color.Red;
            }
            else
            {
                // Timed challenges use FormatTime. Others show the number, a space and the
                // localized stat description, e.g. 42 followed by the description text.
                latestValueBox.Text = challengeMission.isTime ? ChallengeMission.FormatTime(newScore) : newScore.ToString() + " " + Strung.Get(StatsData.GetDescription(stat));
                latestValueBox.Color = Color.White;
            }
            // Alignment is re-applied after both boxes receive new text and colours.
            latestBox.SetAlign();

            latestValueBox.SetAlign();
        }

        /// <summary>
        /// Fills the row for one mission in target-display mode and reads the stored best from
        /// StatsData under the challenge's stat key.
        /// </summary>
        public void Activate(string mis, ChallengeMission challengeMission)
        {
            this.mode = 0;
            this.mis = mis;

            stat = challengeMission.stat;

            nameTextBox.Text = MissionData.GetName(mis);
            nameTextBox.SetAlign(TextBoxAlign.Left);

            bestValueBox.Text = challengeMission.isTime ? ChallengeMission.FormatTime(StatsData.GetInteger(stat)) : StatsData.GetInteger(stat).ToString() + " " + Strung.Get(StatsData.GetDescription(stat));

            // Target values are formatted like the best value but without the stat description.
            easyValueBox.Text = challengeMission.isTime ? ChallengeMission.FormatTime(challengeMission.easyValue) : challengeMission.easyValue.ToString();
            mediumValueBox.Text = challengeMission.isTime ? ChallengeMission.FormatTime(challengeMission.mediumValue) : challengeMission.mediumValue.ToString();
            hardValueBox.Text = challengeMission.isTime ? ChallengeMission.FormatTime(challengeMission.hardValue) : challengeMission.hardValue.ToString();

            // Best
            if (!MissionData.IsEitherCompleted(mis))
            {
                // Until the mission is completed, the real best is hidden behind "??" in white.
                bestValueBox.Text = challengeMission.isTime ? "??" : "?? " + Strung.Get(StatsData.GetDescription(stat));
                bestValueBox.Color = Color.White;
            }
            else if (challengeMission.lowerIsBetter)
            {
                // For lower-is-better stats, tiers are tested from hardest to easiest and the
                // first match wins. With easy 100, medium 60, hard 30 and a best of 45, the 30
                // test fails and the 60 test passes, so the value takes the medium colour.
                if (StatsData.GetInteger(stat) <= challengeMission.hardValue)
                {
                    bestValueBox.Color = hardBox.Color;
                }
                else if (StatsData.GetInteger(stat) <= challengeMission.mediumValue)
                {
                    bestValueBox.Color = mediumBox.Color;
                }
                else if (StatsData.GetInteger(stat) <= challengeMission.easyValue)
                {
                    bestValueBox.Color = easyBox.Color;
                }
                else
                {
                    bestValueBox.Color = Color.White;
                }
            }
            else
            {
                // Mirror of the branch above for higher-is-better stats. With easy 10, medium 20,
                // hard 30 and a best of 25, the first passing test is >= 20, giving the medium
                // colour.
                if (StatsData.GetInteger(stat) >= challengeMission.hardValue)
                {
                    bestValueBox.Color = hardBox.Color;
                }
                else if (StatsData.GetInteger(stat) >= challengeMission.mediumValue)
                {
                    bestValueBox.Color = mediumBox.Color;
                }
                else if (StatsData.GetInteger(stat) >= challengeMission.easyValue)
                {
                    bestValueBox.Color = easyBox.Color;
                }
                else
                {
                    bestValueBox.Color = Color.White;
                }
            }

            // The mission description goes to the base item's Description.
            Description = MissionData.GetDescription(mis);
        }

        /// <summary>
        /// Returns the key from the latest Activate, or null if Activate has not run yet.
        /// </summary>
        public string GetMis()
        {
            return mis;
        }

        /// <summary>
        /// Draws a translucent background and then the text boxes, all offset from the item's
        /// Position. The background alpha is localAlpha × (0.2 + 0.2 × highlight), so it runs from
        /// 0.2 unhighlighted up to 0.4 at a highlight value of 1.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet, float localAlpha)
        {
            //Draw the highlight box    
            Vector2 drawPosition = this.Position;
            Color color = Color.White;
            float baseAlpha = 0.2f;

            spriteBatch.Draw(PowerMain.BlankTexture, HitArea, color * (localAlpha * (baseAlpha + HighlightTransition.Value * 0.2f)));

            nameTextBox.Draw(spriteBatch, drawPosition, localAlpha);

            bestBox.Draw(spriteBatch, drawPosition, localAlpha);
            bestValueBox.Draw(spriteBatch, drawPosition, localAlpha);

            // Mode 0 shows the three difficulty labels and targets. Mode 1 shows the
            // latest-attempt label and value in their place.
            if (mode == 0)
            {
                // Challenge Descriptions
                easyBox.Draw(spriteBatch, drawPosition, localAlpha);
                mediumBox.Draw(spriteBatch, drawPosition, localAlpha);
                hardBox.Draw(spriteBatch, drawPosition, localAlpha);

                easyValueBox.Draw(spriteBatch, drawPosition, localAlpha);
                mediumValueBox.Draw(spriteBatch, drawPosition, localAlpha);
                hardValueBox.Draw(spriteBatch, drawPosition, localAlpha);
            }
            else if (mode == 1)
            {
                latestBox.Draw(spriteBatch, drawPosition, localAlpha);
                latestValueBox.Draw(spriteBatch, drawPosition, localAlpha);
            }
        }
    }
}
