#region Using Statements

using System.Collections.Generic;
using System;

#endregion

namespace Power
{
    /// <summary>
    /// This script will allow you to set up a simple time-based script, and call it.
    /// </summary>
    public class Script
    {
        #region Small Script Classes for Scripting Interface

        /// <summary>
        /// Element in a script object.  There are five of them.
        /// One is for holding, for queueing up future events.
        /// One is for waiting, to make some time pass.
        /// One is for making events, to do some instant state change.
        /// One runs events that occur over a length of time.
        /// One runs sub-scripts, which are nested inside this one.
        /// </summary>
        struct ScriptElement
        {
            public ScriptElementType type;
            public float duration;
            public Script script;
            public ScriptEvent eventCallback;
            public ScriptUpdateEvent updateEventCallback;
            public float elementStartTime;
        }

        /// <summary>
        /// The types of scripts there are, each with different uses
        /// </summary>
        enum ScriptElementType { Hold, Wait, Event, UpdateEvent, Script }

        #endregion

        bool isRunning;
        float scriptTime;
        float totalScriptTime;
        int currentElement;
        float elementTime;
        List<ScriptElement> internalScript;
        /// <summary>
        /// True between BeginBuild and EndBuild; Start refuses to run while it is set.
        /// </summary>
        bool beginCalled = false;

        public bool IsRunning { get { return isRunning; } }
        
        /// <summary>
        /// Get the total runtime of the script.  You can get this either right away,
        /// or at the end, after or in the EndBuild function.
        /// </summary>
        public float TotalRuntime { get { return totalScriptTime; } }

        /// <summary>
        /// With false, BeginBuild must be called before adding elements, since the element list is
        /// only created there.
        /// </summary>
        public Script(bool callBegin)
        {
            if (callBegin)
            {
                BeginBuild();
            }
        }

        /// <summary>
        /// Begin building a script.  Call Hold, Wait, Event, UpdateEvent,
        /// and PlayScript in between this and EndBuild
        /// </summary>
        public void BeginBuild()
        {
            beginCalled = true;
            isRunning = false;
            internalScript = new List<ScriptElement>(10);
        }

        /// <summary>
        /// Call an event at a particular time in the script.  This will happen instantly.
        /// </summary>
        public void Event(ScriptEvent callback)
        {
            ScriptElement elem = new ScriptElement();
            elem.type = ScriptElementType.Event;
            elem.eventCallback = callback;
            elem.duration = 0;

            internalScript.Add(elem);
        }

        /// <summary>
        /// Create an event that lasts for some amount of time.  The event will have access
        /// to the elapsed time since it began.
        /// </summary>
        public void UpdateEvent(float duration, ScriptUpdateEvent callback)
        {
            ScriptElement elem = new ScriptElement();
            elem.type = ScriptElementType.UpdateEvent;
            elem.updateEventCallback = callback;
            elem.duration = duration;

            internalScript.Add(elem);
        }

        /// <summary>
        /// Hold until this event is called, allowing for other events to take place the entire time.
        /// </summary>
        public void Hold()
        {
            ScriptElement elem = new ScriptElement();
            elem.type = ScriptElementType.Hold;
            elem.duration = 0;

            internalScript.Add(elem);
        }

        /// <summary>
        /// Wait a certain amount of time before continuing on with other events.
        /// </summary>
        public void Wait(float seconds)
        {
            ScriptElement elem = new ScriptElement();
            elem.type = ScriptElementType.Wait;
            elem.duration = seconds;

            internalScript.Add(elem);
        }

        /// <summary>
        /// Add a sub-script to this script.  They can nest infinitely, but they can't do infinite loops.
        /// Useful if, say, power turns on after some amount of time, so you can start building the
        /// particles in a sub-script, then wait in this outer script until the "power is online"
        /// and then you can be finished with the whole thing.
        /// </summary>
        public void PlayScript(Script script)
        {
            ScriptElement elem = new ScriptElement();
            elem.type = ScriptElementType.Script;
            elem.script = script;
            // The length is read now, so the sub-script must already have had EndBuild called. The
            // outer script moves on after this time even if the sub-script is holding or still
            // running.
            elem.duration = script.TotalRuntime;

            internalScript.Add(elem);
        }

