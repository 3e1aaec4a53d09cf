// Stand-in for the EasyStorage library (the save device XNA games use), which cannot be had here.
// EasyStorage shows its own prompts in the languages a game supports; the stand-in shows none and keeps the list.
namespace EasyStorage
{
    public static class EasyStorageSettings
    {
        /// <summary>
        /// The languages the game supports (English when never set).
        /// </summary>
        public static Language[] SupportedLanguages = new Language[] { Language.English };

        public static void SetSupportedLanguages(params Language[] languages)
        {
            SupportedLanguages = languages;
        }
    }
}
