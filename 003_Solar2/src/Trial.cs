/*
 * Side mission that, outside the full version, shows six timed messages from a script, followed by
 * a one-time message on a star level-up attempt. The script is built and started in the
 * constructor. It advances only while no message is showing, so its waits count play time without
 * a visible message. The mission is never begun or failed like a normal mission, and Begin and
 * MissionFail both throw.
 */
using Microsoft.Xna.Framework;
using Power;
using System;
namespace Solar2
{
    public class TrialMission : SideMission
    {
        Script trialScript;
        bool triedToLevelUpAlready = false;
        public TrialMission(World world, BodyType requiredPlayerBodyType, string[] requiredMissions)
            : base(world, "m_trialMission", requiredPlayerBodyType, requiredMissions)
        {
            trialScript = new Script(true);
            // The waits add up, so the six messages are due at 60, 180, 420, 660, 780 and 810
            // seconds of script time.
            trialScript.Wait(60f);
            trialScript.Event(() =>
            {
                api.AddTimedMessageToQueue(0, 5, Strung.Get("mission_trial_message1"), 16f, null);
            });
            trialScript.Wait(120f);
            trialScript.Event(() =>
            {
                api.AddTimedMessageToQueue(0, 1, Strung.Get("mission_trial_message2"), 16f, null);
            });
            trialScript.Wait(240f);
            trialScript.Event(() =>
            {
                api.AddTimedMessageToQueue(0, 4, Strung.Get("mission_trial_message3"), 16f, null);
            });
            trialScript.Wait(240f);
            trialScript.Event(() =>
            {
                api.AddTimedMessageToQueue(0, 8, Strung.Get("mission_trial_message4"), 16f, null);
            });
            trialScript.Wait(120f);
            trialScript.Event(() =>
            {
                api.AddTimedMessageToQueue(0, 5, Strung.Get("mission_trial_message5"), 16f, null);
            });
            trialScript.Wait(30f);
            trialScript.Event(() =>
            {
                api.AddTimedMessageToQueue(0, 6, Strung.Get("mission_trial_message6"), 32f, null);
            });
            trialScript.EndBuild();
            trialScript.Start();
        }

        public override void UpdateSideMission(float elapsed)
        {
            // The script only advances outside the full version and while no message is active, so
            // time spent showing a message pushes later messages back.
            if (Main.IsFullVersion == false && !api.HasActiveMessage())
            {
                trialScript.Update(elapsed);
            }
        }

        public override void Begin()
        {
            throw new NotImplementedException("Trial mission cannot be begun");
        }

        public override void MissionFail(MissionFailReason reason)
        {
            throw new NotImplementedException("Trial mission cannot be begun/failed");
        }

        /// <summary>
        /// The flag limits this message to once per mission instance.
        /// </summary>
        public void TriedToLevelUpStar()
        {
            if (triedToLevelUpAlready == false)
            {
                api.AddTimedMessageToQueue(0, 4, Strung.Get("mission_trial_triedlevelup"), 16f, null);
                triedToLevelUpAlready = true;
            }
        }
    }
}
