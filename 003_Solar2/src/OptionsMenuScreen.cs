/*
 * Shows the challenge categories as an options-style menu and starts a challenge picked from the
 * popup of the last one played. LoadContent adds one entry per category whose mission list holds a
 * name. If SetPreviousMission recorded a mission, it also adds a popup for it under a second
 * header. Category handlers open a ChallengeSelectionScreen when the save meets that category's
 * unlock rule, or a message box otherwise. Choosing the popup runs the checks in MissionSelected,
 * then ActuallyStartMission closes the screen, resumes the game through the pause screen and
 * begins the mission. The previous-mission fields are static, so they outlive each screen instance
 * until ClearPreviousMission.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Power;
using SpriteSheetRuntime;

namespace Solar2
{
	#region ChallengesAllScreen

	public class ChallengesAllScreen : OptionsScreen
	{
		PauseMenuScreen pauseScreen;
		TextBox secondheaderBox;
		
		public ChallengesAllScreen(Epsilon epsilon, PauseMenuScreen pauseScreen)
			: base(epsilon)
		{
			// Kept to pass on to each ChallengeSelectionScreen and to resume play in
			// ActuallyStartMission.
			this.pauseScreen = pauseScreen;
		}

		public override void LoadContent()
		{
			base.LoadContent();
			// Refreshes the ratio that MissionSelected compares against 1 for the two gated
			// challenges.
			MissionData.UpdateHighestMissionCompletionRatio();
			epsilon.world.WorldObjectives.MissionCompletedChallenge();
			
			AddBackItem();
			AddHeader(Strung.Get("challenges_title"));
			DescriptionWidth = 920;
			
			// all body types
			if (ChallengesExist(MissionTrees.ChallengeAsteroidMissions))
				options.Add(new StandardMenuItem(Main.GlobalAudio, AsteroidChallenges, menuFont, Strung.Get("challenges_asteroid"), Strung.Get("challenges_description")));
			
			if (ChallengesExist(MissionTrees.ChallengePlanetMissions))
				options.Add(new StandardMenuItem(Main.GlobalAudio, PlanetChallenges, menuFont, Strung.Get("challenges_planet"), Strung.Get("challenges_description")));
			
			if (ChallengesExist(MissionTrees.ChallengeStarMissions))
				options.Add(new StandardMenuItem(Main.GlobalAudio, StarChallenges, menuFont, Strung.Get("challenges_star"), Strung.Get("challenges_description")));
			
			if (ChallengesExist(MissionTrees.ChallengeMultiStarMissions))
				options.Add(new StandardMenuItem(Main.GlobalAudio, MultiStarChallenges, menuFont, Strung.Get("challenges_multistar"), Strung.Get("challenges_description")));
			
			if (ChallengesExist(MissionTrees.ChallengeBlackHoleMissions))
				options.Add(new StandardMenuItem(Main.GlobalAudio, BlackHoleChallenges, menuFont, Strung.Get("challenges_blackhole"), Strung.Get("challenges_description")));
			
			if (ChallengesExist(MissionTrees.ChallengeGodMissions))
				options.Add(new StandardMenuItem(Main.GlobalAudio, GodChallenges, menuFont, Strung.Get("challenges_god"), Strung.Get("challenges_description")));
			
			if (ChallengesExist(MissionTrees.ChallengeDarkMissions))
				options.Add(new StandardMenuItem(Main.GlobalAudio, DarkChallenges, menuFont, Strung.Get("challenges_dark"), Strung.Get("challenges_description")));
			
			// Called after the category entries are added and before the popup is appended to
			// options.
			InitMenu();

			// Always created, so previousPopup is never null in MissionSelected. It is activated
			// and added only when a previous mission is recorded; its last argument is the inverse
			// of showScore.
			previousPopup = new ChallengeSelectionPopup(menuFont, epsilon, MissionSelected);
			if (mis != null)
			{
				previousPopup.Activate(mis, challengeMission, score, highScore, !showScore);
				options.Add(previousPopup);
				// Fixed placement just below the second header, which sits at y 340.
				previousPopup.Position = new Vector2(95, 400);
				previousPopup.HitAreaOnSet(0,0,1090,42);
			}
			
			secondheaderBox = new TextBox(menuFont, Strung.Get("challenges_secondtitle"), MenuScreen.GetSize (FontSize.Large))
			{
				Color = MenuScreen.MenuHeader,
				Position = new Vector2(140,340),
			};
			this.secondheaderBox.SetOutline(1, MenuScreen.OutlineColor);
		}
		
		/// <summary>
		/// True when the list holds at least one non-null name. Null or empty gives false: [null]
		/// gives false, [null, "a"] gives true.
		/// </summary>
		bool ChallengesExist(List<string> challenges)
		{
			if (challenges == null || challenges.Count == 0) return false;
			bool hasMission = false;
			for(int i = 0; i < challenges.Count; i++)
				if (challenges[i] != null)
					hasMission = true;
			return hasMission;
		}
		
		/// <summary>
		/// Each body-type handler opens that category only if the save lists the body among
		/// bodiesPlayedAs; otherwise it shows that category's lock message with a back button.
		/// </summary>
		public void AsteroidChallenges()
		{
			if (Solar2.Main.CurrentSaveGame.bodiesPlayedAs.Contains(BodyType.Asteroid))
				this.Main.AddScreen(new ChallengeSelectionScreen(epsilon, pauseScreen, this, MissionTrees.ChallengeAsteroidMissions, Strung.Get("challenges_asteroid_title")), base.ControllingPlayer);
			else
			{
				MessageBoxScreen screen = new MessageBoxScreen(Strung.Get("challenges_asteroid_lock"), null, Strung.Get("menu_back"));
				this.Main.AddScreen(screen, base.ControllingPlayer);
			}
		}
		public void PlanetChallenges()
		{
			if (Solar2.Main.CurrentSaveGame.bodiesPlayedAs.Contains(BodyType.Planet))
				this.Main.AddScreen(new ChallengeSelectionScreen(epsilon, pauseScreen, this, MissionTrees.ChallengePlanetMissions, Strung.Get("challenges_planet_title")), base.ControllingPlayer);
			else
			{
				MessageBoxScreen screen = new MessageBoxScreen(Strung.Get("challenges_planet_lock"), null, Strung.Get("menu_back"));
				this.Main.AddScreen(screen, base.ControllingPlayer);
			}
		}
		public void StarChallenges()
		{
			if (Solar2.Main.CurrentSaveGame.bodiesPlayedAs.Contains(BodyType.Star))
				this.Main.AddScreen(new ChallengeSelectionScreen(epsilon, pauseScreen, this, MissionTrees.ChallengeStarMissions, Strung.Get("challenges_star_title")), base.ControllingPlayer);
			else
			{
				MessageBoxScreen screen = new MessageBoxScreen(Strung.Get("challenges_star_lock"), null, Strung.Get("menu_back"));
				this.Main.AddScreen(screen, base.ControllingPlayer);
			}
		}
		public void MultiStarChallenges()
		{
			if (Solar2.Main.CurrentSaveGame.bodiesPlayedAs.Contains(BodyType.MultiStar))
				this.Main.AddScreen(new ChallengeSelectionScreen(epsilon, pauseScreen, this, MissionTrees.ChallengeMultiStarMissions, Strung.Get("challenges_multistar_title")), base.ControllingPlayer);
			else
			{
				MessageBoxScreen screen = new MessageBoxScreen(Strung.Get("challenges_multistar_lock"), null, Strung.Get("menu_back"));
				this.Main.AddScreen(screen, base.ControllingPlayer);
			}
		}
		public void BlackHoleChallenges()
		{
			if (Solar2.Main.CurrentSaveGame.bodiesPlayedAs.Contains(BodyType.BlackHole))
				this.Main.AddScreen(new ChallengeSelectionScreen(epsilon, pauseScreen, this, MissionTrees.ChallengeBlackHoleMissions, Strung.Get("challenges_blackhole_title")), base.ControllingPlayer);
			else
			{
				MessageBoxScreen screen = new MessageBoxScreen(Strung.Get("challenges_blackhole_lock"), null, Strung.Get("menu_back"));
				this.Main.AddScreen(screen, base.ControllingPlayer);
			}
		}
		public void GodChallenges()
		{
			// God challenges accept either unlock flag, including the cheat one, but also need the
			// full version.
			if ((Solar2.Main.CurrentSaveGame.godModeUnlocked || Solar2.Main.CurrentSaveGame.godModeUnlockedWithCheats) && Solar2.Main.IsFullVersion)
				this.Main.AddScreen(new ChallengeSelectionScreen(epsilon, pauseScreen, this, MissionTrees.ChallengeGodMissions, Strung.Get("challenges_god_title")), base.ControllingPlayer);
			else
			{
				MessageBoxScreen screen = new MessageBoxScreen(Strung.Get("challenges_god_lock"), null, Strung.Get("menu_back"));
				this.Main.AddScreen(screen, base.ControllingPlayer);
			}
		}
		
		public void DarkChallenges()
		{
			// Dark challenges need godModeUnlocked itself, so the cheat flag alone is not enough,
			// plus the full version.
			if (Solar2.Main.CurrentSaveGame.godModeUnlocked && Solar2.Main.IsFullVersion)
				this.Main.AddScreen(new ChallengeSelectionScreen(epsilon, pauseScreen, this, MissionTrees.ChallengeDarkMissions, Strung.Get("challenges_dark_title")), base.ControllingPlayer);
			else
			{
				MessageBoxScreen screen = new MessageBoxScreen(Strung.Get("challenges_dark_lock"), null, Strung.Get("menu_back"));
				this.Main.AddScreen(screen, base.ControllingPlayer);
			}
		}

		
		ChallengeSelectionPopup previousPopup;
		/// <summary>
		/// Static so a freshly created screen can still show the last challenge; written only by
		/// the SetPreviousMission overloads and ClearPreviousMission.
		/// </summary>
		static string mis;
		static ChallengeMission challengeMission;
		static int score;
		static bool showScore;
		static bool highScore;
		
		/// <summary>
		/// Checks run in order and the first failure shows its message and returns. The order is
		/// demo, then an active non-challenge mission, then endgame, then the two gated challenges.
		/// A demo player therefore sees only the demo message.
		/// </summary>
		private void MissionSelected()
		{
			var mission = previousPopup.GetMis();
			this.Main.GlobalAudio.PlayBasicCue("menu_select");
			if (!Solar2.Main.IsFullVersion)
			{
				MessageBoxScreen screen = new MessageBoxScreen(Strung.Get("menu_notdemo"), Strung.Get("menu_okay"), null);
				this.Main.AddScreen(screen, base.ControllingPlayer);
				return;
			}
			if (epsilon.world.God.Missions.HasActiveMission && !epsilon.world.God.Missions.IsChallengeMission)
			{
				MessageBoxScreen screen = new MessageBoxScreen(Strung.Get("challenges_alreadyinmission"), Strung.Get("menu_okay"), null);
				this.Main.AddScreen(screen, base.ControllingPlayer);
				return;
			}
			if (epsilon.world.God.isEndgame)
			{
				MessageBoxScreen screen = new MessageBoxScreen(Strung.Get("challenges_denied"), Strung.Get("menu_okay"), null);
				this.Main.AddScreen(screen, base.ControllingPlayer);
				return;
			}
			// c_concertEncore stays locked while the ratio is below 1 and neither m_planetDodger
			// nor the challenge itself counts as completed. A ratio of 1 skips the check.
			if (Solar2.Main.CurrentSaveGame.highestMissionCompletionRatio < 1 && mission == "c_concertEncore" && !MissionData.IsEitherCompleted("m_planetDodger") && !MissionData.IsEitherCompleted(mission))
			{
				MessageBoxScreen screen = new MessageBoxScreen(Strung.Get("challenge_concertencore_unlock"), Strung.Get("menu_okay"), null);
				this.Main.AddScreen(screen, base.ControllingPlayer);
				return;
			}
			if (Solar2.Main.CurrentSaveGame.highestMissionCompletionRatio < 1 && mission == "c_getawayAgain" && !MissionData.IsEitherCompleted("m_getaway") && !MissionData.IsEitherCompleted(mission))
			{
				MessageBoxScreen screen = new MessageBoxScreen(Strung.Get("challenge_getawayagain_unlock"), Strung.Get("menu_okay"), null);
				this.Main.AddScreen(screen, base.ControllingPlayer);
				return;
			}
			
			// Stored in a field because ActuallyStartMission has an event-handler signature with
			// no mission argument; here it is called directly with nulls.
			localMis = mission;
			ActuallyStartMission(null, null);
		}
		string localMis;
		void ActuallyStartMission(object s, PlayerIndexEventArgs pIndex)
		{
			// Leaves the menus before touching missions. A running challenge is ended first so the
			// new one starts alone; a running non-challenge mission was already refused in
			// MissionSelected.
			this.ExitScreen();
			pauseScreen.BackToGame();
			if (epsilon.world.God.Missions.HasActiveMission && epsilon.world.God.Missions.IsChallengeMission)
				epsilon.world.God.Missions.EndMission(false, true);
			epsilon.world.God.Missions.BeginMission(localMis);
		}

		public override void DrawMenu(SpriteBatch spriteBatch, float localAlpha)
		{
			base.DrawMenu(spriteBatch, localAlpha);
			// The second header needs its own Begin/End with the menu matrix and is drawn only
			// when the popup was added.
			if (mis != null)
			{
				spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, Main.GetMenuMatrix(this));
				secondheaderBox.Draw(spriteBatch, localAlpha);
				spriteBatch.End();
			}
		}

		/// <summary>
		/// The score overload sets showScore, so the popup is activated with its last argument
		/// false.
		/// </summary>
		public static void SetPreviousMission(string mis, ChallengeMission challengeMission, int score, bool highScore)
		{
			ChallengesAllScreen.mis = mis;
			ChallengesAllScreen.challengeMission = challengeMission;
			ChallengesAllScreen.score = score;
			showScore = true;
			ChallengesAllScreen.highScore = highScore;
		}
		/// <summary>
		/// Without a score, score and highScore reset and showScore is false, so the popup gets
		/// true as its last argument.
		/// </summary>
		public static void SetPreviousMission(string mis, ChallengeMission challengeMission)
		{
			ChallengesAllScreen.mis = mis;
			ChallengesAllScreen.challengeMission = challengeMission;
			score = 0;
			showScore = false;
			highScore = false;
		}
		/// <summary>
		/// Leaves showScore and highScore as they were; both are overwritten by either
		/// SetPreviousMission overload.
		/// </summary>
		public static void ClearPreviousMission()
		{
			mis = null;
			challengeMission = null;
			score = 0;
		}
	}
	#endregion
}
