/*
 * Data record for one tutorial step, read by the XNA content serializer: two wait times plus up to
 * three text lines, each with an Xbox variant and an integer color.
 */
using Microsoft.Xna.Framework.Content;

namespace Solar2Runtime
{
    public class TutorialContentItem
    {
        /// <summary>
        /// These two fields lack the Optional flag, so the serializer expects both in every item.
        /// </summary>
        public float WaitTime;
        public float WaitTimeAfterResponse;

        /// <summary>
        /// An omitted optional element keeps its default: strings stay null and colors stay 0.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public string Line1;

        [ContentSerializer(Optional = true)]
        public string Line1Xbox;

        [ContentSerializer(Optional = true)]
        public int Line1Color;

        [ContentSerializer(Optional = true)]
        public string Line2;

        [ContentSerializer(Optional = true)]
        public string Line2Xbox;

        [ContentSerializer(Optional = true)]
        public int Line2Color;

        [ContentSerializer(Optional = true)]
        public string Line3;

        [ContentSerializer(Optional = true)]
        public string Line3Xbox;

        [ContentSerializer(Optional = true)]
        public int Line3Color;
    }
}
