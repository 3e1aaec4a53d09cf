using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;

namespace Solar2.Tests
{
    /// <summary>
    /// The one thread that owns the tests' Game and its GraphicsDevice. MonoGame takes the first thread that touches it for
    /// its UI thread and creates and uses the GL context there only, so every test that needs the device runs its work here.
    /// </summary>
    public static class GraphicsThread
    {
        static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        static Thread thread;
        static Game game;

        /// <summary>
        /// Runs the action on the graphics thread with the game (made on first use, one frame run so that its device
        /// exists) and waits for it; an exception it throws is thrown again here.
        /// </summary>
        public static void Run(Action<Game> action)
        {
            lock (work)
            {
                if (thread == null)
                {
                    thread = new Thread(() =>
                    {
                        foreach (Action next in work.GetConsumingEnumerable())
                            next();
                    });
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
                        if (game == null)
                        {
                            game = new Game();
                            new GraphicsDeviceManager(game);
                            game.RunOneFrame();
                        }
                        action(game);
                    }
                    catch (Exception e)
                    {
                        failure = ExceptionDispatchInfo.Capture(e);
                    }
                    done.Set();
                });
                done.Wait();
            }
            failure?.Throw();
        }
    }
}
