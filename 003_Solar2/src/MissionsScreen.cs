/*
 * Shows a 3 by 4 grid of mission trees, one column each for asteroid, planet and star, and lets
 * the player pick a tree to reset. Each cell is a MissionPopup that draws the tree's name and one
 * indicator ball per mission, coloured by normal or cheat completion. The keyboard or gamepad
 * moves cursorX and cursorY with wrap-around, and hovering with the mouse moves the cursor too.
 * Selecting or clicking a cell opens a confirmation dialog, whose Accepted handler removes that
 * tree's missions from both completed lists in the save, reloads mission data and rebuilds the
 * progress percentage. LoadContent creates every popup, and Update and DrawMenu then visit the
 * grid each frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Power;
using SpriteSheetRuntime;
using Microsoft.Xna.Framework.Audio;

namespace Solar2
{
    /// <summary>
    /// One tile in the grid. Activate must be called before Draw, because Draw iterates the mission
    /// list, and Update must run for HitArea and the easing to follow the position.
    /// </summary>
    public class MissionPopup
    {
        Epsilon epsilon;
        public SpriteFont font;

        TextBox nameTextBox;
        EasedVector position = new EasedVector(0.5f, Ease.quadEaseInOut);

        public bool isHighlighted;
        /// <summary>
        /// Empty until the first Update, so MouseOver returns false before then.
        /// </summary>
        public Rectangle HitArea = Rectangle.Empty;
        /// <summary>
        /// Eases between 0 and 1 and adds up to 0.2 of extra fill alpha when the tile is
        /// highlighted.
        /// </summary>
        EasedFloat highlight = new EasedFloat(0.2f, Ease.quadEaseInOut);

        List<string> missions;

        public MissionPopup(SpriteFont font, Vector2 internalPosition, Epsilon epsilon)
        {
            this.epsilon = epsilon;
            // Both AbsoluteValue and Value are set to the same point.
            position.AbsoluteValue = internalPosition;
            position.Value = internalPosition;
            this.font = font;
            nameTextBox = new TextBox(font, null, MenuScreen.GetSize(FontSize.Medium), 0, TextBoxAlign.Center)
            {
                Position = new Vector2(5, 10),
                Color = MenuScreen.SolarYellow
            };
            nameTextBox.SetOutline(1f, MenuScreen.OutlineColor);
        }

        public void Activate(string missionTreeName, List<string> missions)
        {
            this.missions = missions;
            nameTextBox.Text = missionTreeName;
            nameTextBox.SetAlign(TextBoxAlign.Left); // It's important to set the align AFTER you set the text
        }

        /// <summary>
        /// Acts only on a real change of state, so repeated calls with the same value do not
        /// restart the highlight easing.
        /// </summary>
        public void SetHighlighted(bool newIsHighlighted)
        {
            if (!isHighlighted && newIsHighlighted)
            {
                highlight.Value = 1;
                isHighlighted = newIsHighlighted;
            }
            else if (isHighlighted && !newIsHighlighted)
            {
                highlight.Value = 0;
                isHighlighted = newIsHighlighted;
            }            
        }

        public List<string> GetMissions()
        {
            return missions;
        }

        public string GetMissionTreeName()
        {
            return nameTextBox.Text;
        }

        public bool MouseOver(Vector2 mousePosition)
        {
            return HitArea.Contains((int)mousePosition.X, (int)mousePosition.Y);
        }

        public void Update(float elapsed)
        {
            position.Update(elapsed);
            highlight.Update(elapsed);
            // Rebuilt every frame from the eased position as a fixed 350 by 40 box, which
            // MouseOver tests against.
            HitArea = new Rectangle((int)position.Value.X, (int)position.Value.Y, 350, 40);
        }

        public void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet, float localAlpha)
        {
            // allCompleted becomes false at the first mission that is done in neither form;
            // isCheated is set if a mission before that point is done only with cheats, and it
            // only matters when every mission is done.
            bool allCompleted = true;
            bool isCheated = false;
            for (int i = 0; i < missions.Count; i++)
            {
                if (MissionData.IsCheatCompleted(missions[i]) && !MissionData.IsCompleted(missions[i]))
                {
                    isCheated = true;
                }

                if (!MissionData.IsCompleted(missions[i]) && !MissionData.IsCheatCompleted(missions[i]))
                {
                    allCompleted = false;
                    break;
                }
            }

            Vector2 loc = position.Value;

            var color = Color.White;
            var alpha = 0.2f;
            // For example, with three missions where two are done normally and one only with
            // cheats, the tile is yellow at 0.3; all done normally gives green at 0.2; any mission
            // not done leaves it white at 0.2.
            if (allCompleted)
            {
                color = isCheated ? new Color(255, 220, 0) : new Color (0, 240, 0);
                alpha = isCheated ? 0.3f : 0.20f;
            }

            // The fill alpha is localAlpha times the base alpha plus 0.2 times highlight, so a
            // fully highlighted green tile reaches 0.4.
            spriteBatch.Draw(PowerMain.BlankTexture, HitArea, color * (localAlpha * (alpha + (highlight.Value * 0.2f))));
            nameTextBox.Draw(spriteBatch, loc, localAlpha);

            for (int i = 0; i < missions.Count; i++)
            {
                var baseAnim = spritesheet.GetAnim((int)MenuSheet.indicator_ball);
                var missionIndicator = spritesheet.GetAnim(epsilon.world.God.Missions.GetMission(missions[i]).MissionIndicator);

                // Balls sit 20 units down and start 230 units right of the tile, 40 apart; for
                // example, the third mission (i = 2) is at x + 310.
                Vector2 pos = new Vector2(230 + (40 * i), 20) + loc;

                var baseColor = Color.White;
                var baseStrength = 0.4f;
                // Normal completion is checked first, so a mission done both ways shows green and
                // not yellow.
                if (MissionData.IsCompleted(missions[i]))
                {
                    baseColor = new Color(0, 255, 0);
                    baseStrength = 0.6f;
                }
                else if (MissionData.IsCheatCompleted(missions[i]))
                {
                    baseColor = new Color(250, 200, 0);
                    baseStrength = 0.6f;
                }

                // A tinted base ball at 0.625 scale is drawn first, and then the mission's own
                // indicator at 0.5 scale in full white on top of it.
                spriteBatch.Draw(spritesheet.Texture, pos, baseAnim.GetRectangle(), baseColor * localAlpha * baseStrength, 0, baseAnim.GetOrigin(), 0.625f, SpriteEffects.None, 1);
                spriteBatch.Draw(spritesheet.Texture, pos, missionIndicator.GetRectangle(), Color.White * localAlpha, 0, missionIndicator.GetOrigin(), 0.5f, SpriteEffects.None, 1);
            }
        }
    }

    class MissionsScreen : MenuScreen
    {
        Epsilon epsilon;

        /// <summary>
        /// cursorX picks the column (tree type, 0 to 2) and cursorY picks the row (0 to 3) of the
        /// highlighted popup.
        /// </summary>
        int cursorX = 0;
        int cursorY = 0;

        /// <summary>
        /// The first index is the column (asteroid, planet, star) and the second is the row within
        /// that column.
        /// </summary>
        MissionPopup[,] popups;

        TextBox asteroidTitle;
        TextBox planetTitle;
        TextBox starTitle;
        TextBox progress;

        public MissionsScreen(Epsilon epsilon)
        {
            this.epsilon = epsilon;
        }

        public override void LoadContent()
        {
            base.LoadContent();

            MissionData.UpdateHighestMissionCompletionRatio();

            AddHeader(Strung.Get("missionscreen_title"));
            AddDescription(Strung.Get("missionscreen_description"));

            AddBackItem();

            asteroidTitle = new TextBox(Main.FontsContent["venus_30"], Strung.Get("missionscreen_asteroid_title"), GetSize(FontSize.Large), 350f, TextBoxAlign.Center)
            {
                Position = new Vector2(95, 180),
                Color = MenuSelected
            };

            planetTitle = new TextBox(Main.FontsContent["venus_30"], Strung.Get("missionscreen_planet_title"), GetSize(FontSize.Large), 350f, TextBoxAlign.Center)
            {
                Position = new Vector2(465, 180),
                Color = MenuSelected
            };
            
            starTitle = new TextBox(Main.FontsContent["venus_30"], Strung.Get("missionscreen_star_title"), GetSize(FontSize.Large), 350f, TextBoxAlign.Center)
            {
                Position = new Vector2(835, 180),
                Color = MenuSelected
            };

            asteroidTitle.SetOutline(1f, OutlineColor);
            planetTitle.SetOutline(1f, OutlineColor);
            starTitle.SetOutline(1f, OutlineColor);

            // Calculate Progress
            CalculateProgress();

            // Create all dots
            popups = new MissionPopup[3, 4];

            // Column i is placed at x = 95 + 370i and row j at y = 220 + 50j; for example,
            // popups[2, 3] sits at (835, 370), under starTitle's x of 835.
            for (int i = 0; i < popups.GetLength(0); i++)
            {
                for (int j = 0; j < popups.GetLength(1); j++)
                {
                    popups[i, j] = new MissionPopup(Main.FontsContent["venus_30"], new Vector2(95 + (i * 370), 220 + (j * 50)), epsilon);
                }
            }

            popups[0, 0].Activate(Strung.Get("missionscreen_asteroidtree1"), MissionTrees.AsteroidTree1);
            popups[0, 1].Activate(Strung.Get("missionscreen_asteroidtree2"), MissionTrees.AsteroidTree2);
            popups[0, 2].Activate(Strung.Get("missionscreen_asteroidtree3"), MissionTrees.AsteroidTree3);
            popups[0, 3].Activate(Strung.Get("missionscreen_asteroidtree4"), MissionTrees.AsteroidTree4);

            popups[1, 0].Activate(Strung.Get("missionscreen_planettree1"), MissionTrees.PlanetTree1);
            popups[1, 1].Activate(Strung.Get("missionscreen_planettree2"), MissionTrees.PlanetTree2);
            popups[1, 2].Activate(Strung.Get("missionscreen_planettree3"), MissionTrees.PlanetTree3);
            popups[1, 3].Activate(Strung.Get("missionscreen_planettree4"), MissionTrees.PlanetTree4);

            popups[2, 0].Activate(Strung.Get("missionscreen_startree1"), MissionTrees.StarTree1);
            popups[2, 1].Activate(Strung.Get("missionscreen_startree2"), MissionTrees.StarTree2);
            popups[2, 2].Activate(Strung.Get("missionscreen_startree3"), MissionTrees.StarTree3);
            popups[2, 3].Activate(Strung.Get("missionscreen_startree4"), MissionTrees.StarTree4);

            // The starting cell (0, 0) is highlighted so a cursor is visible before any input
            // arrives.
            popups[cursorX, cursorY].SetHighlighted(true);
        }

        /// <summary>
        /// At most one action is handled per call: each branch returns, so a move and a select
        /// never happen in the same frame.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            base.HandleInput(input);

            if (input.IsMenuDown(ControllingPlayer))
            {
                CursorChanged(0, 1);
                return;
            }
            else if (input.IsMenuUp(ControllingPlayer))
            {
                CursorChanged(0, -1);
                return;
            }
            else if (input.IsMenuLeft(ControllingPlayer))
            {
                CursorChanged(-1, 0);
                return;
            }
            else if (input.IsMenuRight(ControllingPlayer))
            {
                CursorChanged(1, 0);
                return;
            }

            PlayerIndex index;
            if (input.IsMenuSelect(ControllingPlayer, out index))
            {
                // Opens the confirmation dialog for the tree under the cursor; nothing is cleared
                // until it is accepted.
                MissionGroupSelected(popups[cursorX, cursorY].GetMissions(), popups[cursorX, cursorY].GetMissionTreeName());
                return;
            }
            else if (input.IsMenuCancel(ControllingPlayer, out index))
            {
                // Play beep
                Main.GlobalAudio.PlayBasicCue("menu_back");
                ExitScreen();
            }
        }

        public override void MouseInput(Vector2 mousePosition, bool mouseClicked)
        {
            base.MouseInput(mousePosition, mouseClicked);
            // Every popup is tested, and a hover moves the cursor only when that popup is not
            // already highlighted, so the rollover cue is not replayed each frame.
            for (int i = 0; i < popups.GetLength(0); i++)
            {
                for (int j = 0; j < popups.GetLength(1); j++)
                {
                    if (popups[i, j] != null)
                    {
                        if (popups[i, j].MouseOver(mousePosition) && !popups[i, j].isHighlighted)
                        {
                            CursorChangedAbsolute(i, j);
                        }

                        // A click is acted on only when it lands inside that popup's current
                        // HitArea.
                        if (mouseClicked && popups[i, j].MouseOver(mousePosition))
                        {
                            MissionGroupSelected(popups[i, j].GetMissions(), popups[i, j].GetMissionTreeName());
                        }
                    }
                }
            }
        }

        void CursorChanged(int xChange, int yChange)
        {
            // Moves wrap around the grid; for example, left from column 0 goes to column 2, and
            // down from row 3 goes to row 0.
            int newX = cursorX + xChange;
            int newY = cursorY + yChange;

            if (newX < 0)
                newX = popups.GetLength(0) - 1;
            else if (newX > popups.GetLength(0) - 1)
                newX = 0;

            if (newY < 0)
                newY = popups.GetLength(1) - 1;
            else if (newY > popups.GetLength(1) - 1)
                newY = 0;

            // If we try to go a direction and hit a null, check in that direction for the next valid, or if we can't reach anything else, go back to the original position
            if (popups[newX, newY] == null)
            {
                if (xChange == -1)
                {
                    int originX = newX;
                    do
                    {
                        newX -= 1;
                        if (newX < 0)
                            newX = popups.GetLength(0) - 1;

                        if (popups[newX, newY] != null)
                            break;
                    } while (newX != originX);
                }
                else if (xChange == 1)
                {
                    int originX = newX;
                    yChange = cursorY;

                    do
                    {
                        newX += 1;
                        if (newX > popups.GetLength(0) - 1)
                            newX = 0;

                        if (popups[newX, newY] != null)
                            break;
                    } while (newX != originX);
                }
                else if (yChange == -1)
                {
                    int originY = newY;

                    do
                    {
                        newY -= 1;
                        if (newY < 0)
                            newY = popups.GetLength(1) - 1;

                        if (popups[newX, newY] != null)
                            break;
                    } while (newY != originY);
                }
                else if (yChange == 1)
                {
                    int originY = newY;
                    do
                    {
                        newY += 1;
                        if (newY > popups.GetLength(1) - 1)
                            newY = 0;
                    } while (popups[newX, newY] == null && newY != originY);
                }

                // If no non-null cell was found in that direction, the cursor stays where it was.
                if (popups[newX, newY] == null)
                    return;
            }

            CursorChangedAbsolute(newX, newY);
        }

        /// <summary>
        /// Does nothing for the cell already selected, so no sound plays; otherwise it moves the
        /// highlight from the old cell to the new one and plays the rollover cue.
        /// </summary>
        void CursorChangedAbsolute(int newCursorX, int newCursorY)
        {
            if (cursorX == newCursorX && cursorY == newCursorY)
                return;

            popups[cursorX, cursorY].SetHighlighted(false);
            cursorX = newCursorX;
            cursorY = newCursorY;
            popups[cursorX, cursorY].SetHighlighted(true);

            Main.GlobalAudio.PlayBasicCue("menu_rollover");
        }

        /// <summary>
        /// The list waiting for confirmation; it is set in MissionGroupSelected and read when the
        /// dialog's Accepted handler runs.
        /// </summary>
        List<string> selectedList;
        void MissionGroupSelected(List<String> missionsList, string groupName)
        {
            Main.GlobalAudio.PlayBasicCue("menu_select");
            selectedList = missionsList;
            // The tree name goes on its own line above the confirmation question.
            MessageBoxScreen confirmClear = new MessageBoxScreen(groupName + "\n" + Strung.Get("missionscreen_areyousure"), Strung.Get("menu_confirm"), Strung.Get("menu_cancel"));
            confirmClear.Accepted += ActuallyClearMissions;
            Main.AddScreen(confirmClear, ControllingPlayer);
        }

        /// <summary>
        /// Saves the live mission state first, removes each of the tree's ids from the normal and
        /// cheat-completed lists, reloads from the save and rebuilds the progress text so it
        /// matches.
        /// </summary>
        void ActuallyClearMissions(object s, PlayerIndexEventArgs pIndex)
        {
            MissionData.SaveMissionsToSavegame();
            for (int i = 0; i < selectedList.Count; i++)
            {
                Solar2.Main.CurrentSaveGame.completeMissions.Remove(selectedList[i]);
                Solar2.Main.CurrentSaveGame.completeMissionsWithCheats.Remove(selectedList[i]);
            }
            MissionData.LoadMissionsFromSavegame();
            CalculateProgress();
        }

        /// <summary>
        /// Rebuilds the progress TextBox from the story completion ratio; for example, a ratio of
        /// 0.456 shows as "46 %".
        /// </summary>
        void CalculateProgress()
        {
            bool isCheatedComplete;
            float progressPercent = MissionTrees.StoryCompletionRatio(out isCheatedComplete);

            // Yellow when cheats were used to complete and green otherwise, but a ratio of exactly
            // 0 overrides both with white.
            var progressColor = isCheatedComplete ? new Color(220, 180, 0) : new Color(0, 200, 0);
            if (progressPercent == 0)
                progressColor = Color.White;

            progress = new TextBox(Main.FontsContent["venus_30"], string.Format("{0} %", (int)Math.Round(100 * progressPercent)), GetSize(FontSize.Header) * 1.3f, 400, TextBoxAlign.Right)
            {
                Position = new Vector2(700, 110),
                Color = progressColor
            };

            progress.SetOutline(1f, OutlineColor);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Elapsed frame time in seconds drives the popups' position and highlight easing.
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            for (int i = 0; i < popups.GetLength(0); i++)
            {
                for (int j = 0; j < popups.GetLength(1); j++)
                {
                    if (popups[i, j] != null)
                    {
                        popups[i, j].Update(elapsed);
                    }
                }
            }
        }

        public override void DrawMenu(SpriteBatch spriteBatch, float localAlpha)
        {
            // Opens its own sprite batch with the menu matrix and ends it after the titles, the
            // progress text and every popup are drawn.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, Main.GetMenuMatrix(this));

            asteroidTitle.Draw(spriteBatch, localAlpha);
            planetTitle.Draw(spriteBatch, localAlpha);
            starTitle.Draw(spriteBatch, localAlpha);
            progress.Draw(spriteBatch, localAlpha);

            for (int i = 0; i < popups.GetLength(0); i++)
            {
                for (int j = 0; j < popups.GetLength(1); j++)
                {
                    if (popups[i, j] != null)
                    {
                        popups[i, j].Draw(spriteBatch, menuSheet, localAlpha);
                    }
                }
            }
            spriteBatch.End();
        }
    }
}
