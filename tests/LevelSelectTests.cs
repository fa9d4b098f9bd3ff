/*
 * Checks the level-select screen through a Session opened on the stored prefs below, reading the
 * printed boxes, sprites and loaded scenes after each run of inputs. Open gives each test the same
 * start as the first test, so each one begins at Zone 2 with box 1 focused.
 */
using Xunit;

namespace Tests
{
    public class LevelSelectTests
    {
        /// <summary>
        /// The first test ties these to the screen: total_completed 7 and total_deaths 4 give the
        /// "7 / 40" and "Deaths: 4" text, 2_completed 1 gives "1 / 10", and zones_unlocked 2 makes
        /// Zone 2 the zone shown.
        /// </summary>
        const string prefs = "int zones_unlocked 2\nint total_completed 7\nint 1_completed 6\nint 2_completed 1\nint total_deaths 4\n"
            + "float 1-1_record 3\nfloat 2-3_record 12.5\nfloat music_volume 0.75\n";

        static Session Open()
        {
            Session s = new Session(prefs);
            s.Play("*2");
            s.Open(0);
            return s;
        }

        /// <summary>
        /// Plain white is how the tests recognise focus, since an unfocused box is tinted 0.30 0.80
        /// 1.00.
        /// </summary>
        static string Focused(int box)
        {
            return "sprite Box " + box + " at [^\n]* color 1.00 1.00 1.00 1.00 box\n";
        }

        [Fact]
        public void OpensAtTheHighestZoneAndLoadsTheFocusedLevel()
        {
            using Session s = new Session(prefs);
            s.Play("*2");
            string o = s.Open(0);
            Assert.Contains("box \"Zone 2\"", o);
            Assert.Contains("box \"Game Completion:   7 / 40\\n\\nZone 2 Completion:    1 / 10\\n\\nDeaths: 4\"", o);
            Assert.Matches(Focused(1), o);
            Assert.Matches("sprite Box 2 at [^\n]* color 0.30 0.80 1.00 1.00 box\n", o);
            // Only level 3 of Zone 2 has a record (2-3_record), so Mark 3 shows, while 1-1_record
            // marks Zone 1 instead.
            Assert.Matches("sprite Mark 3 ", o);
            Assert.DoesNotMatch("sprite Mark 1 ", o);
            Assert.Contains("loaded 2-1", s.Play("Enter"));
        }

        [Fact]
        public void LevelsStepOnceAPressThenEveryFifthOfASecondAndWrap()
        {
            using Session s = Open();
            Assert.Matches(Focused(10), s.Play("Horizontal=-1"));
            Assert.Matches(Focused(1), s.Play("Horizontal=1, *10"));
            Assert.Matches(Focused(2), s.Play("Horizontal=1, *2"));
            Assert.Matches(Focused(3), s.Play("", "Horizontal=1"));
        }

        [Fact]
        public void ZonesStepWithinTheUnlockedOnesAndShowTheirMarks()
        {
            using Session s = Open();
            // With two zones unlocked, a press either way moves to the other zone: up from 2 gives
            // 1, up again gives 2, and down gives 1.
            string o = s.Play("Vertical=1");
            Assert.Contains("box \"Zone 1\"", o);
            Assert.Contains("Zone 1 Completion:    6 / 10", o);
            Assert.Contains("sprite Background at 0.00 0.00 scale 20.00 12.00 color 0.30 0.15 0.00 1.00", o);
            Assert.Matches("sprite Mark 1 ", o);
            Assert.DoesNotMatch("sprite Mark 3 ", o);
            Assert.Contains("box \"Zone 2\"", s.Play("", "Vertical=1"));
            Assert.Contains("box \"Zone 1\"", s.Play("Vertical=-1"));
        }

        [Fact]
        public void ComingBackFromALevelOpensAtThatLevel()
        {
            using Session s = Open();
            s.Play("Horizontal=1", "", "Horizontal=1", "Enter", "*2");
            // Two steps down the level's pause menu reach Level Select, which reopens the screen
            // on the zone and level just played.
            string o = s.Play("Pause", "Vertical=-1", "*10", "Vertical=-1", "Enter", "*2");
            Assert.Contains("loaded LevelSelect", o);
            Assert.Contains("box \"Zone 2\"", o);
            Assert.Matches(Focused(3), o);
        }

        [Fact]
        public void PauseReturnsToTheMainMenu()
        {
            using Session s = Open();
            Assert.Contains("loaded MainMenu", s.Play("Pause", "*1"));
        }
    }
}
