using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Power;

namespace Solar2.Tests
{
    /// <summary>
    /// The tests' one Game (MonoGame allows one a process): the game's Main, with a fixed time step so that the frames
    /// the tests step are not smoothed, and its save device in a folder beside the tests.
    /// </summary>
    public class SteppedMain : Main
    {
        static SteppedMain()
        {
            // The static constructor runs before the first SteppedMain, so the save device finds
            // the variable already set.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", System.IO.Path.GetFullPath("UserData"));
        }

        public SteppedMain()
        {
            IsFixedTimeStep = true;
        }

        /// <summary>
        /// Runs Main.Update (and so PowerMain.Update) for one frame of the given length.
        /// </summary>
        public void Step(double seconds)
        {
            // Elapsed time is the step's length; total time stays zero.
            Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(seconds)));
        }
    }

    /// <summary>
    /// The one thread that owns the tests' Game, its window and its GraphicsDevice. MonoGame takes the first thread that
    /// touches it for its UI thread and uses SDL and the GL context there only, and disposing a Game shuts SDL down for
    /// every window, so the process has this one Game, never disposed, and every test that needs it runs its work here.
    /// </summary>
    public static class GraphicsThread
    {
        static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        static Thread thread;
        static SteppedMain game;

        /// <summary>
        /// Runs the action on the graphics thread with the game (made on first use with its device; its content is not
        /// loaded) and waits for it; an exception it throws is thrown again here.
        /// </summary>
        public static void Run(Action<SteppedMain> action)
        {
            // Two tests arriving at once must still start only one thread.
            lock (work)
            {
                if (thread == null)
                {
                    thread = new Thread(() =>
                    {
                        // Runs queued work one item at a time, in the order added, and never ends.
                        foreach (Action next in work.GetConsumingEnumerable())
                            next();
                    });
                    // Background, so the endless loop does not keep the test process alive.
                    thread.IsBackground = true;
                    thread.Start();
                }
            }

            ExceptionDispatchInfo failure = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try
                    {
                        // Made here on first use so MonoGame takes this thread as its UI thread;
                        // the device is created directly because the game's Run loop is never
                        // started.
                        if (game == null)
                        {
                            game = new SteppedMain();
                            ((IGraphicsDeviceManager)game.Services.GetService(typeof(IGraphicsDeviceManager))).CreateDevice();
                        }
                        action(game);
                    }
                    catch (Exception e)
                    {
                        // Keeps the original stack trace when thrown again on the caller's thread.
                        failure = ExceptionDispatchInfo.Capture(e);
                    }
                    // Set after the catch, so the caller is released whether the action failed or
                    // not; failure is written before it and read only after the wait.
                    done.Set();
                });
                done.Wait();
            }
            failure?.Throw();
        }
    }
}
