/*
 * Runs the game and turns any exception that escapes into an error report. It unwraps exceptions
 * built by Main.BuildRethrowException, prints the report to the console and shows it through
 * ExceptionCatcher. If that fails, it writes the report to log.txt, and if that also fails it
 * throws the report as a new exception.
 */
#region Using Statements
using System;
using System.IO;
#endregion

namespace Solar2
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
			try
			{
				using (Main game = new Main())
				{
					game.Run();
				}
			}
			catch (Exception e)
			{
				string message = e.Message;
				string trace = e.StackTrace;
				// A message starting with "inner" together with an inner exception marks a wrapped
				// error. The message then comes from the inner exception, and the trace from the
				// wrapper's message with "inner" removed.
				if (e.Message.StartsWith("inner") && e.InnerException != null)
				{
					message = e.InnerException.Message;
					trace = e.Message.Replace("inner", "");
				}

				//Show a popup error box and also dump the error to console
				string full = "**** An Error has been found in " + Solar2.Main.FullName + " ****\n";
				full += "Please take a screenshot of this log and send it to support@studio.example\n";
				full += "\n";
				full += "--- Error Message ---\n";
				full += message + "\n";
				full += "\n";
				full += "--- Stack Trace ---\n";
				full += trace + "\n";
				Console.WriteLine(full);

				try
				{
					// The same unwrapping rule picks which exception ExceptionCatcher displays.
					using (ExceptionCatcher.ExceptionCatcher catcher = new ExceptionCatcher.ExceptionCatcher(e.InnerException != null && e.Message.StartsWith("inner") ? e.InnerException : e, Solar2.Main.FullName + " Error"))
					{
						catcher.Run();
					}
				}
				catch
				{
					try
					{
						FileStream errorStream = File.Open("log.txt", FileMode.OpenOrCreate, FileAccess.Write);
						StreamWriter writer = new StreamWriter(errorStream);
						writer.WriteLine("");
						writer.WriteLine("----------------- LOG " + DateTime.Now.ToString() + " -----------------");
						writer.WriteLine(full);
						writer.Close();
						errorStream.Close();
					}
					catch
					{
						//If all else fails
						throw new Exception(full);
					}
				}

			}
        }
    }
}
