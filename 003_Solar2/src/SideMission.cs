/*
 * Base for side missions, which pass -1 as the mission indicator and get their per-frame checks
 * through UpdateSideMission.
 */
namespace Solar2
{
    public abstract class SideMission : Mission
    {
        public static string HerpyDerpy = "planet_collision";
        public SideMission(World world, string identifier, BodyType requiredPlayerBodyType, string[] requiredMissions) :
            base(world, identifier, requiredPlayerBodyType, -1, requiredMissions) { }
        public abstract void UpdateSideMission(float elapsed);
    }
}
