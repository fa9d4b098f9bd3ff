/*
 * Tests of the title flow (first launch, main menu, music, settings, controls and credits), each
 * on a fresh Session and its own prefs file. Each test plays input lines, then checks the printed
 * output, the Unity cursor and object state, or the prefs file that Prefs() writes once the
 * program has finished.
 */
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class TitleTests
    {
        /// <summary>
        /// RGBA color suffixes printed after a box or texture, used to tell menu items apart by
        /// their color.
        /// </summary>
        const string white = " 1.00 1.00 1.00 1.00";
        const string orange = " 1.00 0.60 0.00 1.00";

        /// <summary>
        /// A null prefs argument deletes the file. The joystick argument sets the gamepad default:
        /// none gives 0 and "Pad" gives 1. All defaults are written in this exact order.
        /// </summary>
        [Theory]
        [InlineData(null, 0)]
        [InlineData("Pad", 1)]
        public void FirstLaunchWritesTheDefaultsAndOpensTheMenu(string joystick, int gamepad)
        {
            using Session s = new Session(joystick: joystick);
            Assert.Contains("loaded MainMenu", s.Play("*1"));
            Assert.False(Cursor.visible);
            Assert.Equal("int zones_unlocked 1\nint 1_completed 0\nint 2_completed 0\nint 3_completed 0\nint 4_completed 0\n"
                + "int total_completed 0\nint last_zone_played 1\nint last_level_played 1\nfloat music_volume 0.75\n"
                + "float sound_volume 1\nfloat screen_shake 1\nfloat force_feedback 1\nint gamepad " + gamepad + "\n", s.Prefs());
        }

        /// <summary>
        /// A file that already exists is written back unchanged, and no missing keys are added.
        /// </summary>
        [Fact]
        public void ALaterLaunchKeepsWhatThePrefsHold()
        {
            using Session s = new Session("int zones_unlocked 3\nfloat music_volume 0.3\nint gamepad 1\n");
            s.Play("*1");
            Assert.Equal("int zones_unlocked 3\nfloat music_volume 0.3\nint gamepad 1\n", s.Prefs());
        }

        /// <summary>
        /// Up from Play wraps to Quit and down wraps back. After Enter on Quit the quit comes only
        /// after four more frames.
        /// </summary>
        [Fact]
        public void MenuFocusWrapsBothWaysAndQuitEndsTheProgram()
        {
            using Session s = new Session();
            string o = s.Play("*2", "Vertical=1");
            Assert.Contains("box \"Quit\"" + white, o);
            Assert.Contains("box \"Play\"" + orange, o);
            Assert.Contains("box \"Play\"" + white, s.Play("*10", "Vertical=-1"));
            o = s.Play("*10", "Vertical=1", "*10", "Enter", "*4");
            Assert.DoesNotContain("quit", o);
            Assert.Contains("quit", s.Play("*1"));
            Assert.True(Engine.quit);
            // Quitting from the menu saves 0 as the last zone and level played.
            Assert.Contains("int last_zone_played 0\nint last_level_played 0", s.Prefs());
        }

        /// <summary>
        /// Going to Settings and back to the main menu must leave exactly one object tagged Music
        /// Player.
        /// </summary>
        [Fact]
        public void EnteringTheMenuAgainKeepsOneMusicPlayer()
        {
            using Session s = new Session();
            s.Play("*2");
            Assert.Contains("loaded Settings", s.Open(1));
            Assert.Contains("loaded MainMenu", s.Play("Vertical=1", "Enter", "*6"));
            Assert.Single(GameObject.FindGameObjectsWithTag("Music Player"));
        }

        [Fact]
        public void MusicPlaysTheNextTrackWhenTheClipHasPlayed()
        {
            using Session s = new Session();
            // Exactly one track, numbered 1 to 10, starts at volume 0.75 over the first 251
            // frames, and exactly one more starts on the next frame.
            Assert.Single(Regex.Matches(s.Play("*2", "*249"), @"sound Music/([1-9]|10) 0.75"));
            Assert.Single(Regex.Matches(s.Play("*1"), @"sound Music/([1-9]|10) 0.75"));
        }

        [Fact]
        public void SettingsChangeAtOnceAndAreSavedOnBack()
        {
            using Session s = new Session();
            s.Play("*2");
            s.Open(1);
            // One step left lowers the music from 0.75 to 0.55 at once, and the slider texture is
            // drawn 95 wide. The prefs still hold 0.75 until Back.
            string o = s.Play("Horizontal=-1, *10");
            Assert.Matches(@"playing Music/\d+ 0.55", o);
            Assert.Contains("texture 644.00 210.00 95.00 16.00" + white, o);
            Assert.Contains("box \"Sound\"" + orange, o);
            Assert.Equal(0.75f, PlayerPrefs.GetFloat("music_volume"));

            o = s.Play("Vertical=1", "*10", "Vertical=1", "Enter");
            Assert.Contains("box \"Gamepad\"" + white, o);
            Assert.Contains("texture 644.00 498.00 16.00 16.00" + white, o);
            // After Back the main menu is loaded, and the prefs then hold music 0.55 and gamepad
            // 0.
            s.Play("Horizontal=-1", "*10", "Vertical=-1", "Enter", "*6");
            Assert.Equal("MainMenu", Application.loadedLevelName);
            Assert.Equal(0.55f, PlayerPrefs.GetFloat("music_volume"), 3);
            Assert.Equal(0, PlayerPrefs.GetInt("gamepad"));
        }

        /// <summary>
        /// The sign sprite is named after the gamepad pref, and Jump acts as Back with a click.
        /// </summary>
        [Theory]
        [InlineData(0, "keyboard")]
        [InlineData(1, "gamepad")]
        public void ControlsShowTheSignForTheInputAndGoBack(int gamepad, string sprite)
        {
            using Session s = new Session("int zones_unlocked 1\nint gamepad " + gamepad + "\n");
            s.Play("*2");
            string o = s.Open(2);
            Assert.Contains("box \"Controls\"", o);
            Assert.Contains("box \"Back\"" + white, o);
            Assert.Matches("sprite Sign .* " + sprite + "\n", o);
            o = s.Play("Jump", "*6");
            Assert.Contains("sound menu_click_sound", o);
            Assert.Contains("loaded MainMenu", o);
        }

        [Theory]
        [InlineData(0, true)]
        [InlineData(1, false)]
        public void CreditsShowTheNamesAndHideTheCursorForAGamepad(int gamepad, bool cursor)
        {
            using Session s = new Session("int zones_unlocked 1\nint gamepad " + gamepad + "\n");
            s.Play("*2");
            // The cursor is made visible first, so the assert shows the credits screen hiding it
            // only for a gamepad.
            Cursor.visible = true;
            string o = s.Open(3);
            Assert.Equal(cursor, Cursor.visible);
            Assert.Contains("box \"Credits\"", o);
            Assert.Contains("box \"Programming\\n\\n\\nGraphics", o);
            Assert.Contains("box \"\\n\\nJordan Example", o);
            o = s.Play("Enter", "*6");
            Assert.Contains("sound menu_click_sound", o);
            Assert.Contains("loaded MainMenu", o);
        }
    }
}
