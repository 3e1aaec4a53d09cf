using System;
using System.IO;

namespace ContentBuilder
{
    /// <summary>
    /// Writes an uncompressed XNB file for MonoGame DesktopGL: header, the type readers the object needs, no shared resources,
    /// then the primary object written by the caller (which starts with the 7-bit reader index + 1).
    /// </summary>
    public static class XnbWriter
    {
        public static void Write(string path, string[] typeReaders, Action<BinaryWriter> writeObject)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));

            MemoryStream body = new MemoryStream();
            using (BinaryWriter writer = new BinaryWriter(body, System.Text.Encoding.UTF8, true))
            {
                writer.Write7BitEncodedInt(typeReaders.Length);
                foreach (string reader in typeReaders)
                {
                    writer.Write(reader);
                    writer.Write(0);
                }
                writer.Write7BitEncodedInt(0);
                writeObject(writer);
            }

            using (BinaryWriter file = new BinaryWriter(File.Create(path)))
            {
                file.Write(new byte[] { (byte)'X', (byte)'N', (byte)'B', (byte)'d', 5, 0 });
                file.Write((int)(10 + body.Length));
                body.WriteTo(file.BaseStream);
            }
        }
    }
}