        /// <summary>
        /// End building the script
        /// </summary>
        public void EndBuild()
        {
            beginCalled = false;

            totalScriptTime = 0;

            for (int i = 0; i < internalScript.Count; i++)
            {
                ScriptElement elem = internalScript[i];
                // Start times are the running sum of earlier durations. Example: Wait(2), Event,
                // UpdateEvent(3) start at 0, 2 and 2, for a total of 5. Holds and events add
                // nothing.
                elem.elementStartTime = totalScriptTime;
                internalScript[i] = elem;

                totalScriptTime += internalScript[i].duration;
            }
        }

        /// <summary>
        /// Start the script.  You can start/stop the script at any time.
        /// </summary>
        public void Start()
        {
            scriptTime = 0;

            isRunning = true;

            if (internalScript.Count == 0)
            {
                throw new System.Exception("Need Script before you can play it");
            }
            if (beginCalled)
            {
                throw new System.Exception("End needs to be called before script can be used");
            }

            // Starting at -1 lets IncrementScript move to element 0 and fire any leading events at
            // once.
            currentElement = -1;
            IncrementScript();
        }

        /// <summary>
        /// End the script prematurely and go back to the beginning of it.
        /// </summary>
        public void Abort()
        {
            isRunning = false;
        }

        /// <summary>
        /// Use this to skip the time waited on the current script for hold or wait
        /// </summary>
        public void SkipElement()
        {
            if (currentElement >= 0 && currentElement < internalScript.Count)
            {
                // Moving the clock to the element's end keeps the next element from starting with
                // leftover or negative time. A hold has zero length, so skipping it resumes at its
                // scheduled start.
                scriptTime = internalScript[currentElement].elementStartTime + internalScript[currentElement].duration;
            }
            IncrementScript();
        }

        /// <summary>
        /// This will return true if the script is holding, false if not. Note
        /// this won't be true momentarily as the script goes through a block, it's
        /// only true while it's having a hold block.
        /// </summary>
        public bool IsHolding()
        {
            // isRunning is checked first because after the last element currentElement equals the
            // element count.
            return isRunning && internalScript[currentElement].type == ScriptElementType.Hold;
        }

        /// <summary>
        /// Keep the state up-to-date for each script.  This will run the right events
        /// if they are instantaneous, also end the outer script if it has run too long,
        /// and manage scripts within scripts.
        /// </summary>
        void IncrementScript()
        {
            // Events take no time, so a run of them all fires in one call. The loop stops at the
            // first Wait, Hold, UpdateEvent or Script, or at the end.
            do
            {
                //increment the element
                currentElement++;

                //if the script goes too long, say it is finished
                if (currentElement >= internalScript.Count)
                {
                    isRunning = false;
                    return;
                }

                //get the time that's left based on the time we are starting this script block
                elementTime = scriptTime - internalScript[currentElement].elementStartTime;

                //perform the script
                switch (internalScript[currentElement].type)
                {
                    //do a script inside a script
                    case ScriptElementType.Script:
                        // This restarts the sub-script from its beginning and throws if it is
                        // empty or still being built.
                        internalScript[currentElement].script.Start();
                        break;
                    //run the event, this will just direct script blocks to these appropriately
                    case ScriptElementType.Event:
                        internalScript[currentElement].eventCallback();
                        break;
                }
            }
            //repeat the loop if we found instantaneous events.
            while (internalScript[currentElement].type == ScriptElementType.Event);
        }

        /// <summary>
        /// Update the script!
        /// </summary>
        public void Update(float elapsed)
        {
            //dont if the script isn't running or is holding
            if (isRunning == false || internalScript[currentElement].type == ScriptElementType.Hold)
                return;

            //count that time down
            scriptTime += elapsed;
            elementTime += elapsed;

            //if we ran out of time, go onto the next script block
            if (elementTime >= internalScript[currentElement].duration)
            {
                IncrementScript();
            }

            //if it didn't have any blocks, end the whole thing so we don't waste time updating it
            if (!isRunning)
            {
                return;
            }

            //run stuff based on the type of block we are using
            switch (internalScript[currentElement].type)
            {
                //this will run some block that happens over the period of time
                //elapsed added only so I can pass the whole time block that's
                //been happening over that period of time
                case ScriptElementType.UpdateEvent:
                    // On its first update this gets the carried-over time, so time can already
                    // exceed elapsed.
                    internalScript[currentElement].updateEventCallback(elapsed, elementTime);
                    break;
                    //update the script clearly
                case ScriptElementType.Script:
                    // A sub-script started on this update also gets the whole elapsed time right
                    // away.
                    internalScript[currentElement].script.Update(elapsed);
                    break;
            }
        }
    }
}
