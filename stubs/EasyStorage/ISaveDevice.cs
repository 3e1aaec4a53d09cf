// Stand-in for the EasyStorage library (the save device XNA games use), which cannot be had here.
// It holds only what Solar 2 calls: the save device interface and the delegate that reads or writes a file's stream.
using System.IO;

namespace EasyStorage
{
    /// <summary>
    /// Reads or writes the stream of a file opened by a save device.
    /// </summary>
    public delegate void FileAction(Stream stream);

    /// <summary>
    /// A place where a game saves files, grouped in containers.
    /// </summary>
    public interface ISaveDevice
    {
        /// <summary>
        /// True once a device has been chosen and files can be saved and loaded.
        /// </summary>
        bool IsReady { get; }

        /// <summary>
        /// Creates (or replaces) the file and lets saveAction write it.
        /// </summary>
        void Save(string containerName, string fileName, FileAction saveAction);

        /// <summary>
        /// Opens the file and lets loadAction read it.
        /// </summary>
        void Load(string containerName, string fileName, FileAction loadAction);

        bool FileExists(string containerName, string fileName);
    }
}
