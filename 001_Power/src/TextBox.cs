using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Power
{
    /// <summary>
    /// How the lines of a TextBox sit inside its width.
    /// </summary>
    public enum TextBoxAlign
    {
        Left,
        Center,
        Right,
    }

    /// <summary>
    /// A piece of SpriteFont text with a position, scale, colour, optional outline,
    /// word wrapping to a width and left, centred or right aligned lines.
    /// The text is Text when it is set, otherwise TextBuilder (for text that changes
    /// every frame). Line offsets are worked out by SetAlign (and WrapText) from the
    /// text at that moment, so set the align after setting the text.
    /// </summary>
    public class TextBox
    {
        #region Fields

        public SpriteFont Font;
        public string Text;
        public StringBuilder TextBuilder = new StringBuilder();
        public Vector2 Position = Vector2.Zero;
        public Vector2 Scale = Vector2.One;
        public Color Color = Color.White;
        public float Alpha = 1f;

        /// <summary>
        /// The width the lines wrap to and align in. With a width of zero, centred text
        /// is centred on Position and right aligned text ends at Position.
        /// </summary>
        public float TextBoxWidth;

        /// <summary>
        /// Only SetAlign changes align, so the stored offsets always match it.
        /// </summary>
        TextBoxAlign align;
        public TextBoxAlign Align
        {
            get { return align; }
        }

        float outlineWidth;
        Color outlineColor;

        // Horizontal offset of each line, from the last SetAlign.
        readonly List<float> lineOffsets = new List<float>();
        // Holds one line at a time while measuring and drawing.
        readonly StringBuilder lineBuilder = new StringBuilder();

        /// <summary>
        /// There are eight offsets, including diagonals. A diagonal is scaled on both axes: width 2
        /// gives (2, 2).
        /// </summary>
        static readonly Vector2[] outlineDirections = new Vector2[]
        {
            new Vector2(-1, -1), new Vector2(0, -1), new Vector2(1, -1), new Vector2(-1, 0),
            new Vector2(1, 0), new Vector2(-1, 1), new Vector2(0, 1), new Vector2(1, 1)
        };

        #endregion

        #region Initialization

        public TextBox(SpriteFont font, string text, Vector2 scale)
            : this(font, text, scale, 0f, TextBoxAlign.Left)
        {
        }

        public TextBox(SpriteFont font, string text, Vector2 scale, float textBoxWidth)
            : this(font, text, scale, textBoxWidth, TextBoxAlign.Left)
        {
        }

        public TextBox(SpriteFont font, string text, Vector2 scale, float textBoxWidth, TextBoxAlign align)
        {
            Font = font;
            Text = text;
            Scale = scale;
            TextBoxWidth = textBoxWidth;
            // This measures the text, so the font must already be set.
            SetAlign(align);
        }

        #endregion

        #region Text lines

        bool UsesText
        {
            // An empty Text counts as unset, so setting Text to "" switches drawing to
            // TextBuilder.
            get { return !string.IsNullOrEmpty(Text); }
        }

        int TextLength
        {
            get { return UsesText ? Text.Length : TextBuilder.Length; }
        }

        char CharAt(int index)
        {
            return UsesText ? Text[index] : TextBuilder[index];
        }

        /// <summary>
        /// Puts the line starting at lineStart into lineBuilder; returns where the next line starts
        /// (past the end of the text for the last line).
        /// </summary>
        int ReadLine(int lineStart)
        {
            int length = TextLength;
            int lineEnd = lineStart;
            // Only '\n' breaks a line. A '\r' stays in the line and is measured and drawn.
            while (lineEnd < length && CharAt(lineEnd) != '\n')
            {
                lineEnd++;
            }

            lineBuilder.Clear();
            if (UsesText)
                lineBuilder.Append(Text, lineStart, lineEnd - lineStart);
            else
                lineBuilder.Append(TextBuilder, lineStart, lineEnd - lineStart);

            // This skips the '\n'. After the last line it returns TextLength + 1, which ends the
            // do-while loops.
            return lineEnd + 1;
        }

        float LineHeight
        {
            get { return Font.LineSpacing * Scale.Y; }
        }

        #endregion

        #region Layout

        /// <summary>
        /// Aligns the lines of the current text again, with the current align.
        /// </summary>
        public void SetAlign()
        {
            SetAlign(align);
        }

        /// <summary>
        /// Sets the align and works out each line's offset from the current text,
        /// scale and TextBoxWidth.
        /// </summary>
        public void SetAlign(TextBoxAlign newAlign)
        {
            align = newAlign;
            lineOffsets.Clear();

            int lineStart = 0;
            do
            {
                // There is always at least one line: empty text gives one empty line. "ab\n" gives
                // "ab" and then an empty line, since ReadLine(0) returns 3, which is still <= 3.
                lineStart = ReadLine(lineStart);
                float lineWidth = Font.MeasureString(lineBuilder).X * Scale.X;

                switch (align)
                {
                    case TextBoxAlign.Left: lineOffsets.Add(0f); break;
                    case TextBoxAlign.Center: lineOffsets.Add((TextBoxWidth - lineWidth) / 2f); break;
                    case TextBoxAlign.Right: lineOffsets.Add(TextBoxWidth - lineWidth); break;
                }
            }
            while (lineStart <= TextLength);
        }

        /// <summary>
        /// Breaks Text into lines at spaces so that no line is wider than TextBoxWidth
        /// (a single word wider than that gets a line of its own), keeping the line
        /// breaks already in the text, then aligns the new lines.
        /// </summary>
        public void WrapText()
        {
            float spaceWidth = Font.MeasureString(" ").X * Scale.X;
            // This reads Text only, never TextBuilder, and a null Text throws here.
            StringBuilder wrapped = new StringBuilder(Text.Length + 16);

            string[] paragraphs = Text.Split('\n');
            for (int p = 0; p < paragraphs.Length; p++)
            {
                if (p > 0)
                    wrapped.Append('\n');

                float lineWidth = 0f;
                bool lineEmpty = true;
                // Two spaces in a row give an empty word, so runs of spaces are kept within a
                // line.
                foreach (string word in paragraphs[p].Split(' '))
                {
                    float wordWidth = Font.MeasureString(word).X * Scale.X;
                    if (!lineEmpty && lineWidth + spaceWidth + wordWidth > TextBoxWidth)
                    {
                        wrapped.Append('\n');
                        lineWidth = 0f;
                        lineEmpty = true;
                    }
                    if (!lineEmpty)
                    {
                        wrapped.Append(' ');
                        lineWidth += spaceWidth;
                    }
                    wrapped.Append(word);
                    lineWidth += wordWidth;
                    lineEmpty = false;
                }
            }

            Text = wrapped.ToString();
            // The wrapped lines have new widths, so the offsets are worked out again.
            SetAlign();
        }

        /// <summary>
        /// Draws the text with an outline of the given width (in pixels) around it.
        /// </summary>
        public void SetOutline(float width, Color color)
        {
            outlineWidth = width;
            outlineColor = color;
        }

        /// <summary>
        /// The area the aligned text covers, relative to the origin Position is given in
        /// (add the offset passed to Draw to place it on screen).
        /// </summary>
        public Rectangle BoundingRectangle()
        {
            float left = float.MaxValue;
            float right = float.MinValue;
            int lineCount = 0;

            int lineStart = 0;
            do
            {
                lineStart = ReadLine(lineStart);
                float lineWidth = Font.MeasureString(lineBuilder).X * Scale.X;
                float offset = LineOffset(lineCount);
                left = Math.Min(left, offset);
                right = Math.Max(right, offset + lineWidth);
                lineCount++;
            }
            while (lineStart <= TextLength);

            // The int casts truncate. left can be negative for centred or right aligned text.
            return new Rectangle((int)(Position.X + left), (int)Position.Y, (int)(right - left), (int)(lineCount * LineHeight));
        }

        float LineOffset(int line)
        {
            // Lines added since the last SetAlign start at the left edge.
            return line < lineOffsets.Count ? lineOffsets[line] : 0f;
        }

        #endregion

        #region Draw

        /// <summary>
        /// Draws at Position with Alpha.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            Draw(spriteBatch, Vector2.Zero, Alpha);
        }

        /// <summary>
        /// Draws at Position with the given alpha.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, float alpha)
        {
            Draw(spriteBatch, Vector2.Zero, alpha);
        }

        /// <summary>
        /// Draws at Position moved by offset (the position of whatever holds the box), with the given alpha.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, Vector2 offset, float alpha)
        {
            // Color * float scales all four channels, the premultiplied form SpriteBatch's default
            // alpha blending expects.
            Color textColor = Color * alpha;
            Color edgeColor = outlineColor * alpha;

            int line = 0;
            int lineStart = 0;
            do
            {
                lineStart = ReadLine(lineStart);
                Vector2 linePosition = Position + offset + new Vector2(LineOffset(line), line * LineHeight);

                // The outline is drawn first so the text lands on top. It costs eight extra
                // DrawString calls per line.
                if (outlineWidth > 0f)
                {
                    for (int i = 0; i < outlineDirections.Length; i++)
                    {
                        spriteBatch.DrawString(Font, lineBuilder, linePosition + outlineDirections[i] * outlineWidth, edgeColor,
                            0f, Vector2.Zero, Scale, SpriteEffects.None, 0f);
                    }
                }
                spriteBatch.DrawString(Font, lineBuilder, linePosition, textColor, 0f, Vector2.Zero, Scale, SpriteEffects.None, 0f);

                line++;
            }
            while (lineStart <= TextLength);
        }

        #endregion
    }
}
