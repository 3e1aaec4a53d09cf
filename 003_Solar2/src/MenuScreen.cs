/*
 * Base class for menu screens, which shares their assets, their fixed-position widgets and their
 * draw order. LoadContent loads the menu sprite sheet and font, and the AddBackItem, AddHeader and
 * AddDescription helpers use that font to build optional widgets at fixed positions.
 * InitializeStandardMenu and InitializeOptionsMenu stack a subclass's items vertically and give
 * each a hit area. Mouse input reaches the back item and the cursor only when mouse controls are
 * on. Draw is sealed: it runs the pre-render hook and the subclass's DrawMenu, then draws the
 * shared widgets and the cursor on top.
 */
using System;
using System.Collections.Generic;
using SpriteSheetRuntime;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Power;

namespace Solar2
{
    public abstract class MenuScreen : GameScreen
    {
        protected SpriteSheet menuSheet;
        protected Vector2 menuPosition = new Vector2(160.0f, 180.0f);
        /// <summary>
        /// Starts far to the top-left so the cursor sprite is drawn out of view until MouseInput
        /// first stores a real position.
        /// </summary>
        protected Vector2 mousePosition = new Vector2(-1000.0f, -1000.0f);
        protected SpriteFont menuFont;
        protected TextBox headerBox;
        /// <summary>
        /// Indexed by (int)FontSize, so the four entries must stay in the enum's order; any enum
        /// value above 3 would throw an out-of-range exception.
        /// </summary>
        public static Vector2[] FontSizes = new Vector2[]
        {
            new Vector2(0.315f, 0.315f), new Vector2(0.361f, 0.361f), new Vector2(0.431f, 0.431f), new Vector2(0.509f, 0.509f)
        };
        public static Vector2 GetSize(FontSize size)
        {
            return FontSizes[(int)size];
        }
        public static Vector2 GetSizeHighlight(FontSize size)
        {
            Vector2 retSize = FontSizes[(int)size];
            retSize.X *= 1.0f;
            return retSize;
        }
        public static Color SolarYellow = new Color(255, 255, 102);
        public static Color MenuBasic = Color.White;
        public static Color MenuHighlight = Color.White;
        public static Color MenuSelected = Color.OrangeRed;
        public static Color MenuHeader = Color.Orange;
        public static Color OutlineColor = new Color(40, 40, 40);
        public static Color DisabledText = new Color(80, 80, 80);
        public static Color DisabledBackground = new Color(60, 60, 60);

