using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The start: does the host's part of the Unity engine. It lays out the scenes, loads PreLoad
    /// first, plays a step of frames for each typed input line and prints what the frames showed.
    /// </summary>
    public static class Program
    {
        static readonly string[] buttons = { "Enter", "Jump", "Pause", "Switch" };
        static readonly string[] axes = { "Horizontal", "Vertical", "Switch Trigger" };
        static string prefs_path;

        public static void Main(string[] args)
        {
            string prefs = "playerprefs.txt";
            string joystick = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--prefs") prefs = args[i + 1];
                else if (args[i] == "--joystick") joystick = args[i + 1];
            }
            Boot(prefs, joystick, Console.Out);
            string line;
            while ((line = Console.ReadLine()) != null && Play(line)) { }
            Finish();
        }

        /// <summary>
        /// A new run: the prefs file is read, the scenes are laid out and PreLoad is loaded.
        /// </summary>
        public static void Boot(string prefs, string joystick, TextWriter output)
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Engine.Reset(output);
            XInputDotNetPure.GamePad.left_motor = XInputDotNetPure.GamePad.right_motor = 0;
            prefs_path = prefs;
            PlayerPrefs.Read(prefs);
            Input.SetJoysticks(joystick == null ? new string[0] : new[] { joystick });
            Scenes.Register();
            Engine.LoadScene("PreLoad");
        }

        /// <summary>
        /// One typed line: the buttons held and axes set, comma separated, with "*N" for N frames.
        /// False once the game has quit.
        /// </summary>
        public static bool Play(string line)
        {
            int frames = 1;
            List<string> held = new List<string>();
            Dictionary<string, float> values = new Dictionary<string, float>();
            foreach (string part in line.Split(',').Select(p => p.Trim()).Where(p => p != ""))
            {
                string[] kv = part.Split('=');
                if (part.StartsWith("*") && int.TryParse(part.Substring(1), out int n)) frames = n;
                else if (kv.Length == 2 && axes.Contains(kv[0].Trim()) && float.TryParse(kv[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float v)) values[kv[0].Trim()] = v;
                else if (buttons.Contains(part)) held.Add(part);
                else Engine.Print("error: unknown input '" + part + "'");
            }
            Input.Set(held, values);
            for (int i = 0; i < frames && !Engine.quit; i++)
            {
                Engine.Frame();
            }
            if (Engine.quit) return false;
            Engine.output.Write(Engine.Describe());
            return true;
        }

        /// <summary>
        /// The program ends: PlayerPrefs are written to the prefs file.
        /// </summary>
        public static void Finish()
        {
            PlayerPrefs.Write(prefs_path);
        }
    }
}
