/*
 * Names of the music cues as string constants. The pause track is an alias of music_solfood, and
 * allGameplayMusic lists four of the tracks for normal gameplay.
 */
namespace Solar2
{
	public static class Solar2Music
	{
		public const string music_solar2v3 = "music_solar2v3";
		public const string music_discoveries = "music_discoveries";
		public const string music_suspense = "music_suspense";
		public const string music_constel = "music_constel";
		public const string music_mom = "music_mom";
		public const string music_geom = "music_geom";

		public const string music_solfood = "music_solfood";
		public const string music_boss = "music_boss";
		public const string music_finalcutscene = "music_finalcutscene";
		public const string music_bigbang = "music_bigbang";
		public const string music_bigcrunch = "music_bigcrunch";

		public const string music_pause = music_solfood;

		public static readonly string[] allGameplayMusic = new string[]
		{
			music_solar2v3,
			music_discoveries,
			music_suspense,
			music_constel
		};
	}
}
