/*
 * Plain data record: an objective's identifier, display name and description.
 */
namespace Solar2Runtime
{
    public class ObjectiveContentItem
    {
        public string Identifier;
        public string Name;
        public string Description;
    }
}
