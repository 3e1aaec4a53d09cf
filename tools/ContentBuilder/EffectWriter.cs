namespace ContentBuilder
{
    public static class EffectWriter
    {
        public static void Write(string contentDir)
        {
        }
    }
}
