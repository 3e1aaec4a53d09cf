/*
 * Holds the name of the native wrapper library file as a private constant.
 */
using System;

namespace Solar2
{
    public static class SteamWrapper
    {
        #region Windows imports

        private const String dllName = "SteamWrapperMono.dll";

        #endregion
    }
}