        protected ControlMenuItem backItem;
        protected TextBox description;
        /// <summary>
        /// Both transitions take 0.2 seconds, and opening any menu screen turns rumble off.
        /// </summary>
        public MenuScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(.2);
            TransitionOffTime = TimeSpan.FromSeconds(.2);
            Rumbler.DisableRumble();
        }
        /// <summary>
        /// menuFont is set only here, and the Add helpers pass it to new widgets, so they should be
        /// called after LoadContent.
        /// </summary>
        public override void LoadContent() 
        {
            menuSheet = Main.Content.Load<SpriteSheet>("Menus/menus");
            menuFont = Main.FontsContent["venus_30"];
        }
        public void AddBackItem()
        {
            AddBackItem(new MenuItemSelected(ExitScreen), Strung.Get("menu_back"));
        }
        public void AddBackItem(MenuItemSelected callback)
        {
            AddBackItem(callback, Strung.Get("menu_back"));
        }
        public void AddBackItem(string name)
        {
            AddBackItem(new MenuItemSelected(ExitScreen), name);
        }
        /// <summary>
        /// Every other overload ends here, with ExitScreen and the "menu_back" text as defaults.
        /// The prompt string depends on whether Xbox controls are active, and the item always sits
        /// at (220, 600).
        /// </summary>
        public void AddBackItem(MenuItemSelected callback, string name)
        {
            backItem = new ControlMenuItem(callback, menuFont, name,
                Solar2.Main.XboxControls ? Strung.Get("message_cancelx") : Strung.Get("message_cancel"));
            backItem.Position = new Vector2(220.0f, 600.0f);
            backItem.ControlHitArea(7, 7, 2, 0);
            backItem.SetAudio(Main.GlobalAudio, "menu_rollover", "menu_back");
        }
        public void AddHeader(string text)
        {
            headerBox = new TextBox(menuFont, text, GetSize(FontSize.Header));            
            headerBox.Color = MenuHeader;
            headerBox.Position = new Vector2(140.0f, 110.0f);
            headerBox.SetOutline(1.0f, OutlineColor);
        }
        public void AddDescription(string text)
        {
            AddDescription(text, new Vector2(180.0f, 500.0f));
        }
        public void AddDescription(string text, Vector2 pos)
        {
            AddDescription(text, 920.0f, pos);
        }
        public void AddDescription(string text, float textWidth)
        {
            AddDescription(text, textWidth, new Vector2(180.0f, 500.0f));
        }
        /// <summary>
        /// The text box is created once and then reused. Later calls only replace the text and
        /// position and rewrap, so textWidth takes effect only on the first call.
        /// </summary>
        public void AddDescription(string text, float textWidth, Vector2 pos)
        {
            if (description == null)
            {
                description = new TextBox(menuFont, null, GetSize(FontSize.Medium), textWidth, TextBoxAlign.Left);
                description.Color = SolarYellow;
                description.SetOutline(1.0f, OutlineColor);
            }
            description.Text = text;
            description.Position = pos;
            description.WrapText();
        }
        /// <summary>
        /// Items are spaced by the tallest item plus 4, and each spacer adds its offset to every
        /// item at or after its key. With itemHeight 30 and spacers {2: 20}, the y offsets are 0,
        /// 34, 88 and 122. Each hit area starts 5 left and 3 above the item and spans the widest
        /// width plus 10 by the height plus 2.
        /// </summary>
        public void InitializeStandardMenu<T>(Vector2 menuPos, List<T> menuItems, 
            Dictionary<int, float> spacers = null) where T : MenuItem
        {
            // find the maximum width and height of all the menu items provided
            int itemWidth = MenuItem.WidestWidth(menuItems);
            int itemHeight = MenuItem.HighestHeight(menuItems);
            // Position and set a hit area for each menu item based on its max width and max height
            for (int i = 0; i < menuItems.Count; i++)
            {
                float ySpacer = i * (itemHeight + 4);
                if (spacers != null)
                {
                    foreach (KeyValuePair<int, float> pair in spacers)
                        if (pair.Key <= i)
                            ySpacer += pair.Value;
                }
                menuItems[i].Position = menuPos + new Vector2(0.0f, ySpacer);
                menuItems[i].HitAreaOnSet(-5, -3, itemWidth + 10, itemHeight + 2);
            }
        }
        /// <summary>
        /// Uses a fixed width of 700 instead of the widest item and a row gap of 5. OptionsMenuItem
        /// entries get SetSlider after their position and hit area are assigned.
        /// </summary>
        public void InitializeOptionsMenu<T>(Vector2 menuPos, List<T> menuItems) where T : MenuItem
        {
            int itemWidth = 700;
            int itemHeight = MenuItem.HighestHeight(menuItems);
            for (int i = 0; i < menuItems.Count; i++)
            {
                menuItems[i].Position = menuPos + new Vector2(0.0f, i * (itemHeight + 5));                
                menuItems[i].HitAreaOnSet(-5, -3, itemWidth + 10, itemHeight + 2);
                if (menuItems[i] is OptionsMenuItem)
                    (menuItems[i] as OptionsMenuItem).SetSlider();
            }
        }
        public override void HandleInput(InputState input)
        {
            if (Solar2.Main.MouseControls)
                MouseInput(Main.GetMenuMouse(input), input.IsLeftMouseClick());
        }
        /// <summary>
        /// Overrides should call this base version, or the cursor position and the back item stop
        /// receiving input.
        /// </summary>
        public virtual void MouseInput(Vector2 mousePosition, bool mouseClicked)
        {
            this.mousePosition = mousePosition;
            if (backItem != null)
                backItem.MouseInput(mousePosition, mouseClicked);
        }
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (backItem != null)
                backItem.Update(elapsed);
            
        }
        /// <summary>
        /// TransitionAlpha is rescaled to 0 to 1, so 255 gives full opacity and 128 about half. The
        /// shared widgets are drawn after DrawMenu so they appear above the subclass's content. The
        /// cursor gets its own batch, scaled by 1/ScaleFactor, and is drawn last.
        /// </summary>
        public sealed override void Draw(GameTime gameTime)
        {
            SpriteBatch s = Main.SpriteBatch;
            float alpha = TransitionAlpha / 255.0f;
            DrawPreRenderTarget(s);
            // Foreground menu
            DrawMenu(s, alpha);
            s.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, Main.GetMenuMatrix(this));
                if (backItem != null)
                    backItem.Draw(s, menuSheet, alpha);
                if (headerBox != null)
                    headerBox.Draw(s, alpha);
                if (description != null)
                    description.Draw(s, alpha);
            s.End();

            if (Solar2.Main.MouseControls)
            {
                s.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, Main.GetMenuMatrix(this));
                s.Draw(menuSheet.Texture, mousePosition, menuSheet.GetAnimRect((int)MenuSheet.menu_mousecursor),
                        Color.White * alpha, 0.0f, Vector2.Zero, 1.0f / PowerMain.ScaleFactor, SpriteEffects.None, 1.0f);
                s.End();
            }
        }
        public virtual void DrawPreRenderTarget(SpriteBatch spriteBatch){ }
        public abstract void DrawMenu(SpriteBatch spriteBatch, float localAlpha);
    }
}
