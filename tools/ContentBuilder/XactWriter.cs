using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ContentBuilder
{
    /// <summary>
    /// Writes XACT 3 files in the layout MonoGame's AudioEngine, SoundBank and WaveBank read:
    /// a global settings file (categories and variables), sound banks of simple cues (one sound
    /// playing one wave each) and in-memory wave banks of 16-bit mono PCM waves.
    /// </summary>
    public static class XactWriter
    {
        /// <summary>A variable of the settings file.</summary>
        public class Variable
        {
            public string Name;
            public bool Global;
            public float Min;
            public float Max;

            public Variable(string name, bool global, float min, float max)
            {
                Name = name;
                Global = global;
                Min = min;
                Max = max;
            }
        }

        /// <summary>A cue of a sound bank: its sound plays the given wave of the bank's wave bank.</summary>
        public class Cue
        {
            public string Name;
            public int Category;
            public int Track;

            public Cue(string name, int category, int track)
            {
                Name = name;
                Category = category;
                Track = track;
            }
        }

        const ushort ToolVersion = 46;
        const byte Platform = 1;
        const byte FullVolume = 180; // XACT's volume byte for 0 dB
        const int SampleRate = 22050;

        /// <summary>
        /// Writes the settings file with the categories (those in musicCategories are background music)
        /// and the variables. Cue-instance variables are reserved and public, as XACT's
        /// own Distance and OrientationAngle are.
        /// </summary>
        public static void WriteSettings(string path, string[] categories, ICollection<string> musicCategories, Variable[] variables)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);

            const int headerSize = 77;
            int categoriesOffset = headerSize;
            int variablesOffset = categoriesOffset + categories.Length * 10;
            byte[] categoryNames = NullTerminated(categories);
            int categoryNamesOffset = variablesOffset + variables.Length * 13;
            string[] variableNameList = new string[variables.Length];
            for (int i = 0; i < variables.Length; i++)
            {
                variableNameList[i] = variables[i].Name;
            }
            byte[] variableNames = NullTerminated(variableNameList);
            int variableNamesOffset = categoryNamesOffset + categoryNames.Length;

            writer.Write(Encoding.ASCII.GetBytes("XGSF"));
            writer.Write(ToolVersion);
            writer.Write((ushort)42); // format version
            writer.Write((ushort)0); // crc
            writer.Write(0L); // last modified
            writer.Write(Platform);
            writer.Write((ushort)categories.Length);
            writer.Write((ushort)variables.Length);
            writer.Write((ushort)0);
            writer.Write((ushort)0);
            writer.Write((ushort)0); // RPC curves
            writer.Write((ushort)0); // DSP presets
            writer.Write((ushort)0); // DSP parameters
            writer.Write(categoriesOffset);
            writer.Write(variablesOffset);
            writer.Write(0);
            writer.Write(0);
            writer.Write(0);
            writer.Write(0);
            writer.Write(categoryNamesOffset);
            writer.Write(variableNamesOffset);
            writer.Write(0); // RPC curves offset
            writer.Write(0);
            writer.Write(0); // DSP parameters offset

            foreach (string category in categories)
            {
                writer.Write((byte)255); // no instance limit
                writer.Write((ushort)0); // fade in (ms)
                writer.Write((ushort)0); // fade out (ms)
                writer.Write((byte)0); // crossfade type and instance behaviour
                writer.Write((ushort)0xFFFF); // no parent
                writer.Write(FullVolume);
                writer.Write((byte)(musicCategories.Contains(category) ? 3 : 2)); // background music, public
            }
            foreach (Variable variable in variables)
            {
                writer.Write((byte)(variable.Global ? 1 : 1 | 4 | 8)); // public; cue-instance and reserved
                writer.Write(variable.Min); // initial value
                writer.Write(variable.Min);
                writer.Write(variable.Max);
            }
            writer.Write(categoryNames);
            writer.Write(variableNames);

            Save(path, stream);
        }

        /// <summary>
        /// Writes a sound bank of simple cues whose waves are in the named wave bank.
        /// </summary>
        public static void WriteSoundBank(string path, string waveBankName, Cue[] cues)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);

            string[] cueNameList = new string[cues.Length];
            for (int i = 0; i < cues.Length; i++)
            {
                cueNameList[i] = cues[i].Name;
            }
            byte[] cueNames = NullTerminated(cueNameList);

            const int headerSize = 74;
            const int soundSize = 12;
            int waveBankNamesOffset = headerSize;
            int cuesOffset = waveBankNamesOffset + 64;
            int soundsOffset = cuesOffset + cues.Length * 5;
            int cueNamesOffset = soundsOffset + cues.Length * soundSize;

            writer.Write(Encoding.ASCII.GetBytes("SDBK"));
            writer.Write(ToolVersion);
            writer.Write((ushort)43); // format version
            writer.Write((ushort)0); // crc
            writer.Write(0L); // last modified
            writer.Write(Platform);
            writer.Write((ushort)cues.Length); // simple cues
            writer.Write((ushort)0); // complex cues
            writer.Write((ushort)0);
            writer.Write((ushort)cues.Length); // all cues
            writer.Write((byte)1); // wave banks
            writer.Write((ushort)cues.Length); // sounds
            writer.Write((ushort)cueNames.Length);
            writer.Write((ushort)0);
            writer.Write(cuesOffset);
            writer.Write(0); // complex cues offset
            writer.Write(cueNamesOffset);
            writer.Write(0);
            writer.Write(0);
            writer.Write(0);
            writer.Write(waveBankNamesOffset);
            writer.Write(0);
            writer.Write(0);
            writer.Write(soundsOffset);

            writer.Write(FixedName(waveBankName));
            for (int i = 0; i < cues.Length; i++)
            {
                writer.Write((byte)0); // flags
                writer.Write(soundsOffset + i * soundSize);
            }
            foreach (Cue cue in cues)
            {
                writer.Write((byte)0); // simple sound: no clips, no RPC, no DSP
                writer.Write((ushort)cue.Category);
                writer.Write(FullVolume);
                writer.Write((short)0); // pitch
                writer.Write((byte)0); // priority
                writer.Write((ushort)soundSize);
                writer.Write((ushort)cue.Track);
                writer.Write((byte)0); // wave bank index
            }
            writer.Write(cueNames);

            Save(path, stream);
        }

        /// <summary>
        /// Writes an in-memory wave bank with the given number of silent waves of the given length.
        /// </summary>
        public static void WriteWaveBank(string path, string name, int waves, float seconds)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);

            int waveLength = Silence(seconds).Length;
            const int headerSize = 4 + 4 + 4 + 5 * 8;
            const int bankDataSize = 4 + 4 + 64 + 4 + 4 + 4;
            const int entrySize = 24;
            int entriesOffset = headerSize + bankDataSize;
            int dataOffset = entriesOffset + waves * entrySize;

            writer.Write(Encoding.ASCII.GetBytes("WBND"));
            writer.Write(46); // content version
            writer.Write(44); // header version
            writer.Write(headerSize); // bank data
            writer.Write(bankDataSize);
            writer.Write(entriesOffset); // entry metadata
            writer.Write(waves * entrySize);
            writer.Write(0); // seek tables
            writer.Write(0);
            writer.Write(0); // entry names
            writer.Write(0);
            writer.Write(dataOffset); // wave data
            writer.Write(waves * waveLength);

            writer.Write(0); // flags: in-memory bank
            writer.Write(waves);
            writer.Write(FixedName(name));
            writer.Write(entrySize);
            writer.Write(0); // entry name size
            writer.Write(4); // alignment

            // PCM format: tag 0, channels, sample rate, block align, 16 bits per sample
            int format = (1 << 2) | (SampleRate << 5) | (2 << 23) | (1 << 31);
            for (int i = 0; i < waves; i++)
            {
                writer.Write(0); // flags and duration
                writer.Write(format);
                writer.Write(i * waveLength);
                writer.Write(waveLength);
                writer.Write(0); // loop start
                writer.Write(0); // loop length
            }
            for (int i = 0; i < waves; i++)
            {
                writer.Write(Silence(seconds));
            }

            Save(path, stream);
        }

        /// <summary>
        /// 16-bit mono PCM silence of the given length, at the sample rate the banks use.
        /// </summary>
        public static byte[] Silence(float seconds)
        {
            return new byte[(int)(SampleRate * seconds) * 2];
        }

        /// <summary>Sample rate of the silent waves.</summary>
        public static int Rate
        {
            get { return SampleRate; }
        }

        static byte[] NullTerminated(string[] names)
        {
            MemoryStream bytes = new MemoryStream();
            foreach (string name in names)
            {
                byte[] text = Encoding.UTF8.GetBytes(name);
                bytes.Write(text, 0, text.Length);
                bytes.WriteByte(0);
            }
            return bytes.ToArray();
        }

        static byte[] FixedName(string name)
        {
            byte[] field = new byte[64];
            Encoding.UTF8.GetBytes(name, 0, name.Length, field, 0);
            return field;
        }

        static void Save(string path, MemoryStream stream)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, stream.ToArray());
        }
    }
}
