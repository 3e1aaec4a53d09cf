using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;
using Xunit;

namespace Solar2.Tests
{
    /// <summary>
    /// TextBox layout and ConcatFormat. The font is made in code: every character is
    /// 10 wide and lines are 20 high (measuring needs no texture).
    /// </summary>
    public class TextBoxTests
    {
        /// <summary>
        /// Printable ASCII ' ' to '~', each with kerning (0, 10, 0): advance 10, no bearings.
        /// </summary>
        internal static SpriteFont MakeFont()
        {
            List<char> characters = new List<char>();
            List<Rectangle> rectangles = new List<Rectangle>();
            List<Vector3> kerning = new List<Vector3>();
            for (char c = ' '; c <= '~'; c++)
            {
                characters.Add(c);
                rectangles.Add(Rectangle.Empty);
                kerning.Add(new Vector3(0, 10, 0));
            }
            // Line spacing 20, spacing 0 and no default character, so text here stays within ' '
            // to '~'; the texture is null because only measuring is done.
            return new SpriteFont(null, rectangles, rectangles, characters, 20, 0, kerning, null);
        }

        [Fact]
        public void WrapTextBreaksAtSpacesToFitTheWidth()
        {
            // Width 55: "aa bb" is 50 and fits, "aa bb cc" is 80 and does not; "dddddddd" is 80 on
            // its own.
            TextBox box = new TextBox(MakeFont(), "aa bb cc dddddddd\nee", Vector2.One, 55f);
            box.WrapText();
            // A word wider than the box gets its own line; breaks already in the text stay.
            Assert.Equal("aa bb\ncc\ndddddddd\nee", box.Text);
        }

        [Fact]
        public void SetAlignOffsetsLinesWithinTheWidth()
        {
            TextBox box = new TextBox(MakeFont(), null, Vector2.One, 100f, TextBoxAlign.Right);
            box.Position = new Vector2(5, 7);
            box.TextBuilder.Append("abcd");
            box.SetAlign();
            // Right-aligned: 5 + 100 − 40 = 65 for 40-wide text in a 100-wide box.
            Assert.Equal(new Rectangle(65, 7, 40, 20), box.BoundingRectangle());

            // New text keeps the old offsets until it is aligned again.
            box.TextBuilder.Clear();
            box.TextBuilder.Append("ab");
            Assert.Equal(65, box.BoundingRectangle().X);

            box.Text = "abcd\nab";
            box.SetAlign(TextBoxAlign.Center);
            // Centred on the widest line: 5 + (100 − 40) / 2 = 35; two lines make it 40 high.
            Assert.Equal(new Rectangle(35, 7, 40, 40), box.BoundingRectangle());

            // With no width, centred text is centred on Position.
            box.TextBoxWidth = 0f;
            box.SetAlign();
            // 5 − 40 / 2 = −15.
            Assert.Equal(new Rectangle(-15, 7, 40, 40), box.BoundingRectangle());
        }

        [Fact]
        public void ConcatFormatAppendsLikeStringFormat()
        {
            StringBuilder builder = new StringBuilder("x ");
            // "{{" and "}}" stay literal braces, and {1:00} pads 5 to two digits.
            builder.ConcatFormat("{0}/{1:00} {{ok}}", 7, 5);
            builder.ConcatFormat("{0}%", 2.5f);
            builder.ConcatFormat("FPS: {0} GC: {1} Update: {2}ms Draw: {3}ms", 60, "two", 1.5f, 3L);
            Assert.Equal("x " + string.Format("{0}/{1:00} {{ok}}", 7, 5) + string.Format("{0}%", 2.5f)
                + string.Format("FPS: {0} GC: {1} Update: {2}ms Draw: {3}ms", 60, "two", 1.5f, 3L), builder.ToString());

            // An index past the arguments and an unclosed brace both throw, as string.Format does.
            Assert.Throws<FormatException>(() => builder.ConcatFormat("{1}", 5));
            Assert.Throws<FormatException>(() => builder.ConcatFormat("{0", 5));
        }
    }
}
