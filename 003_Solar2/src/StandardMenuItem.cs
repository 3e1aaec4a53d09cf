/*
 * A menu entry with a yellow highlight box and outlined text whose size and color ease between
 * normal and highlighted via HighlightTransition; a separate selected state overrides the eased
 * values.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;
using Power;

namespace Solar2
{
    public class StandardMenuItem : MenuItem
    {
        private FontSize fontSize;
        private bool isSelected;
        public bool Special;

        /// <summary>
        /// The shorter constructors default the description to "" and the size to FontSize.Large.
        /// </summary>
        public StandardMenuItem(AudioManager audioManager, MenuItemSelected callback, SpriteFont font, string text)
            : this(audioManager, callback, font, text, "")
        {

        }
        public StandardMenuItem(AudioManager audioManager, MenuItemSelected callback, SpriteFont font, string text, string description)
            : this(audioManager, callback, font, text, description, FontSize.Large)
        {

        }

        public StandardMenuItem(AudioManager audioManager, MenuItemSelected callback, SpriteFont font, string text, string description, FontSize fontSize)
            : base(callback)
        {
            Description = description;
            this.fontSize = fontSize;

            TextBox = new TextBox(font, text, MenuScreen.GetSize(fontSize));
            TextBox.SetOutline(1f, MenuScreen.OutlineColor);

            // Eases over 0.15 on a quadratic in-out curve; Draw uses its Value as the highlight
            // amount H.
            HighlightTransition = new EasedFloat(0.15f, new EaseFunction(Ease.quadEaseInOut));

            SetAudio(audioManager, "menu_rollover", "menu_select");
        }

        public void SetSelected(bool isSelected)
        {
            this.isSelected = isSelected;
        }

        public override void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet, float alpha)
        {
            // The box opacity factor is 0.4 × H when unselected, so 0 at H = 0 and 0.4 at H = 1.
            // When selected it is 0.4 × H + 0.4, running from 0.4 to 0.8, and the color moves from
            // 30% to 60% of the way toward SolarYellow.
            Color hitAreaColor = MenuScreen.SolarYellow;
            float lowAdd = 0f;
            float highAdd = 0.4f;

            if (isSelected == true)
            {
                hitAreaColor = Color.Lerp(MenuScreen.MenuSelected, MenuScreen.SolarYellow, 0.3f + (0.3f * HighlightTransition.Value));
                lowAdd = 0.4f;
                highAdd = 0.4f;
            }
            spriteBatch.Draw(PowerMain.BlankTexture, HitArea, hitAreaColor * alpha * (highAdd * HighlightTransition.Value + lowAdd));

            // Both ends are the same color, so the lerp below yields MenuHeader for Special items
            // and MenuBasic otherwise, at any H.
            Color notSelectColor = Special ? MenuScreen.MenuHeader : MenuScreen.MenuBasic;
            Color selectColor = Special ? MenuScreen.MenuHeader : MenuScreen.MenuBasic;

            TextBox.Color = Color.Lerp(notSelectColor, selectColor, HighlightTransition.Value);
            TextBox.Scale = Vector2.Lerp(MenuScreen.GetSize(fontSize), MenuScreen.GetSizeHighlight(fontSize), HighlightTransition.Value);

            // Selected items ignore the transition and use the fixed MenuSelected color at full
            // highlight size.
            if (isSelected == true)
            {
                TextBox.Color = MenuScreen.MenuSelected;
                TextBox.Scale = MenuScreen.GetSizeHighlight(fontSize);
            }

            // Re-applies the current alignment after Scale was changed above, before the base
            // class draws.
            TextBox.SetAlign(TextBox.Align);

            base.Draw(spriteBatch, spriteSheet, alpha);
        }
    }
}
