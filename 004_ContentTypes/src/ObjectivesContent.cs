/*
 * Holds the objective records as one array, with no behavior of its own.
 */
namespace Solar2Runtime
{
    public class ObjectivesContent
    {
        public ObjectiveContentItem[] ObjectiveItems;
    }
}
