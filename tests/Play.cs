using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Landenor.Helpers.DesignPatterns;
using Landenor.Navigation;
using Player;
using UnityEngine;
using Xunit;

namespace Tests
{
    // Plays a scene as a user does: in this process (Load, Execute) or as a fresh program for each run (Run), and reads what it shows.
    static class Play
    {
        /// <summary>
        /// Open singleton definitions; Fresh closes each over every concrete component type, since
        /// every closed type keeps its own static instance.
        /// </summary>
        static readonly Type[] singletons = { typeof(SingletonGameObjectWithComponent<>), typeof(SingletonSceneGameObjectWithComponent<>), typeof(SingletonSceneOnlyGameObjectWithComponent<>) };

        // A new play, as the editor starts it: a fresh world and the scripts reloaded (singletons look for their instance again, static caches are empty).
        public static void Fresh()
        {
            Host.Reset();
            // Only concrete, fully closed Component types can be put into MakeGenericType and have
            // their static DestroyInstance invoked.
            foreach (Type type in new[] { typeof(NavigationManager), typeof(Landenor.Helpers.TracesManager), typeof(FactorySample.Main), typeof(Play) }.SelectMany(t => t.Assembly.GetTypes())
                .Where(t => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters))
            {
                foreach (Type singleton in singletons)
                {
                    // DestroyInstance must be a public static method with no parameters, because
                    // it is invoked with no target and no arguments.
                    singleton.MakeGenericType(type).GetMethod("DestroyInstance").Invoke(null, null);
                }
            }
            // Set back to true, as at a fresh start, so the next NavigationCamera does not see an
            // earlier test's first init.
            typeof(NavigationCamera).GetField("firstInit", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
            // Every non-public static field of SwapLightmapsStreaming must hold a non-null
            // IDictionary, or the cast or Clear throws.
            foreach (FieldInfo cache in typeof(SwapLightmapsStreaming).GetFields(BindingFlags.NonPublic | BindingFlags.Static))
            {
                ((System.Collections.IDictionary)cache.GetValue(null)).Clear();
            }
        }

        public static void Load(string scene, params string[] commands)
        {
            // Fresh first, so the scene's singletons bind to its own objects and not to a previous
            // test's.
            Fresh();
            SceneList.Load(scene);
            Execute(commands);
        }

        public static void Execute(params string[] commands)
        {
            foreach (string command in commands)
            {
                Commands.Execute(command);
            }
        }

        // Runs frames until the condition holds (downloads run in the background).
        public static void Until(Func<bool> done)
        {
            // Gives up after 1000 frames, each followed by a 5 ms sleep (about 5 s plus frame
            // time).
            for (int i = 0; i < 1000 && !done(); i++)
            {
                Host.Frame();
                Thread.Sleep(5);
            }
            // Checks again so a condition met on the very last frame still passes.
            Assert.True(done());
        }

        public static string[] Labels()
        {
            // Only Label entries, in the order they were drawn.
            return Host.lastGUI.Where(g => g.kind == "Label").Select(g => g.text).ToArray();
        }

        public static string Run(string scene, params string[] commands)
        {
            // The Player executable beside the test binaries, with the scene as its only argument.
            ProcessStartInfo info = new ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, "Player"), scene)
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false
            };
            using (Process process = Process.Start(info))
            {
                // A trailing quit ends the player even when the commands do not. Closing the input
                // then marks the end of the script.
                process.StandardInput.Write(string.Join("\n", commands) + "\nquit\n");
                process.StandardInput.Close();
                // Reads all output before WaitForExit, so a full output pipe cannot block the
                // child while this side waits.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        // What a run of the scene printed for its get and call commands.
        public static string[] Ask(string scene, params string[] commands)
        {
            Host.Reset();
            return Values(Run(scene, commands));
        }

        // What the player printed for each get and call command (or only for the given one), in order: the first line after the
        // echoed command that is no log line; for a get, its "Obj/Comp.member = " line (taken off) or its "? " error.
        public static string[] Values(string output, string command = null)
        {
            List<string> values = new List<string>();
            string prefix = null;
            // Drops carriage returns so CRLF output leaves no '\r' on the values.
            foreach (string line in output.Replace("\r", "").Split('\n'))
            {
                if (line.StartsWith("> "))
                {
                    string echoed = line.Substring(2);
                    // A different command than the one asked for, or anything but get/call, gives
                    // null, so lines are skipped until the next echo. For `> get
                    // "A/Transform.position"` the prefix is "A/Transform.position = ". A call
                    // gives "", so its first non-log line matches.
                    prefix = command != null && echoed != command ? null : echoed.StartsWith("get ") ? echoed.Substring(4).Trim('"') + " = " : echoed.StartsWith("call ") ? "" : null;
                }
                else if (prefix != null && !line.StartsWith("[Log] ") && !line.StartsWith("[Warning] ") && !line.StartsWith("[Error] ")
                    && (line.StartsWith(prefix) || line.StartsWith("? ")))
                {
                    // "? " lines are kept whole, and a call's "" prefix takes the line whole too.
                    values.Add(line.StartsWith(prefix) ? line.Substring(prefix.Length) : line);
                    // One value per echoed command; later lines wait for the next echo.
                    prefix = null;
                }
            }
            return values.ToArray();
        }
    }
}
