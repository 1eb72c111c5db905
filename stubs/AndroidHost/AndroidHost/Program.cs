// Stand-in for Android's launcher: starts the app's launcher activity as Android does, prints what the screen shows after
// each step and carries out the lines typed on standard input (see Screen.Help).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.Content;

namespace AndroidHost
{
    public static class Program
    {
        private const string Usage = "usage: AndroidHost [--assembly <app.dll>]... [--activity <type>] [--extra <key>=<value>]...";

        /// <summary>
        /// The Android head's assembly, looked for beside the launcher when no --assembly is given.
        /// </summary>
        private const string HeadAssembly = "EvraTo.Mobile.Seafarer.Droid";

        public static int Main(string[] args)
        {
            var assemblies = new List<Assembly>();
            string activityName = null;
            // Each --extra value goes into the launch intent as a string extra. Tapping the app's
            // icon in Android's launcher cannot supply extras like these.
            var intent = new Intent(Intent.ActionMain);
            for (int i = 0; i < args.Length; i++)
            {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--assembly" when value != null:
                        assemblies.Add(Assembly.LoadFrom(Path.GetFullPath(value)));
                        i++;
                        break;
                    case "--activity" when value != null:
                        activityName = value;
                        i++;
                        break;
                    case "--extra" when value != null && value.Contains('='):
                        var pair = value.Split('=', 2);
                        intent.PutExtra(pair[0], pair[1]);
                        i++;
                        break;
                    default:
                        Console.Error.WriteLine(Usage);
                        return 2;
                }
            }
            string head = Path.Combine(AppContext.BaseDirectory, HeadAssembly + ".dll");
            if (assemblies.Count == 0 && File.Exists(head))
                assemblies.Add(Assembly.LoadFrom(head));
            // --activity can start any type, taken by its full name from the first loaded assembly
            // that has it. Android's launcher starts only the activity the app marks as its
            // launcher.
            var activityType = activityName != null
                ? assemblies.Select(a => a.GetType(activityName)).FirstOrDefault(t => t != null)
                : Screen.FindLauncherActivity(assemblies);
            if (activityType == null)
            {
                Console.Error.WriteLine("No launcher activity found. " + Usage);
                return 2;
            }

            Screen screen = null;
            try
            {
                screen = Screen.Start(activityType, intent);
                Console.WriteLine(screen.Describe());
                Console.WriteLine(Screen.Help);
                while (!screen.HasEnded)
                {
                    if (!Console.IsInputRedirected)
                        Console.Write("> ");
                    string line = Console.ReadLine();
                    if (line == null || line.Trim() == "quit" || line.Trim() == "exit")
                        break;
                    if (Console.IsInputRedirected)
                        Console.WriteLine("> " + line);
                    Console.WriteLine(screen.Execute(line));
                }
                if (screen.HasEnded)
                    Console.WriteLine("(the app has ended)");
                return 0;
            }
            catch (AppCrashedException e)
            {
                Console.WriteLine(e.Message);
                Console.Error.WriteLine(e.InnerException);
                return 1;
            }
            finally
            {
                screen?.Quit();
            }
        }
    }
}
