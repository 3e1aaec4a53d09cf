/*
 * Builds a menu of challenge missions, one popup row per challenge id, and starts the chosen one.
 * LoadContent creates and stacks the rows and highlights the first. Choosing a row runs
 * MissionSelected, which reads the id from the highlighted row and checks demo mode, a running
 * non-challenge mission, the endgame and two unlock rules; any failed check shows a message box
 * and stops there. Otherwise the id is stored in localMis and ActuallyStartMission closes the
 * menus, ends any running challenge and begins the new mission.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Power;

namespace Solar2
{
    class ChallengeSelectionScreen : OptionsScreen
    {
        private PauseMenuScreen pauseScreen;
        /// <summary>
        /// May be null; it is closed together with this screen only when present.
        /// </summary>
        private ChallengesAllScreen challengesAllScreen;
        private List<string> challenges;
        private string title;
        /// <summary>
        /// Carries the chosen mission id from MissionSelected into ActuallyStartMission.
        /// </summary>
        private string localMis;

        public ChallengeSelectionScreen(Epsilon epsilon, PauseMenuScreen pauseScreen, ChallengesAllScreen challengesAllScreen, List<string> challenges, string title)
            : base(epsilon)
        {
            this.pauseScreen = pauseScreen;
            this.challengesAllScreen = challengesAllScreen;
            this.challenges = challenges;
            this.title = title;
        }

        public override void LoadContent()
        {
            base.LoadContent();

            AddHeader(title);
            AddBackItem();
            // Must be set before AddDescription below, which reads it.
            DescriptionWidth = 920;

            // The challenge options
            for (int i = 0; i < challenges.Count; i++)
            {
                // Every row shares one callback with no argument, so MissionSelected has to find
                // the chosen challenge through highlightedItem.
                ChallengeSelectionPopup mis = new ChallengeSelectionPopup(Main.FontsContent["venus_30"], epsilon, new MenuItemSelected(MissionSelected));
                mis.Activate(challenges[i], epsilon.world.God.Missions.GetMission(challenges[i]) as ChallengeMission);
                options.Add(mis);
            }

            // Layout the menu items
            Vector2 position = new Vector2(95, 180);
            int width = 1090;
            int height = 42;
            for (int i = 0; i < options.Count; i++)
            {
                // Rows are 52 px apart (42 height plus a 10 px gap), so item 0 sits at y 180, item
                // 1 at 232 and item 2 at 284.
                options[i].Position = position + new Vector2(0, i * (height + 10));
                // The hit area matches the row size and leaves out the 10 px gap, so a point
                // between rows hits neither row.
                options[i].HitAreaOnSet(0, 0, width, height);
            }

            // Starting highlight
            highlightedItem = 0;
            // Needs at least one entry in options, because index 0 is used directly.
            options[highlightedItem].SetHighlighted(true);
            AddDescription(options[highlightedItem].Description, DescriptionWidth);
        }

        private void MissionSelected()
        {
            string mis = (options[highlightedItem] as ChallengeSelectionPopup).GetMis();

            Main.GlobalAudio.PlayBasicCue("menu_select");

            // Obligatory demo mode message
            if (!Main.IsFullVersion)
            {
                MessageBoxScreen demo = new MessageBoxScreen(Strung.Get("menu_notdemo"), Strung.Get("menu_okay"), null);
                Main.AddScreen(demo, ControllingPlayer);
                return;
            }
            // Other missions are currently in progress
            if (epsilon.world.God.Missions.HasActiveMission && !epsilon.world.God.Missions.IsChallengeMission)
            {
                MessageBoxScreen current = new MessageBoxScreen(Strung.Get("challenges_alreadyinmission"), Strung.Get("menu_okay"), null);
                Main.AddScreen(current, ControllingPlayer);
                return;
            }
            // Final ascendancy is in progress
            if (epsilon.world.God.isEndgame)
            {
                MessageBoxScreen ending = new MessageBoxScreen(Strung.Get("challenges_denied"), Strung.Get("menu_okay"), null);
                Main.AddScreen(ending, ControllingPlayer);
                return;
            }
            // Before the game is completed, these challenges need their original mission done first
            if (Main.CurrentSaveGame.highestMissionCompletionRatio < 1f && mis == "c_concertEncore" && 
                !MissionData.IsEitherCompleted("m_planetDodger") && !MissionData.IsEitherCompleted(mis))
            {
                MessageBoxScreen unlock = new MessageBoxScreen(Strung.Get("challenge_concertencore_unlock"), Strung.Get("menu_okay"), null);
                Main.AddScreen(unlock, ControllingPlayer);
                return;
            }
            // Same rule for c_getawayAgain, which is tied to m_getaway.
            if (Main.CurrentSaveGame.highestMissionCompletionRatio < 1f && mis == "c_getawayAgain" &&
                !MissionData.IsEitherCompleted("m_getaway") && !MissionData.IsEitherCompleted(mis))
            {
                MessageBoxScreen unlock = new MessageBoxScreen(Strung.Get("challenge_getawayagain_unlock"), Strung.Get("menu_okay"), null);
                Main.AddScreen(unlock, ControllingPlayer);
                return;
            }

            localMis = mis;
            // The method has an event handler signature, but here it is called directly with null
            // arguments, so it uses localMis rather than its parameters.
            ActuallyStartMission(null, null);
        }

        private void ActuallyStartMission(object s, PlayerIndexEventArgs pIndex)
        {
            // Every menu is closed and play resumes before the mission state changes.
            ExitScreen();
            if (challengesAllScreen != null)
            {
                challengesAllScreen.ExitScreen();
            }
            pauseScreen.BackToGame();
            // The old challenge is ended before BeginMission, so only one challenge runs at a
            // time.
            if (epsilon.world.God.Missions.HasActiveMission && epsilon.world.God.Missions.IsChallengeMission)
            {
                epsilon.world.God.Missions.EndMission(false, true);
            }
            epsilon.world.God.Missions.BeginMission(localMis);
        }

        public override void DrawMenu(SpriteBatch spriteBatch, float localAlpha)
        {
            base.DrawMenu(spriteBatch, localAlpha);
        }

    }
}
