/*
 * Lists the kinds of object that can be kept out, plus Nothing.
 */
namespace Solar2
{
    public enum QuarantineType
    {
        NoFreeAsteroids,
        NoFreePlanets,
        NoSolarSystems,
        NoBlackHoles,
        NoNomads,
        Nothing,
    }
}
