using System;
using System.IO;

namespace ContentBuilder
{
    /// <summary>
    /// Writes Solar2Content (the game's placeholder content) from the text sources in the repository.
    /// Usage: ContentBuilder &lt;Solar2Content folder&gt;
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: ContentBuilder <Solar2Content folder>");
                return 1;
            }

            string contentDir = Path.GetFullPath(args[0]);
            Directory.CreateDirectory(contentDir);

            SheetWriter.Write(contentDir);
            EffectWriter.Write(contentDir);
            AudioWriter.Write(contentDir);
            return 0;
        }
    }
}
