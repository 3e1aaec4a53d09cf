using System;

namespace Solar2
{
	/// <summary>
	/// The options screen's settings, kept in the save game (SaveGame.SavedOptions()).
	/// </summary>
	[Serializable]
	public class SavedOptions
	{
		/// <summary>
		/// These initializers are the defaults a newly constructed SavedOptions holds until other
		/// values are assigned.
		/// </summary>
		public ResolutionOption resolutionOption = ResolutionOption.RAutomatic;
		public bool fullscreenMode = true;
		public float musicVolume = 0.6f;
		public float soundVolume = 0.8f;
		public bool rumbleActive = true;
		/// <summary>
		/// Two letter ISO name of the language (Strung.TrySetLanguageFromTwoLetterName)
		/// </summary>
		public string language = "en";
	}
}
