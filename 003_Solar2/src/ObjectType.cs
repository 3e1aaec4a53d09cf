/*
 * Names three object kinds; Body is first, so it is the default value.
 */
namespace Solar2
{
    public enum ObjectType
    {
        Body,
        Ship,
        Turret,
    }
}
