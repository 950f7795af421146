using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

/// <summary>
/// Runs the stand-in player as its own process with its own PlayerPrefs file, on a script of commands or
/// line by line, and keeps what it prints.
/// </summary>
public class PlayerRun
{
    public const string Gravity = "int ControlType 1";
    public const string ClickStart = "click StartPanel/StartBtn";
    private readonly string prefsPath = Path.GetTempFileName();
    private Process process;
    public readonly List<string> Log = new List<string>();

    /// <param name="prefs">Saved values the run starts with, as "int key value".</param>
    public PlayerRun(params string[] prefs)
    {
        File.WriteAllLines(prefsPath, prefs.Select(pref => pref.Replace(' ', '\t')));
    }

    /// <summary>
    /// Runs the commands to the end of input and returns all that the player printed.
    /// </summary>
    public string Run(params string[] commands)
    {
        Start();
        process.StandardInput.Write(string.Join("\n", commands) + "\n");
        process.StandardInput.Close();
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        Log.AddRange(output.Split('\n'));
        return output;
    }

    /// <summary>
    /// Sends commands and a state line, and returns what they printed, the state last.
    /// </summary>
    public List<string> Send(params string[] commands)
    {
        Start();
        process.StandardInput.Write(string.Join("\n", commands) + "\nstate\n");
        List<string> lines = new List<string>();
        string line;
        while ((line = process.StandardOutput.ReadLine()) != null)
        {
            lines.Add(line);
            if (line.StartsWith("state:"))
            {
                break;
            }
        }
        Log.AddRange(lines);
        return lines;
    }

    /// <summary>
    /// Steers with the tilt (gravity control, sensitivity 1.3) by what "ahead" shows, for at most the given
    /// seconds or until a printed line passes the check: away from the obstacles and towards the crystals,
    /// or, with seek, into the nearest obstacle.
    /// </summary>
    public void Pilot(float seconds, Func<string, bool> until, bool seek = false)
    {
        for (float time = 0; time < seconds; time += 0.05f)
        {
            List<string> view = Send("ahead");
            float turn = Value(view.Last(), "turn");
            List<float> obstacles = Pieces(view, "obstacle");
            List<float> crystals = Pieces(view, "crystal");
            List<float> close = Pieces(view, "obstacle", 15);
            float target = turn;
            if (seek && obstacles.Count > 0)
            {
                target = obstacles[0];
            }
            else if (obstacles.Count > 0)
            {
                target = Enumerable.Range(0, 72).Select(i => i * 5f)
                    .OrderByDescending(c => Math.Min(obstacles.Min(o => Gap(c, o)), 60)).ThenBy(c => Gap(c, turn)).First();
            }
            else if (crystals.Count > 0)
            {
                target = crystals[0];
            }
            float delta = ((target - turn) % 360 + 540) % 360 - 180;
            // Near an obstacle, a turn clear of it (the player's body touches a blocker up to about 25 degrees
            // off) is held until it passes, rather than swung through it.
            bool hold = !seek && close.Count > 0 && close.Min(o => Gap(turn, o)) > 30;
            float tilt = hold ? 0 : Math.Clamp(delta / (15 * 1.3f * 3), -1, 1);
            if (Send("tilt " + tilt.ToString(CultureInfo.InvariantCulture), "wait 0.05").Any(until) || process.HasExited)
            {
                return;
            }
        }
    }

    /// <summary>
    /// Quits the player, which saves PlayerPrefs, and returns what it printed last.
    /// </summary>
    public string Quit()
    {
        return Run("quit");
    }

    /// <summary>
    /// A value the player saved, or null.
    /// </summary>
    public string Pref(string key)
    {
        string line = File.ReadAllLines(prefsPath).FirstOrDefault(l => l.Split('\t')[1] == key);
        return line == null ? null : line.Split('\t')[2];
    }

    /// <summary>
    /// A number from a "state:" or "show" line, by its name.
    /// </summary>
    public static float Value(string line, string name)
    {
        return float.Parse(Regex.Match(line, name + @"=([-\d.]+)").Groups[1].Value, CultureInfo.InvariantCulture);
    }

    public string LastState()
    {
        return Log.Last(line => line.StartsWith("state:"));
    }

    private static float Gap(float a, float b)
    {
        return Math.Abs(((a - b) % 360 + 540) % 360 - 180);
    }

    private static List<float> Pieces(List<string> view, string kind, float range = 130)
    {
        return view.Select(line => Regex.Match(line, "^ahead: " + kind + @" (\d+) turn (\d+)")).Where(m => m.Success && float.Parse(m.Groups[1].Value) < range)
            .Select(m => float.Parse(m.Groups[2].Value)).ToList();
    }

    private void Start()
    {
        if (process != null)
        {
            return;
        }
        ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "UnityPlayer.dll"));
        start.RedirectStandardInput = true;
        start.RedirectStandardOutput = true;
        start.Environment["PLAYERPREFS"] = prefsPath;
        process = Process.Start(start);
    }
}
