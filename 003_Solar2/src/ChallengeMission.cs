using System;
using System.Linq;
using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Power;

namespace Solar2
{
	/// <summary>
	/// Challenge missions are created with Easy/Medium/Hard difficulty values
	/// The basic premise is:
	/// - The constructor sets the information for the challenge: identifier, stat, difficulty values, etc.
	/// - InitPlayerSystem() gives the player a code generated body to handle movement controls
	/// - InitPhysicsOptions() sets special physics rules (overrides the game settings, doesn't save)
	/// - InitChallenge() does the rest of the set-up, spawn stuff, etc
	/// - ResetChallenge() returns the stuff to whatever it's default level is
	/// You should call MissionDone(float cooldownTime, int score) when the player does something that sucesses the challenge so any additional events (like death messages and such) don't override the mission done methods
	/// You may (easily) add new elements and indicators to the challenge as you see fit, just make sure to clean them up in ResetChallenge()
	/// </summary>
	public abstract class ChallengeMission : Mission
	{
		/// <summary>
		/// Key into StatsData under which the best score for this challenge is read and written.
		/// </summary>
		public string stat;
		
		/// <summary>
		/// Score value for Easy difficulity
		/// </summary>
		public int easyValue;
		/// <summary>
		/// Score value for Medium difficulity
		/// </summary>
		public int mediumValue;
		/// <summary>
		/// Score value for Hard difficulity
		/// </summary>
		public int hardValue;
		
		/// <summary>
		/// If lower scores are better (i.e a timer mode or survival style challenges, where lower is better but still to do something like four planets in 40 seconds = hard, or survite for 20 seconds = easy)
		/// </summary>
		public bool lowerIsBetter;
		
		/// <summary>
		/// If this challenge is centered around time. Like lowerIsBetter it adds another little setting that has to be figured out so it's easy to display
		/// </summary>
		public bool isTime;
		
		/// <summary>
		/// Bool to keep the mission ticking until you're finished
		/// </summary>
		protected bool challengeFinished;
		
		/// <summary>
		/// Holds the score between MissionDone and the delayed callback that records it.
		/// </summary>
		protected int localScore;
		
		/// <summary>
		/// The player body to use
		/// </summary>
		/// <returns>The body the player takes control of</returns>
		protected abstract Body InitPlayerSystem();
		/// <summary>
		/// Sets up whatever you want to be created by default
		/// </summary>
		protected abstract void InitChallenge();
		protected abstract void ResetChallenge();
		
		public ChallengeMission(World world, string identifier, string statIdentifier, int easyValue, int mediumValue, int hardValue, bool lowerIsBetter, bool isTime) : base(world, identifier, BodyType.None, 0, null)
		{
			this.stat = statIdentifier;
			
			this.easyValue = easyValue;
			this.mediumValue = mediumValue;
			this.hardValue = hardValue;
			this.lowerIsBetter = lowerIsBetter;
			this.isTime = isTime;
			
			// Time thresholds are given in seconds but scores are kept in milliseconds, the unit
			// FormatTime takes, so 40 becomes 40000.
			if(isTime)
			{
				this.easyValue *= 1000;
				this.mediumValue *= 1000;
				this.hardValue *= 1000;
			}
		}
		
		public override void Update (float elapsed)
		{
		}

		/// <summary>
		/// Order matters. The override flag is set before InitPhysicsOptions so the subclass's
		/// physics changes are not saved, and the player body is installed before InitChallenge
		/// spawns anything.
		/// </summary>
		public sealed override void Begin()
		{
			//Don't save these values because you should be back to the original when we're back from the challenge
			GameStats.SetDefaultOverridePhysics(true);
			
			InitPhysicsOptions();
			
			world.Player.SetControlChallenge(InitPlayerSystem());
			
			InitChallenge();
		}
		
		/// <summary>
		/// Place whatever special physics rules you want. This is optional, you can leave it bare and it just uses the default settings again
		/// </summary>
		protected virtual void InitPhysicsOptions() {}
		
		protected Vector2 RandomSpawnPoint(float buffer)
		{
			// Picks a point beyond the screen edge at a random angle from the player, then clears
			// and quarantines the same 2000 radius around it.
			Vector2 position = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), buffer);
			world.DespawnAllAroundPoint(position, 2000);
			
			api.AddQuarantine(QuarantineType.Nothing, position, 2000);
			
