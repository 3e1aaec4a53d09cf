using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

using PowerRuntime;

namespace Power
{
    /// <summary>
    /// A WaveSheet is a list of named sound effects, each with the number of instances
    /// that may play at once. The AudioManager turns each of them into a SoundInstancePool.
    /// </summary>
    public class WaveSheet
    {
        /// <summary>
        /// names, sounds and instances are parallel arrays. Index i in each describes the same
        /// sheet item.
        /// </summary>
        private string[] names;
        private SoundEffect[] sounds;
        private int[] instances;

        /// <summary>
        /// Loads the wave sheet XML with the provided asset name (the sheet's .xml file under the
        /// content folder) and the SoundEffect each of its items links to through the ContentManager.
        /// </summary>
        public static WaveSheet Load( string name, ContentManager content )
        {
            // ".xml" is appended here, so callers pass the bare sheet name.
            WaveSheetContent sheetContent = WaveSheetContent.LoadFromXML( name + ".xml" );

            WaveSheet sheet = new WaveSheet();
            sheet.names = new string[sheetContent.AudioItems.Length];
            sheet.sounds = new SoundEffect[sheetContent.AudioItems.Length];
            sheet.instances = new int[sheetContent.AudioItems.Length];

            for ( int i = 0; i < sheetContent.AudioItems.Length; i++ )
            {
                sheet.names[i] = sheetContent.AudioItems[i].Name;
                // Each item's Link is used as a content asset name. A link with no matching asset
                // makes the ContentManager throw and the whole sheet fails to load.
                sheet.sounds[i] = content.Load<SoundEffect>( sheetContent.AudioItems[i].Link );
                sheet.instances[i] = sheetContent.AudioItems[i].NumInstances;
            }
            return sheet;
        }

        /// <summary>
        /// Number of sounds in the sheet.
        /// </summary>
        public int TotalSounds
        {
            get
            {
                // All three arrays have the same length, so this is also the number of names and
                // instance counts.
                return sounds.Length;
            }
        }

        /// <summary>
        /// Name of the sound at the index, the name it is played by.
        /// </summary>
        public string GetName( int index )
        {
            // Indexes outside 0..TotalSounds-1 throw IndexOutOfRangeException, as in the other
            // getters.
            return names[index];
        }

        /// <summary>
        /// The sound effect at the index.
        /// </summary>
        public SoundEffect GetSound( int index )
        {
            return sounds[index];
        }

        /// <summary>
        /// Number of instances of the sound at the index that may play at once.
        /// </summary>
        public int GetInstances( int index )
        {
            return instances[index];
        }
    }
}
