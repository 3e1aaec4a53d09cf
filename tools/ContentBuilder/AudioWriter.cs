namespace ContentBuilder
{
    public static class AudioWriter
    {
        public static void Write(string contentDir)
        {
        }
    }
}
