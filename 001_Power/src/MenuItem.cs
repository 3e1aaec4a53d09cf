/*
 * A single menu entry, drawn as a TextBox at Position, with a rectangular hit area used for mouse
 * picking. Mouse input drives highlighting, which eases HighlightTransition toward 1 or 0 and
 * plays the highlight cue once per change. A click inside the hit area plays the selected cue and
 * then invokes the callback. HitArea is Rectangle.Empty until one of the HitAreaOn methods runs,
 * and an empty rectangle contains no point, so the item cannot be hovered or clicked before that.
 * Update must be called every frame for the easing to advance. The static helpers measure the
 * largest text across a list of items for layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SpriteSheetRuntime;

namespace Power
{
    public class MenuItem
    {
        protected bool isHighlighted;
        /// <summary>
        /// Set to 0 through AbsoluteValue in the constructor, so a new item starts unhighlighted.
        /// SetHighlighted then sets Value to 0 or 1 as a target, and Update advances toward it.
        /// </summary>
        public EasedFloat HighlightTransition = new EasedFloat(1f, Ease.quadEaseInOut);
        private MenuItemSelected callback;
        public Rectangle HitArea = Rectangle.Empty;
        public string Description;
        public TextBox TextBox;
        /// <summary>
        /// Added both to the TextBox bounds when building HitArea and to the drawing position, so
        /// the two stay aligned.
        /// </summary>
        public Vector2 Position = Vector2.Zero;

        private AudioManager audioManager;
        string onHighlightedCue;
        string onSelectedCue;

        public MenuItem(MenuItemSelected callback)
        {
            this.callback = callback;
            HighlightTransition.AbsoluteValue = 0f;
        }

        /// <summary>
        /// Optional. Without it, or with a null cue name, the cue methods do nothing.
        /// </summary>
        public void SetAudio(AudioManager audioManager, string onHighlightedCue, string onSelectedCue)
        {
            this.audioManager = audioManager;
            this.onHighlightedCue = onHighlightedCue;
            this.onSelectedCue = onSelectedCue;
        }

        public void PlayHighlightedCue()
        {
            if (audioManager != null && onHighlightedCue != null)
                audioManager.PlayBasicCue(onHighlightedCue);
        }

        public void PlaySelectedCue()
        {
            if (audioManager != null && onSelectedCue != null)
                audioManager.PlayBasicCue(onSelectedCue);
        }

        /// <summary>
        /// Updates the highlight on every call, whether or not a click happened, then selects only
        /// if the click lands inside HitArea.
        /// </summary>
        public virtual void MouseInput(Vector2 mousePosition, bool mouseClicked)
        {
            bool mouseOver = MouseOver(mousePosition);
            SetHighlighted(mouseOver);
            if (mouseOver && mouseClicked)
                Selected();
        }

        public bool MouseOver(Vector2 mousePosition)
        {
            // Mouse coordinates are truncated toward zero before the containment test.
            return HitArea.Contains((int)mousePosition.X, (int)mousePosition.Y);
        }

        /// <summary>
        /// Unlike MouseInput, this leaves the highlight state unchanged. It returns true only when
        /// it actually selected the item.
        /// </summary>
        public bool MouseClicked(Vector2 mousePosition, bool mouseClicked)
        {
            if (MouseOver(mousePosition))
            {
                if (mouseClicked)
                {
                    Selected();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The cue plays before the callback runs. With a null callback, only the cue plays.
        /// </summary>
        public void Selected()
        {
            PlaySelectedCue();
            if (callback != null)
                callback();
            return;
        }

        /// <summary>
        /// Measures Text when it is non-empty and TextBuilder otherwise, then applies the TextBox
        /// scale. For example, a measured size of (100, 20) at scale (0.5, 0.5) gives (50, 10).
        /// </summary>
        public Vector2 TextSize()
        {
            Vector2 size;
            if (!string.IsNullOrEmpty(TextBox.Text))
                size = TextBox.Font.MeasureString(TextBox.Text);
            else
                size = TextBox.Font.MeasureString(TextBox.TextBuilder);

            size.X *= TextBox.Scale.X;
            size.Y *= TextBox.Scale.Y;
            return size;
        }

        public void HitAreaOnTextBox(int buffer)
        {
            HitAreaOnTextBox(buffer, buffer, buffer, buffer);
        }

        public void HitAreaOnTextBox(int bufferLeft, int bufferRight, int bufferUp, int bufferDown)
        {
            // The TextBox bounds are shifted by Position and then grown by the buffers. For
            // example, bounds (0, 0, 100, 20), Position (50, 40) and all buffers 5 give X 45, Y
            // 35, width 110, height 30.
            HitArea = TextBox.BoundingRectangle();
            HitArea.X += (int)Position.X;
            HitArea.Y += (int)Position.Y;
            HitArea.X -= bufferLeft;
            HitArea.Y -= bufferUp;
            HitArea.Width += (bufferLeft + bufferRight);
            HitArea.Height += (bufferUp + bufferDown);
        }

        public void HitAreaOnSet(int xAdd, int yAdd, int width, int height)
        {
            // Keeps the text's shifted top-left corner plus the offsets, but replaces the size
            // entirely with width and height, so the text's measured size is ignored.
            HitArea = TextBox.BoundingRectangle();
            HitArea.X += (int)Position.X;
            HitArea.Y += (int)Position.Y;
            HitArea.X += xAdd;
            HitArea.Y += yAdd;
            HitArea.Width = width;
            HitArea.Height = height;
        }

        /// <summary>
        /// State changes only on a real transition, so repeated calls with true do not replay the
        /// cue. Unhighlighting plays no cue.
        /// </summary>
        public virtual void SetHighlighted(bool newIsHighlighted)
        {
            if (newIsHighlighted && !isHighlighted)
            {
                HighlightTransition.Value = 1f;
                isHighlighted = newIsHighlighted;
                PlayHighlightedCue();
            }
            else if (!newIsHighlighted && isHighlighted)
            {
                HighlightTransition.Value = 0f;
                isHighlighted = newIsHighlighted;
            }
        }

        public virtual void Update(float elapsed)
        {
            HighlightTransition.Update(elapsed);
        }

        public virtual void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet, float alpha)
        {
            TextBox.Draw(spriteBatch, Position, alpha);
        }

        /// <summary>
        /// Returns 0 for an empty list. The widest width is truncated to an int.
        /// </summary>
        public static int WidestWidth<T>(List<T> menuItems) where T : MenuItem
        {
            float thatWidth = 0f;
            float thisWidth;
            foreach (T menuItem in menuItems)
            {
                thisWidth = menuItem.TextSize().X;
                if (thisWidth > thatWidth)
                    thatWidth = thisWidth;
            }
            return (int)thatWidth;
        }

        /// <summary>
        /// Same scan as WidestWidth, but over the heights: 0 for an empty list, truncated to an
        /// int.
        /// </summary>
        public static int HighestHeight<T>(List<T> menuItems) where T : MenuItem
        {
            float thatHeight = 0f;
            float thisHeight;
            foreach (T menuItem in menuItems)
            {
                thisHeight = menuItem.TextSize().Y;
                if (thisHeight > thatHeight)
                    thatHeight = thisHeight;
            }
            return (int)thatHeight;
        }
    }
}
