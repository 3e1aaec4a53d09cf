// Stand-in for the EasyStorage library (the save device XNA games use), which cannot be had here.
// SharedSaveDevice keeps real files in a folder of this machine: the user's data folder
// (Environment.SpecialFolder.LocalApplicationData, on Linux $XDG_DATA_HOME or ~/.local/share), in a folder named
// after the game's executable, one sub-folder per container: e.g. ~/.local/share/Solar2/solar2_save/solar_save_game.
using System;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;

namespace EasyStorage
{
    /// <summary>
    /// The save device shared by all players. PromptForDevice asks for a device and the next Update chooses it:
    /// a desktop has one, its folder for the game's saves, which is made then.
    /// </summary>
    public class SharedSaveDevice : ISaveDevice
    {
        private bool deviceRequested;
        private string folder;

        public bool IsReady
        {
            get { return folder != null; }
        }

        public void PromptForDevice()
        {
            deviceRequested = true;
        }

        public void Update(GameTime gameTime)
        {
            if (deviceRequested)
            {
                deviceRequested = false;
                folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create),
                    Assembly.GetEntryAssembly().GetName().Name);
                Directory.CreateDirectory(folder);
            }
        }

        public void Save(string containerName, string fileName, FileAction saveAction)
        {
            Directory.CreateDirectory(Path.Combine(folder, containerName));
            using (FileStream stream = File.Create(GetPath(containerName, fileName)))
            {
                saveAction(stream);
            }
        }

        public void Load(string containerName, string fileName, FileAction loadAction)
        {
            using (FileStream stream = File.OpenRead(GetPath(containerName, fileName)))
            {
                loadAction(stream);
            }
        }

        public bool FileExists(string containerName, string fileName)
        {
            return File.Exists(GetPath(containerName, fileName));
        }

        private string GetPath(string containerName, string fileName)
        {
            return Path.Combine(folder, containerName, fileName);
        }
    }
}
