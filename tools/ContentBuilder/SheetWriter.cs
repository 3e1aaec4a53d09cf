namespace ContentBuilder
{
    public static class SheetWriter
    {
        public static void Write(string contentDir)
        {
        }
    }
}
