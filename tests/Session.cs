using System;
using System.IO;
using Example;
using UnityEngine;
using Xunit;

// The engine's stand-in is one static world, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// One run of the start on typed input lines, with its own prefs file.
    /// </summary>
    public sealed class Session : IDisposable
    {
        public const string defaults = "int zones_unlocked 1\nfloat music_volume 0.75\nfloat sound_volume 1\n"
            + "float screen_shake 1\nfloat force_feedback 1\nint gamepad 0\n";

        public readonly string prefs_path = Path.GetTempFileName();
        readonly StringWriter output = new StringWriter();

        public Session(string prefs = null, string joystick = null)
        {
            if (prefs == null)
            {
                File.Delete(prefs_path);
            }
            else
            {
                File.WriteAllText(prefs_path, prefs);
            }
            Program.Boot(prefs_path, joystick, output);
        }

        /// <summary>
        /// Plays the lines and returns what they printed.
        /// </summary>
        public string Play(params string[] lines)
        {
            int from = output.GetStringBuilder().Length;
            foreach (string line in lines)
            {
                Program.Play(line);
            }
            return output.ToString().Substring(from);
        }

        /// <summary>
        /// From the main menu, down to the entry and into it.
        /// </summary>
        public string Open(int entry)
        {
            for (int i = 0; i < entry; i++)
            {
                Play("Vertical=-1", "*10");
            }
            return Play("Enter", "*6");
        }

        /// <summary>
        /// From the start through the level select (moved by the lines given) into a level.
        /// </summary>
        public static Session Level(string prefs = defaults, params string[] select)
        {
            Session s = new Session(prefs);
            s.Play("*2");
            s.Open(0);
            s.Play(select);
            s.Play("Enter");
            return s;
        }

        public string Prefs()
        {
            Program.Finish();
            return File.ReadAllText(prefs_path);
        }

        public static T Find<T>(string name)
        {
            return GameObject.Find(name).GetComponent<T>();
        }

        public void Dispose()
        {
            File.Delete(prefs_path);
        }
    }
}
