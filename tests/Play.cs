using System;
using System.Diagnostics;
using System.IO;

namespace Tests
{
    // Runs the player as a user does: a fresh program for each run, the commands on its standard input, what it prints returned.
    static class Play
    {
        public static string Run(string scene, params string[] commands)
        {
            ProcessStartInfo info = new ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, "Player"), scene)
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false
            };
            using (Process process = Process.Start(info))
            {
                process.StandardInput.Write(string.Join("\n", commands) + "\nquit\n");
                process.StandardInput.Close();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }
    }
}
