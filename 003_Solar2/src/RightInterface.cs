/*
 * Shows short notification popups stacked down the top-right corner of the screen, such as
 * objective completion notices and general messages. RightInterface owns a fixed pool of nine
 * RightPopup instances; Add methods take a free one from the pool and activate it, and each popup
 * returns itself to the pool through RemoveInstantPopup once it has faded out. Every frame Update
 * gives each pooled popup a slot offset of 70 pixels per index, and Draw renders them all in one
 * SpriteBatch pass under a scale-and-translate matrix. SetViewport must be called with the current
 * viewport to size that margin and scale.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;
using Power;

namespace Solar2
{
    /// <summary>
    /// One reusable popup: an icon plus a yellow headline (OverBox) and a coloured sub-line
    /// (UnderBox), fading in on activation and fading out when its time runs out or BeginFadeOut is
    /// called.
    /// </summary>
    public class RightPopup : IDrawableObject
    {
        RightInterface manager;

        SpriteFont font;
        public TextBox OverBox;
        public TextBox UnderBox;
        /// <summary>
        /// -1 means no icon; Draw skips the sprite in that case.
        /// </summary>
        int iconIndex = -1;

        /// <summary>
        /// Seconds since activation, counted only when totalTime is positive.
        /// </summary>
        float time = 0f;
        float totalTime;

        Color color;
        bool fadingOut = false;

        /// <summary>
        /// Opacity applied to the panel, both text boxes and the icon; its transition time is set
        /// to 1 in the constructor, which the fade-out lead in Update relies on.
        /// </summary>
        private EasedFloat alpha = new EasedFloat(1f, Ease.quadEaseInOut);
        /// <summary>
        /// Receives the slot offset every Update and is read back in Draw as the popup's origin.
        /// </summary>
        private DynamicEasedVector localPosition = new DynamicEasedVector(15f);
        private Color solarYellow = MenuScreen.SolarYellow;

        public RightPopup(RightInterface manager, SpriteFont font)
        {
            this.manager = manager;
            this.font = font;
            alpha.TransitionTime = 1f;

            OverBox = new TextBox(font, null, new Vector2(0.8f, 1f), 280, TextBoxAlign.Right);
            UnderBox = new TextBox(font, null, new Vector2(0.8f, 1f), 280, TextBoxAlign.Right);

            OverBox.SetOutline(1f, MenuScreen.OutlineColor);
            UnderBox.SetOutline(1f, MenuScreen.OutlineColor);

            OverBox.Position = new Vector2(70f, 10f);
            UnderBox.Position = new Vector2(70f, 36f);
        }

        /// <summary>
        /// Plain variant: white sub-line text and white background colour.
        /// </summary>
        public void Activate(int iconIndex, string overMessage, string underMessage, float totalTime)
        {
            Activate(iconIndex, overMessage, underMessage, totalTime, Color.White, Color.White);
        }

        /// <summary>
        /// Resets the timer, text, colours and fade state, so a pooled popup can be reused without
        /// leftovers from its last use.
        /// </summary>
        public void Activate(int iconIndex, string overMessage, string underMessage, float totalTime, 
            Color underTextColor, Color backgroundColor)
        {
            this.totalTime = totalTime;
            this.iconIndex = iconIndex;
            time = 0;
            
            color = backgroundColor;

            OverBox.Text = overMessage;
            UnderBox.Text = underMessage;

            OverBox.SetAlign(TextBoxAlign.Right);
            UnderBox.SetAlign(TextBoxAlign.Right);

            OverBox.Color = solarYellow;
            UnderBox.Color = underTextColor;

            // Snaps opacity to fully transparent, then sets 1 as the value to ease toward, so each
            // activation fades in from nothing.
            alpha.AbsoluteValue = 0f;
            alpha.Value = 1f;

            fadingOut = false;
        }

        /// <summary>
        /// Sets the flag first so Update stops retriggering the fade and starts checking for
        /// removal.
        /// </summary>
        public void BeginFadeOut()
        {
            fadingOut = true;

            alpha.Value = 0f;
        }

        /// <summary>
        /// Must be called each frame with the slot offset; it drives the easing, the timeout and
        /// the return to the pool.
        /// </summary>
        public void Update(float elapsed, Vector2 pos)
        {
            localPosition.Value = pos;
            alpha.Update(elapsed);
            localPosition.Update(elapsed);

            // A totalTime of 0 or less means no timeout: the popup stays until BeginFadeOut is
            // called from outside.
            if (totalTime > 0)
            {
                time += elapsed;
                // The fade-out starts one second before totalTime, matching the one-second
                // transition, so the popup is gone at about totalTime; for example, with totalTime
                // 10 the fade starts once time passes 9.
                if (time > totalTime - 1f && !fadingOut)
                {
                    BeginFadeOut();
                }
            }

            // Once faded below 0.01 the popup hands itself back to the manager's pool, freeing it
            // for the next Add call.
            if (fadingOut && alpha.Value < 0.01f)
            {
                manager.RemoveInstantPopup(this);
            }
        }

        public void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet)
        {
            Vector2 position = localPosition.Value;

            // Truncates to whole pixels so text and sprites are not sampled between pixels.
            position.X = (int)position.X;
            position.Y = (int)position.Y;

            // Backdrop panel the size of BackgroundSize, drawn in white at a tenth of the current
            // opacity.
            spriteBatch.Draw(PowerMain.BlankTexture, new Rectangle((int)position.X, (int)position.Y, 360, 64), Color.White * 
                alpha.Value * 0.1f);
            
            UnderBox.SetAlign(TextBoxAlign.Right);
            OverBox.SetAlign(TextBoxAlign.Right);

            OverBox.Draw(spriteBatch, position, alpha.Value);
            UnderBox.Draw(spriteBatch, position, alpha.Value);

            // The icon is drawn at the popup origin using the sprite's own origin, so its
            // placement depends on that frame's origin in the sheet.
            if (iconIndex != -1)
            {
                spriteBatch.Draw(spritesheet.Texture, position, spritesheet.GetAnimRect(iconIndex), Color.White * 
                    alpha.Value, 0f, spritesheet.GetAnimOrigin(iconIndex), 1, SpriteEffects.None, 1);
            }
        }
    }

    /// <summary>
    /// Owns the popup pool and positions and renders the popups in screen space; the static
    /// position and scale are shared by every instance.
    /// </summary>
    public class RightInterface : IDrawableObject
    {
        /// <summary>
        /// Margin from the top-right corner in pixels; SetViewport overwrites this default.
        /// </summary>
        public static Vector2 InterfacePosition = new Vector2(100);
        public static float InterfaceScale = 1;
        public static readonly Vector2 BackgroundSize = new Vector2(360, 64);

        /// <summary>
        /// Fixed pool of nine popups; once all are in use, the Add methods return null instead of
        /// growing it.
        /// </summary>
        private GenericPool<RightPopup> popupPool;

        public World world;

        public RightInterface(World world)
        {
            this.world = world;
            RightPopup[] popups = new RightPopup[9];
            for (int i = 0; i < popups.Length; i++)
            {
                // All popups share the "venus_12" font from the main content, so
                // world.epsilon.Main must already be loaded when this constructor runs.
                popups[i] = new RightPopup(this, world.epsilon.Main.FontsContent["venus_12"]);
            }
            popupPool = new GenericPool<RightPopup>(popups);
        }

        /// <summary>
        /// Computes the margin and scale for a viewport: at 1280x720 or larger the scale stays 1
        /// and the margin grows with width; below that everything scales down proportionally.
        /// </summary>
        public static void SetViewport(Viewport viewport)
        {
            if (viewport.Width >= 1280 && viewport.Height >= 720)
            {
                // Width factor is 0 at 1280 and 1 at 1920, so 1920 wide gives X = 20 + 60 = 80 and
                // Y = 40 + 40 = 80; the vertical margin follows width, not height.
                float width = (viewport.Width - 1280f) / 640f;
                InterfacePosition.X = (int)Math.Floor(20 + width*60);
                InterfacePosition.Y = (int)Math.Floor(40 + width*40);
                InterfaceScale = 1f;
            }
            else
            {
                // Smaller screens scale margins and size by their ratio to 1280x720; for example,
                // 960x540 gives X 15, Y 30 and scale 0.75.
                InterfacePosition.X = (int)Math.Floor(20f * viewport.Width / 1280f);
                InterfacePosition.Y = (int)Math.Floor(40f * viewport.Height / 720f);
                InterfaceScale = (float)viewport.Height / 720f;
            }
        }

        // Objective updates
        public RightPopup AddObjectivePopup(string objName, ObjectiveCompletionLevel level)
        {
            // Returns null when no popup is free, so callers must handle a missing popup.
            if (popupPool.IsPoolEmpty())
            {
                return null;
            }
            Color color = Color.White;
            string underText = "";
            // Complete gives green with the "complete" text and Incomplete gives red with the
            // "incomplete" text; any other level keeps white and an empty sub-line.
            switch (level)
            {
                case ObjectiveCompletionLevel.Complete:
                    color = Color.LightGreen;
                    underText = Strung.Get("menu_complete");
                    break;
                case ObjectiveCompletionLevel.Incomplete:
                    color = Color.Red;
                    underText = Strung.Get("menu_incomplete");
                    break;
                default:
                    break;
            }

            // The sub-line text is the level colour blended 10% toward white; the unblended colour
            // is passed as the background colour.
            var mixcolor = Color.Lerp(color, Color.White, 0.1f);

            RightPopup popup = popupPool.GetNextItem();
            // Objective popups time out after 10 seconds, so they start fading at 9.
            popup.Activate(ObjectiveData.GetIcon(objName), Strung.Get(ObjectiveData.GetName(objName)), underText, 10, mixcolor, color);
            return popup;
        }

        // Additional popups
        public RightPopup AddBasicPopup(int iconIndex, string overMessage, string underMessage = null, float totalTime = 0f)
        {
            // With the default totalTime of 0 the popup never times out, so the caller must keep
            // the returned popup and call BeginFadeOut on it.
            if (popupPool.IsPoolEmpty())
            {
                return null;
            }
            RightPopup popup = popupPool.GetNextItem();
            popup.Activate(iconIndex, overMessage, underMessage, totalTime);

            return popup;
        }

        /// <summary>
        /// Called by a popup once its fade-out completes; callers do not need to call it
        /// themselves.
        /// </summary>
        public void RemoveInstantPopup(RightPopup popup)
        {
            popupPool.ReturnItem(popup);
        }

        #region Update/Draw
        /// <summary>
        /// Index i sets the vertical offset i * 70, so each 64-pixel panel sits in a slot with a
        /// 6-pixel gap below it.
        /// </summary>
        public void Update(float elapsed)
        {
            for (int i = 0; i < popupPool.Count; i++)
            {
                popupPool[i].Update(elapsed, new Vector2(0, (i * 70)));
            }
        }

        /// <summary>
        /// Draws nothing while the game is paused; otherwise draws the popups in their own
        /// Begin/End pair.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet)
        {
            if (world.epsilon.isPaused) return;

            Vector2 position;
            Matrix matrix;

            Rectangle rectangle = spriteBatch.GraphicsDevice.Viewport.Bounds;

            // Anchors at the viewport's top-right corner, then moves down by the margin and left
            // by the margin plus the scaled panel width, so a panel's right edge sits
            // InterfacePosition.X in from the screen edge.
            position = new Vector2(rectangle.Right, spriteBatch.GraphicsDevice.Viewport.Bounds.Top);

            position.Y += InterfacePosition.Y;

            position.X -= InterfacePosition.X;

            position.X -= BackgroundSize.X * InterfaceScale;

            // Scales the popups' local coordinates first, then translates them to the anchor, so
            // slot offsets and panel sizes shrink along with InterfaceScale.
            matrix = Matrix.Identity
                * Matrix.CreateScale(InterfaceScale, InterfaceScale, 0)
                * Matrix.CreateTranslation(new Vector3(position, 0));

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, matrix);

            // Popups
            for (int i = 0; i < popupPool.Count; i++)
            {
                popupPool[i].Draw(spriteBatch, spriteSheet);
            }
            spriteBatch.End();


        }
        #endregion
    }
}
