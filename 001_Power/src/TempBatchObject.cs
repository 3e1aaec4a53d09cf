/*
 * Holds one pooled sprite draw; GraphicsManager fills these in DrawIntoTempBuffer, sorts them,
 * draws the active ones, then calls Clear so each can be reused.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Power {
    public class TempBatchObject : IComparable<TempBatchObject> {
        public Texture2D texture;
        public Vector2 position;
        public Rectangle sourceRectangle;
        public Color color;
        public float rotation;
        public Vector2 origin;
        public Vector2 scale;
        public SpriteEffects effects;
        public float layerDepth;
        public bool active;

        /// <summary>
        /// Only texture and active are reset, since every other field is overwritten on the next
        /// fill.
        /// </summary>
        public void Clear() {
            texture = null;
            active = false;
        }

        /// <summary>
        /// Active entries sort before inactive ones, so the first activeObjects entries are the
        /// ones drawn; among active entries, a higher layerDepth comes first, so 0.9 precedes 0.2.
        /// </summary>
        public int CompareTo(TempBatchObject other) {
            // If there isno active
            if (!other.active && !active)
                return 0;
            // If there is no active
            if (!other.active && active)
                return -1;
            else if (!active && other.active)
                return 1;

            // Otherwise do the regluar comparison
            return other.layerDepth.CompareTo(this.layerDepth);
        }
    }
}