			return position;
		}

		/// <summary>
		/// Only Abort and ManualRespawn are handled here; the other reasons go through the
		/// protected MissionFail helpers.
		/// </summary>
		public override void MissionFail(MissionFailReason reason)
		{
			if(api.HasActiveMission)
			{
			switch(reason)
			{
			case MissionFailReason.Abort:
				api.EndMission(false, true);
				api.AddTimedMessageToQueue(0, -1, Strung.Get("challenges_abort"), 8, null);
				break;
			case MissionFailReason.ManualRespawn:
				api.EndMission(false, false);
				api.AddTimedMessageToQueue(0, -1, Strung.Get("challenges_respawn"), 8, null);
				break;
			}
			}
		}
		
		protected void MissionFailPlayerDestroyed(MissionFailReason reason)
		{
			if(reason == MissionFailReason.PlayerDestroyed && !challengeFinished && api.HasActiveMission)
			{
				MissionDone(2, Strung.Get("challenges_destroyed"));
			}
		}
		
		protected void MissionFailControlChanged(MissionFailReason reason)
		{
			if(reason == MissionFailReason.PlayerControlChange && !challengeFinished && api.HasActiveMission)
			{
				MissionDone(3, Strung.Get("challenges_controlchange"));
			}
		}
		
		protected void MissionFailCircleLeft()
		{
			if(!challengeFinished && api.HasActiveMission)
			{
				MissionDone(4, Strung.Get("challenge_cantleavecircle"));
			}
		}
		
		/// <summary>
		/// The challenge is completed (doesn't have to be win, even a lose can be complete)
		/// <param name="cooldownTime">How long to wait before pausing the game and going to the menu</param>
		/// <param name="score">The score to record for the challenge stat</param>
		/// </summary>
		protected void MissionDone(float cooldownTime, int score)
		{
			world.Player.SetControlChallenge(null);
			
			// Once set, the PlayerDestroyed, ControlChange and CircleLeft handlers do nothing, so
			// a death after finishing cannot replace the result.
			challengeFinished = true;
			localScore = score;
			
			// A zero or negative cooldown opens the pause screen at once instead of through a
			// timed event.
			if(cooldownTime > 0)
			{
				api.AddTimedEvent(PauseAndShowChallengeSelectionScreenWithScore, 0, cooldownTime);
			}
			else
			{
				PauseAndShowChallengeSelectionScreenWithScore(0);
			}
		}
		
		/// <summary>
		/// The challenge has failed, doesn't save any records
		/// <param name="cooldownTime">How long to wait before pausing the game and going to the menu</param>
		/// </summary>
		protected void MissionDone(float cooldownTime, string failMessage)
		{
			world.Player.SetControlChallenge(null);
			
			challengeFinished = true;

			api.ClearAllMessages();
			// The message lasts two seconds longer than the cooldown, so it is still showing when
			// the pause menu opens.
			api.AddTimedMessageToQueue(0, -1, failMessage, cooldownTime + 2f, null);
			
			if(cooldownTime > 0)
			{
				api.AddTimedEvent(PauseAndShowChallengeSelectionScreen, 0, cooldownTime);
			}
			else
			{
				PauseAndShowChallengeSelectionScreen(0);
			}
		}
		
		void PauseAndShowChallengeSelectionScreenWithScore(int msgID)
		{
			api.EndMission(true, true);
			
			// Only a strict improvement over the stored value is saved; a tie is not a high score.
			bool isStatHighScore = UpdateIntegerStat(localScore);
			
			ChallengesAllScreen.SetPreviousMission(identifier, this, localScore, isStatHighScore);
			// Cleared after being handed to the selection screen so the next run starts from zero.
			localScore = 0;
			
			PauseMenuScreen pause = world.epsilon.BeginPause();
			pause.ChallengesSelectedForChallenge();
		}
		
		void PauseAndShowChallengeSelectionScreen(int msgID)
		{
			api.EndMission(false, true);
			
			ChallengesAllScreen.SetPreviousMission(identifier, this);
			
			PauseMenuScreen pause = world.epsilon.BeginPause();
			pause.ChallengesSelectedForChallenge();
		}
		
		/// <summary>
		/// Clearing timed events here also drops any pending pause callback from MissionDone. The
		/// physics override and challengeFinished are restored before the subclass cleans up its
		/// own objects.
		/// </summary>
		public sealed override void Reset()
		{
			api.ClearAllMessages();
			api.ClearAllBoundingAreas();
			api.ClearAllMissionObjects();
			api.ClearAllMonitors();
			api.ClearAllQuarantine();
			api.ClearAllSimpleIndicators();
			api.ClearXenosFleet();
			api.ClearAllTimedEvents();
			
			GameStats.SetDefaultOverridePhysics(false);
			challengeFinished = false;
			
			ResetChallenge();
		}
		
		protected bool UpdateIntegerStat(int newValue)
		{
			bool isHighScore = false;
			
			if(lowerIsBetter)
			{
				if(newValue < StatsData.GetInteger(stat))
				{
					StatsData.SetInteger(stat, newValue);
					isHighScore = true;
				}
			}
			else
			{
				if(newValue > StatsData.GetInteger(stat))
				{
					StatsData.SetInteger(stat, newValue);
					isHighScore = true;
				}
			}
			
			return isHighScore;
		}
		
		public static string FormatTime(int timeInMilliseconds)
		{
			TimeSpan time = TimeSpan.FromMilliseconds(timeInMilliseconds);
			
			// Splitting out the tens digit pads seconds to two places. 83456 ms gives "1:23.4".
			// Only tenths are shown, truncated. Minutes wrap at 60, so 3725000 ms gives "2:05.0".
			int secondsTens = (int)Math.Floor(time.Seconds / 10f);
			int secondsNoTens = time.Seconds - (secondsTens * 10);
			
			return string.Format("{0}:{1}{2}.{3}", time.Minutes, secondsTens, secondsNoTens, (int)Math.Floor(time.Milliseconds / 100f));
		}
		
		/// <summary>
		/// Builds the same text as FormatTime by appending pieces instead of formatting a new
		/// string.
		/// </summary>
		public static void FormatTimeAppendToStringBuilder(int timeInMilliseconds, ref StringBuilder stringBuilder)
		{
			TimeSpan time = TimeSpan.FromMilliseconds(timeInMilliseconds);
			
			stringBuilder.Append(time.Minutes);
			stringBuilder.Append(":");
			if(time.Seconds < 10)
			{
				stringBuilder.Append("0");
			}
			stringBuilder.Append(time.Seconds);
			stringBuilder.Append(".");
			stringBuilder.Append((int)Math.Floor(time.Milliseconds / 100f));
		}
	}
}
