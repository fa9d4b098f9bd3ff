/*
 * Checks play inside a level: each test opens a Session through Session.Level, runs inputs and
 * reads the printed sprites, boxes, sounds, camera lines and loaded scenes, along with
 * PlayerPrefs, Time.timeScale and fields of the MainCam on the main camera. The cases cover
 * entering a level, camera bounds, the timer, realm switching, the pause menu, Next Level and the
 * moving platform.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class LevelTests
    {
        /// <summary>
        /// Camera.main finds the object tagged MainCamera, and its MainCam holds the zone, level,
        /// realm and player script that the tests read.
        /// </summary>
        static MainCam Cam()
        {
            return Camera.main.GetComponent<MainCam>();
        }

        [Fact]
        public void EnteringALevelTakesItsNumbersColoursItAndWipesTheCoverAway()
        {
            using Session s = Session.Level(Session.defaults, "Horizontal=-1");
            string o = s.Play("*1");
            Assert.Equal((1, 10), (Cam().zone_num, Cam().level_num));
            Assert.Equal((1, 10), (PlayerPrefs.GetInt("last_zone_played"), PlayerPrefs.GetInt("last_level_played")));
            Assert.Contains("sprite Player Sprite at 0.00 -3.50 scale 1.00 1.00 color 1.00 0.60 0.00 1.00", o);
            Assert.Contains("sprite Checkpoint at 29.00 -3.50 scale 0.50 0.50 color 1.00 0.60 0.00 1.00", o);
            Assert.Contains("sprite Background at 0.00 0.00 scale 20.00 12.00 color 0.10 0.10 0.15 1.00", o);
            Assert.Contains("sprite Floor at 10.50 -9.00 scale 41.00 10.00 color 0.85 0.85 0.90 1.00", o);
            Assert.Contains("sprite Spikes at -9.50 -3.75 scale 1.00 0.50 color 1.00 0.20 0.20 1.00", o);
            Assert.Contains("sprite Block at 4.00 -3.50 scale 1.00 1.00 color 0.26 0.26 0.30 1.00", o);
            // The cover narrows from 18.4 to 0.8 to 0 while its centre goes from -2 to -24 to -25,
            // so its right edge (centre plus half the width) goes from 7.2 to -23.6 to -25 and the
            // cover slides off to the left.
            Assert.Contains("sprite Wipe Cover at -2.00 0.00 scale 18.40 12.00", o);
            // No texture at 1118 is drawn here, while the timer test, which stores a 1-1_record,
            // expects one.
            Assert.DoesNotContain("texture 1118.00", o);
            Assert.Contains("sprite Wipe Cover at -24.00 0.00 scale 0.80 12.00", s.Play("*11"));
            Assert.Contains("sprite Wipe Cover at -25.00 0.00 scale 0.00 12.00", s.Play("*1"));
        }

        [Fact]
        public void TheCameraFollowsThePlayerWithinTheBounds()
        {
            using Session s = Session.Level();
            Assert.Contains("camera 0.00 0.00 size 5.00", s.Play("*1"));
            Assert.Contains("camera -1.11 0.00 size 5.00", s.Play("Horizontal=-1, *30"));
        }

        [Fact]
        public void AnAxisOnWhichTheLevelFitsTheViewStaysAtItsMiddle()
        {
            using Session s = Session.Level();
            // Moving Max X to 5 narrows the level until it fits the view across, so the camera
            // holds x at -2.50 even while the player is held right.
            GameObject.Find("Max X").transform.position = new Vector3(5, 0, 0);
            Assert.Contains("camera -2.50 0.00 size 5.00", s.Play("Horizontal=1, *20"));
        }

        [Fact]
        public void TheTimerCountsScaledTimeUntilTheGameIsOver()
        {
            using Session s = Session.Level(Session.defaults + "float 1-1_record 12.5\n");
            string o = s.Play("*50");
            Assert.Contains("box \"1.0\"", o);
            Assert.Contains("texture 1118.00 0.00 90.00 34.00", o);
            // Pause sets the time scale to 0 and the timer counts scaled time, so 1.0 holds while
            // paused and the count only moves on to 1.5 after the second Pause.
            Assert.Contains("box \"1.0\"", s.Play("Pause", "*20"));
            Assert.Contains("box \"1.5\"", s.Play("Pause", "*24"));
            Cam().player_script.game_over = true;
            Assert.Contains("box \"1.5\"", s.Play("*20"));
        }

        [Fact]
        public void HoldingSwitchTurnsToRealm2AndReleasingTurnsBack()
        {
            using Session s = Session.Level();
            s.Play("*1");
            string o = s.Play("Switch");
            Assert.Equal(2, Cam().current_realm);
            Assert.Contains("sound Sound/switch 1.00", o);
            // In realm 2, Block turns white, sits at z -2 and is solid, while Ledge takes the dark
            // colour and becomes a trigger and Boost drops to alpha 0.30. Releasing Switch undoes
            // this.
            Assert.Contains("sprite Block at 4.00 -3.50 scale 1.00 1.00 color 1.00 1.00 1.00 1.00", o);
            Assert.Contains("sprite Ledge at -4.00 -1.50 scale 2.00 1.00 color 0.26 0.26 0.30 1.00", o);
            Assert.Contains("sprite Boost at 7.00 -2.50 scale 2.00 3.00 color 0.30 0.80 1.00 0.30", o);
            Assert.Equal((-2f, 0f), (GameObject.Find("Block").transform.position.z, GameObject.Find("Ledge").transform.position.z));
            Assert.Equal((false, true), (GameObject.Find("Block").GetComponent<Collider2D>().isTrigger, GameObject.Find("Ledge").GetComponent<Collider2D>().isTrigger));

            o = s.Play("");
            Assert.Equal(1, Cam().current_realm);
            Assert.Contains("sound Sound/switch 1.00", o);
            Assert.Contains("sprite Boost at 7.00 -2.50 scale 2.00 3.00 color 0.30 0.80 1.00 1.00", o);
            Assert.True(GameObject.Find("Block").GetComponent<Collider2D>().isTrigger);
        }

        [Fact]
        public void WithTheGamepadPrefTheTriggerSwitches()
        {
            using Session s = Session.Level(Session.defaults.Replace("gamepad 0", "gamepad 1"));
            s.Play("*1", "Switch");
            Assert.Equal(1, Cam().current_realm);
            // With gamepad 1 in the prefs, the Switch button alone leaves realm 1, and a Trigger
            // value of 0.3 is what turns to realm 2.
            s.Play("Switch Trigger=0.3");
            Assert.Equal(2, Cam().current_realm);
        }

        [Fact]
        public void PauseStopsTimeAndShowsTheMenuUntilPausedAgain()
        {
            using Session s = Session.Level();
            string o = s.Play("*1", "Pause");
            Assert.Equal(0, Time.timeScale);
            // Next Level, the first entry, is drawn white as the one selected, and the others are
            // drawn in 0.10 0.10 0.15. Pressing up from it wraps to Main Menu, the last entry.
            Assert.Contains("box \"Next Level\" 1.00 1.00 1.00 1.00", o);
            Assert.Contains("box \"Retry\" 0.10 0.10 0.15 1.00", o);
            Assert.Contains("box \"Level Select\" 0.10 0.10 0.15 1.00", o);
            Assert.Contains("sprite Pause Cover", o);
            Assert.Contains("box \"Main Menu\" 1.00 1.00 1.00 1.00", s.Play("Vertical=1"));
            o = s.Play("Pause");
            Assert.Equal(1, Time.timeScale);
            Assert.DoesNotContain("Next Level", o);
            Assert.DoesNotContain("Pause Cover", o);
        }

        [Theory]
        [InlineData(0, "loaded 1-2")]
        [InlineData(1, "loaded 1-1")]
        [InlineData(2, "loaded LevelSelect")]
        [InlineData(3, "loaded MainMenu")]
        public void TheMenuEntriesLoadTheirScenes(int entry, string loaded)
        {
            using Session s = Session.Level();
            s.Play("*1", "Pause");
            // Each Vertical=-1 moves one entry down, so entries 0 to 3 are Next Level (1-2), Retry
            // (1-1 again), Level Select and Main Menu, and each choice brings the time scale back
            // to 1.
            for (int i = 0; i < entry; i++)
            {
                s.Play("Vertical=-1", "*10");
            }
            Assert.Contains(loaded, s.Play("Jump"));
            Assert.Equal(1, Time.timeScale);
        }

        [Theory]
        [InlineData("int zones_unlocked 2\n", "loaded 2-1")]
        [InlineData("int zones_unlocked 1\nfloat 1-1_record 5\nfloat 1-2_record 5\n", "loaded 1-3")]
        [InlineData("int zones_unlocked 1\nfloat 1-1_record 5\nfloat 1-2_record 5\nfloat 1-3_record 5\nfloat 1-4_record 5\n"
            + "float 1-5_record 5\nfloat 1-6_record 5\nfloat 1-7_record 5\nfloat 1-8_record 5\nfloat 1-9_record 5\n"
            + "float 1-10_record 5\n", "loaded 1-1")]
        public void NextLevelAfterTheTenthGoesToTheNextZoneOrAnUnfinishedLevel(string prefs, string loaded)
        {
            using Session s = Session.Level(prefs, "Vertical=1", "", "Horizontal=-1");
            Assert.Contains(loaded, s.Play("*1", "Pause", "Enter"));
        }

        [Fact]
        public void ThePlatformGoesBackAndForthFromItsOffsetAndTheSpriteTurns()
        {
            using Session s = Session.Level();
            Transform platform = GameObject.Find("Platform").transform;
            Assert.Contains("sprite Spinner at 21.00 2.00 scale 1.00 1.00 rot -60.00", s.Play("*50"));
            // Assert.Equal with precision 1 compares after rounding to one decimal, so the
            // platform's y is checked at 2.5, 2.5, 0.5 and 1.5 as it goes back and forth.
            Assert.Equal(2.5f, platform.position.y, 1);
            s.Play("*50");
            Assert.Equal(2.5f, platform.position.y, 1);
            s.Play("*100");
            Assert.Equal(0.5f, platform.position.y, 1);
            s.Play("*100");
            Assert.Equal(1.5f, platform.position.y, 1);
        }
    }
}
