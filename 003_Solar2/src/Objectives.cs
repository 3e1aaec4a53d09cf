/*
 * Shows the game's objectives as a 3-by-8 grid of boxes, each with an icon, a name and a complete
 * or incomplete label, plus the selected objective's description below. ObjectivesScreen builds
 * the grid in LoadContent and fills each cell from ObjectiveData by key. Arrow input moves a
 * cursor with wraparound through CursorChanged, and mouse hover jumps straight to a cell. Both
 * paths end in CursorChangedAbsolute, which moves the highlight from the old cell to the new one.
 * Each frame, Update eases every box's position and highlight and rebuilds its hit rectangle,
 * which MouseOver and Draw then use.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using EasyStorage;
using SpriteSheetRuntime;
using Power;

namespace Solar2
{
    //An Objective... displayed in a 350x48 box in the ObjectivesScreen
    public class ObjectiveScreenPopup
    {
        private SpriteFont font;

        private TextBox nameTextBox;
        /// <summary>
        /// This is rebuilt on every Update as a fixed 350-by-48 box at the eased position. Until
        /// the first Update it is empty, so MouseOver returns false.
        /// </summary>
        public Rectangle HitArea = Rectangle.Empty;
        private TextBox completedTextBox;

        /// <summary>
        /// Position eases over 0.5 seconds. The constructor sets both values to the same point, so
        /// the box starts where it is placed.
        /// </summary>
        private EasedVector position = new EasedVector(0.5f, Ease.quadEaseInOut);
        /// <summary>
        /// Highlight eases between 0 and 1 over 0.2 seconds, and Draw turns it into background
        /// opacity.
        /// </summary>
        private EasedFloat highlight = new EasedFloat(0.2f, Ease.quadEaseInOut);

        private bool isCompleted = false;
        private int iconIndex;
        private string description;
        private Color baseColor;
        /// <summary>
        /// ObjectivesScreen reads this to skip cells that are already highlighted. Change it only
        /// through SetHighlighted so it stays in step with the highlight ease.
        /// </summary>
        public bool isHighlighted = false;

        public ObjectiveScreenPopup(SpriteFont font, Vector2 internalPosition)
        {
            position.AbsoluteValue = internalPosition;
            position.Value = internalPosition;
            this.font = font;

            // The name and status text are centered in a 280-wide column. Their offsets are
            // relative to the position passed to Draw, and the 70-pixel left offset leaves room
            // for the icon.
            nameTextBox = new TextBox(font, null, new Vector2(0.8f, 1f), 280, TextBoxAlign.Center);
            nameTextBox.Position = new Vector2(70, 4);
            nameTextBox.Color = MenuScreen.SolarYellow;

            completedTextBox = new TextBox(font, null, new Vector2(0.8f, 1f), 280, TextBoxAlign.Center);
            completedTextBox.Position = new Vector2(70, 24);

            nameTextBox.SetOutline(1f, MenuScreen.OutlineColor);
            completedTextBox.SetOutline(1f, MenuScreen.OutlineColor);
        }

        /// <summary>
        /// The completion state is read once here. The box does not reflect later progress unless
        /// Activate is called again.
        /// </summary>
        public void Activate(string objName)
        {
            isCompleted = ObjectiveData.IsCompleted(objName);
            description = Strung.Get(ObjectiveData.GetDescription(objName));
            nameTextBox.Text = Strung.Get(ObjectiveData.GetName(objName));
            completedTextBox.Text = isCompleted == true ? Strung.Get("menu_complete") : Strung.Get("menu_incomplete");
            iconIndex = ObjectiveData.GetIcon(objName);
            nameTextBox.SetAlign(TextBoxAlign.Center);
            completedTextBox.SetAlign(TextBoxAlign.Center);
            // The base color tints the background, and the status text uses it blended 30% toward
            // white.
            baseColor = isCompleted == true ? Color.Green : Color.Red;
            completedTextBox.Color = Color.Lerp(baseColor, Color.White, 0.3f);
        }

        public void SetHighlighted(bool newIsHighlighted)
        {
            // This acts only on a real change, so repeated calls with the same value do not
            // restart the highlight ease.
            if (isHighlighted == false && newIsHighlighted == true)
            {
                highlight.Value = 1f;
                isHighlighted = newIsHighlighted;
            }
            else if (isHighlighted == true && newIsHighlighted == false)
            {
                highlight.Value = 0f;
                isHighlighted = newIsHighlighted;
            }
        }

        public string GetDescription()
        {
            return description;
        }

        public bool MouseOver(Vector2 mousePosition)
        {
            return HitArea.Contains((int)mousePosition.X, (int)mousePosition.Y);
        }

        public void Update(float elapsed)
        {
            position.Update(elapsed);
            highlight.Update(elapsed);

            // The integer cast truncates the eased position, so the hit box can trail the drawn
            // text by under a pixel while moving.
            HitArea = new Rectangle((int)position.Value.X, (int)position.Value.Y, 350, 48);
        }

        public void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet, float localAlpha)
        {
            Vector2 drawPos = position.Value;

            // Background opacity is 0.15 unhighlighted and 0.15 + 0.25 = 0.4 fully highlighted,
            // all scaled by localAlpha.
            spriteBatch.Draw(PowerMain.BlankTexture, HitArea, baseColor * (localAlpha * (0.15f + 0.25f * highlight.Value)));

            nameTextBox.Draw(spriteBatch, drawPos, localAlpha);
            completedTextBox.Draw(spriteBatch, drawPos, localAlpha);

            // The icon is drawn at 75% scale around its animation origin, placed at the box's
            // top-left position.
            spriteBatch.Draw(spritesheet.Texture, drawPos, spritesheet.GetAnimRect(iconIndex), Color.White * localAlpha, 0f, spritesheet.GetAnimOrigin(iconIndex), 0.75f, SpriteEffects.None, 1f);
        }
    }



    class ObjectivesScreen : MenuScreen
    {
        //position within the objectives matrix
        int cursorX = 0;
        /// <summary>
        /// These index the first dimension (column, 0 to 2) and the second (row, 0 to 7) of popups.
        /// They start at (0,0), the cell LoadContent highlights.
        /// </summary>
        int cursorY = 0;

        //Objective grid
        ObjectiveScreenPopup[,] popups = null;

        //coords for ObjectiveInfo
        Vector2 descriptionPosition = new Vector2(180, 540);

        //TEXTPOPS
        TextBox instructions = null;


        /// <summary>
        /// Constructor
        /// </summary>
        public ObjectivesScreen()
        {
        }

        public override void LoadContent()
        {
            base.LoadContent();

            AddBackItem();

            //Set up grid of objectives
            popups = new ObjectiveScreenPopup[3, 8];

            for (int i = 0; i < popups.GetLength(0); i++)
            {
                for (int j = 0; j < popups.GetLength(1); j++)
                {
                    // Cell (i,j) sits at x = 100 + 360i, y = 70 + 56j. For example, (2,7) lands at
                    // (820,462). The steps leave 10 pixels between the 350-wide boxes and 8
                    // between the 48-tall ones.
                    popups[i, j] = new ObjectiveScreenPopup(Main.FontsContent["venus_12"], new Vector2(100 + i * 360, 70 + j * 56));
                }
            }

            // All 24 cells are assigned here, so with this layout the null checks in the cursor
            // and drawing code find no gaps.
            popups[0, 0].Activate("o_entity");
            popups[1, 0].Activate("o_bigCrunch");
            popups[2, 0].Activate("o_elite");
            popups[0, 1].Activate("o_asteroidNursery");
            popups[1, 1].Activate("o_overCrowding");
            popups[2, 1].Activate("o_superClock");
            popups[0, 2].Activate("o_betrayal");
            popups[1, 2].Activate("o_flyingBlind");
            popups[2, 2].Activate("o_supremacy");
            popups[0, 3].Activate("o_ninja");
            popups[1, 3].Activate("o_imLate");
            popups[2, 3].Activate("o_phantom");
            popups[0, 4].Activate("o_gentle");
            popups[1, 4].Activate("o_kitties");
            popups[2, 4].Activate("o_iGotThis");
            popups[0, 5].Activate("o_hoboStar");
            popups[1, 5].Activate("o_lost");
            popups[2, 5].Activate("o_speedCycle");
            popups[0, 6].Activate("o_masterThief");
            popups[1, 6].Activate("o_challengeNovice");
            popups[2, 6].Activate("o_challengePro");
            popups[0, 7].Activate("o_darkChampion");
            popups[1, 7].Activate("o_grindStar");
            popups[2, 7].Activate("o_iDontSuck");
            // This must match the cursor's starting cell, because CursorChangedAbsolute
            // unhighlights the old cell by index.
            popups[0, 0].SetHighlighted(true);

            instructions = new TextBox(menuFont, Strung.Get("objectivesscreen_instructions"), GetSize(FontSize.Small), 800, TextBoxAlign.Center);
            instructions.Position = new Vector2(360, 600);
            instructions.Color = new Color(180, 180, 180);
            instructions.SetOutline(1f, OutlineColor);
        }

        private ObjectiveCompletionLevel GetLevel(string name)
        {
            if (ObjectiveData.IsCompleted(name) == true)
            {
                return ObjectiveCompletionLevel.Complete;
            }
            else
            {
                return ObjectiveCompletionLevel.Incomplete;
            }
        }

        /// <summary>
        /// Responds to user KB control input to navigate the grid and back out
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // At most one action is handled per call. The checks return early in the order down,
            // up, left, right, so a direction press wins over cancel in the same frame.
            base.HandleInput(input);

            if (input.IsMenuDown(ControllingPlayer))
            {
                CursorChanged(0,1);
                return;
            }

            if (input.IsMenuUp(ControllingPlayer))
            {
                CursorChanged(0,-1);
                return;
            }

            if (input.IsMenuLeft(ControllingPlayer))
            {
                CursorChanged(-1, 0);
                return;
            }

            if (input.IsMenuRight(ControllingPlayer))
            {
                CursorChanged(1, 0);
                return;
            }

            PlayerIndex pIdx;
            if (input.IsMenuCancel(ControllingPlayer, out pIdx))
            {
                Main.GlobalAudio.PlayBasicCue("menu_back");
                ExitScreen();
            }
        }

        public override void MouseInput(Vector2 mousePosition, bool mouseClicked)
        {
            base.MouseInput(mousePosition, mouseClicked);

            // Hovering a cell moves the cursor there. Cells already highlighted are skipped, so
            // the rollover sound plays once on entering a cell, not every frame.
            for (int x = 0; x < popups.GetLength(0); x++)
            {
                for (int y = 0; y < popups.GetLength(1); y++)
                {
                    if (popups[x,y] != null && popups[x, y].MouseOver(mousePosition) == true)
                    {
                        if (popups[x,y].isHighlighted == false)
                        {
                            CursorChangedAbsolute(x, y);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Cheap matrix movement with wraparound, skipping empty cells
        /// </summary>
        private void CursorChanged(int xChange, int yChange)
        {
            // The target wraps around each axis. From (0,3), left gives newX = -1, which becomes
            // 2; from (1,7), down gives newY = 8, which becomes 0.
            int newX = cursorX + xChange;
            int newY = cursorY + yChange;

            if (newX < 0)
            {
                newX = popups.GetLength(0) - 1;
            }
            else if (newX > popups.GetLength(0) - 1)
            {
                newX = 0;
            }
                
            if (newY < 0)
            {
                newY = popups.GetLength(1) - 1;
            }
            else if (newY > popups.GetLength(1) - 1)
            {
                newY = 0;
            }
            
            // If the wrapped target is empty, the code keeps stepping in the pressed direction,
            // wrapping as it goes, until it finds a filled cell or returns to where it began.
            if (popups[newX, newY] == null)
            {
                if (xChange == -1)
                {
                    int originalX = newX;
                    while (true)
                    {
                        newX--;
                        if (newX < 0)
                        {
                            newX = popups.GetLength(0) - 1;
                        }
                        if (popups[newX, newY] != null)
                        {
                            break;
                        }
                        if (newX == originalX)
                        {
                            break;
                        }
                    }
                }
                else if (xChange == 1)
                {
                    int originalX = newX;
                    yChange = cursorY;
                    while (true)
                    {
                        newX++;
                        if (newX > popups.GetLength(0) - 1)
                        {
                            newX = 0;
                        }
                        if (popups[newX, newY] != null)
                        {
                            break;
                        }
                        if (newX == originalX)
                        {
                            break;
                        }
                    }
                }
                else if (yChange == -1)
                {
                    int originalY = newY;
                    while (true)
                    {
                        newY--;
                        if (newY < 0)
                        {
                            newY = popups.GetLength(1) - 1;
                        }
                        if (popups[newX, newY] != null)
                        {
                            break;
                        }
                        if (newY == originalY)
                        {
                            break;
                        }
                    }
                }
                else if (yChange == 1)
                {
                    int originalY = newY;
                    while (true)
                    {
                        newY++;
                        if (newY > popups.GetLength(1) - 1)
                        {
                            newY = 0;
                        }
                        if (popups[newX, newY] != null)
                        {
                            break;
                        }
                        if (newY == originalY)
                        {
                            break;
                        }
                    }
                }

                // If the whole row or column scanned is empty, the cursor stays put.
                if (popups[newX, newY] == null)
                {
                    return;
                }
            }

            CursorChangedAbsolute(newX, newY);
        }

        private void CursorChangedAbsolute(int newCursorX, int newCursorY)
        {
            // A request for the current cell does nothing, so it plays no sound and leaves the
            // highlight unchanged.
            if (cursorX != newCursorX || cursorY != newCursorY)
            {
                popups[cursorX, cursorY].SetHighlighted(false);
                cursorX = newCursorX;
                cursorY = newCursorY;
                popups[cursorX, cursorY].SetHighlighted(true);
                Main.GlobalAudio.PlayBasicCue("menu_rollover");
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Popups ease in seconds, so the frame time is converted here.
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            for (int x = 0; x < popups.GetLength(0); x++)
            {
                for (int y = 0; y < popups.GetLength(1); y++)
                {
                    if (popups[x, y] != null)
                    {
                        popups[x, y].Update(elapsed);
                    }
                }
            }

        }

        public override void DrawMenu(SpriteBatch spriteBatch, float localAlpha)
        {   
            // The grid and the overlay both use the same menu matrix, so the popup coordinates and
            // hit areas share one space with the mouse position given to MouseInput.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, (Main as Main).GetMenuMatrix(this));
            for (int x = 0; x < popups.GetLength(0); x++)
            {
                for (int y = 0; y < popups.GetLength(1); y++)
                {
                    if (popups[x,y] != null)
                    {
                        popups[x, y].Draw(spriteBatch, menuSheet, localAlpha);
                    }
                }
            }
            spriteBatch.End();

            //Overlay
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, (Main as Main).GetMenuMatrix(this));
            // The selected cell's description is passed to AddDescription every frame at the fixed
            // (180,540) spot, so it follows the cursor right away.
            AddDescription(popups[cursorX, cursorY].GetDescription(), descriptionPosition);
            instructions.Draw(spriteBatch, localAlpha);
            spriteBatch.End();
        }

    }
}
