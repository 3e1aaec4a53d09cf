// Stand-in for the EasyStorage library (the save device XNA games use), which cannot be had here.
// The languages a game can tell EasyStorage it supports (EasyStorageSettings.SetSupportedLanguages).
namespace EasyStorage
{
    public enum Language
    {
        English,
    }
}
