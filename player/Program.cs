// The host example: runs the game on the engine stand-in and turns typed commands into input events.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Returns the asset folder. A non-empty ARCHERY_ASSETS wins. Otherwise it walks up from the
    /// working directory, then from the app's base directory, and returns the first ancestor that
    /// has an "Assets" subfolder. If none is found it falls back to the relative path "Assets".
    /// </summary>
    static string FindAssets()
    {
        string env = Environment.GetEnvironmentVariable("ARCHERY_ASSETS");
        if (!string.IsNullOrEmpty(env)) return env;
        foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                if (Directory.Exists(Path.Combine(d.FullName, "Assets"))) return Path.Combine(d.FullName, "Assets");
        return "Assets";
    }

    /// <summary>
    /// Yields def both when the variable is unset and when it is set to an empty string.
    /// </summary>
    static string Env(string name, string def) => Environment.GetEnvironmentVariable(name) is string v && v != "" ? v : def;

    public static int Main()
    {
        // The data folder defaults to an "archery" folder under the user's local application data.
        string data = Env("ARCHERY_DATA", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "archery"));
        UpdateConfig.URL = Env("ARCHERY_UPDATE_URL", "http://127.0.0.1:8731/request.php");
        HttpNetWork.httpIP = Env("ARCHERY_LOGIN_URL", "http://127.0.0.1:8732/Archery/login?facebook_id=14411");
        Host.Echo = true;
        // Start comes before LoadScene, and one Step runs before the first command is read.
        Host.Start(FindAssets(), data);
        Host.LoadScene("init");
        Host.Step();
        string line;
        while (!Host.Quit && (line = Console.ReadLine()) != null)
        {
            // Blank lines are skipped; rest keeps everything after the command word, so "click
            // Play Button" targets "Play Button".
            string[] a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0) continue;
            string rest = line.Trim().Substring(a[0].Length).Trim();
            // Invariant culture makes "1.5" parse the same under every locale.
            float F(int i) => float.Parse(a[i], CultureInfo.InvariantCulture);
            // Every command steps one frame afterwards unless it sets frames: "frames N" steps N,
            // while wait and quit step none.
            int frames = 1;
            try
            {
                switch (a[0])
                {
                    case "frames": frames = int.Parse(a[1]); break;
                    case "wait": Host.Wait(F(1)); frames = 0; break;
                    case "click": Host.Click(rest); break;
                    case "toggle": Host.Toggle(rest); break;
                    // A touch or key with an unlisted subcommand falls to the unknown-command
                    // case; a missing argument throws IndexOutOfRangeException, caught below.
                    case "touch" when a[1] == "down": Host.TouchDown(F(2), F(3)); break;
                    case "touch" when a[1] == "move": Host.TouchMove(F(2), F(3)); break;
                    case "touch" when a[1] == "up": Host.TouchUp(); break;
                    case "key" when a[1] == "escape": Host.KeyDown(KeyCode.Escape); break;
                    case "dump": Console.Write(Host.Dump(rest == "" ? null : rest)); break;
                    case "quit": Host.Quit = true; frames = 0; break;
                    default: Console.WriteLine("error: unknown command: " + line.Trim()); break;
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
            {
                // Only parse and missing-argument errors are reported here; after one, frames is
                // still 1 unless it was changed before the throw.
                Console.WriteLine("error: bad command: " + line.Trim());
            }
            Host.Step(frames);
        }
        // Reached after quit or when input ends.
        Host.Pause(true);
        return 0;
    }
}
