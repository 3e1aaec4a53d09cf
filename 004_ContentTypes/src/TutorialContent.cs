/*
 * Holds the tutorial step records as one array, with no behavior of its own.
 */
namespace Solar2Runtime
{
    public class TutorialContent
    {
        public TutorialContentItem[] TutorialItems;
    }
}
