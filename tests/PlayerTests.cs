/*
 * Tests of the player in level 1-1, driven frame by frame through Session: each played line
 * advances the game and returns what it printed, and the assertions read the player's body, the
 * main camera's MainCam and the saved prefs. The helpers share the one running session, so the
 * player's state carries from one helper call to the next. Put places the player before a step,
 * Peak and Shake play fixed runs of lines and record the height or the camera offset, and the
 * tests compare those to set numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class PlayerTests
    {
        /// <summary>
        /// Each access looks the objects up again, so the tests always read whatever Player and
        /// camera the current scene holds.
        /// </summary>
        static Player P { get { return Session.Find<Player>("Player"); } }
        static Vector2 V { get { return P.rigidbody_2d.velocity; } }
        static MainCam Cam { get { return Camera.main.GetComponent<MainCam>(); } }

        /// <summary>
        /// Plays one line after entering the level, so each test starts from a frame the level has
        /// already run.
        /// </summary>
        static Session Start(string prefs = Session.defaults)
        {
            Session s = Session.Level(prefs);
            s.Play("*1");
            return s;
        }

        /// <summary>
        /// Clears horizontal speed and sets only the vertical speed; the tests pass a negative vy
        /// such as -30 to hit the ground hard.
        /// </summary>
        static void Put(float x, float y, float vy = 0)
        {
            P.transform.position = new Vector3(x, y, 0);
            P.rigidbody_2d.velocity = new Vector2(0, vy);
        }

        /// <summary>
        /// The highest the player gets within three seconds of pressing Jump, held for that many
        /// frames.
        /// </summary>
        static float Peak(Session s, int held)
        {
            // The peak starts at the current height, so a jump that never rises returns the
            // starting y.
            float top = P.transform.position.y;
            // 150 lines are three seconds, so each frame is 0.02 s. Holding for fewer than 150
            // frames leaves time to land, which lets the next Peak call start from the ground.
            for (int i = 0; i < 150; i++)
            {
                s.Play(i < held ? "Jump" : "");
                top = Math.Max(top, P.transform.position.y);
            }
            return top;
        }

        /// <summary>
        /// The camera's offsets from its pivot over the frames of the lines.
        /// </summary>
        static List<float> Shake(Session s, params string[] lines)
        {
            List<float> offsets = new List<float>();
            foreach (string line in lines)
            {
                s.Play(line);
                // x and y are summed into one number per frame; the tests only ask whether it is
                // nonzero or compare whole runs.
                offsets.Add(Camera.main.transform.localPosition.x + Camera.main.transform.localPosition.y);
            }
            return offsets;
        }

        [Fact]
        public void RunningAcceleratesToTenOnTheGroundSlowsWhenReleasedAndSteersWeaklyInTheAir()
        {
            using Session s = Start();
            // Per the asserts, this line brings the speed to 1.2, the next caps it at 10, and two
            // released frames halve it to 5.
            s.Play("Horizontal=1, *2");
            Assert.Equal(1.2f, V.x, 3);
            s.Play("Horizontal=1, *20");
            Assert.Equal(10f, V.x, 3);
            s.Play("", "");
            Assert.Equal(5f, V.x, 3);
            // Thirty idle frames bring the player to rest before the jump; after several Jump
            // frames the same push reaches only 0.4 in the air.
            s.Play("*30", "Jump", "Jump", "Jump, Horizontal=1, *2");
            Assert.Equal(0.4f, V.x, 2);
        }

        [Fact]
        public void AJumpGoesHigherTheLongerJumpIsHeldUpToAQuarterSecond()
        {
            using Session s = Start();
            // The three calls run back to back in one session, each starting where the last one
            // landed.
            float tap = Peak(s, 1);
            float shorter = Peak(s, 6);
            float held = Peak(s, 15);
            Assert.InRange(tap, 1.3f, 1.8f);
            Assert.InRange(shorter, tap + 0.5f, held - 0.5f);
            Assert.InRange(held, 3.6f, 4.1f);
            // A 40-frame hold peaks at the same height as a 15-frame hold, to three decimals, so
            // holding longer than that adds nothing.
            Assert.Equal(held, Peak(s, 40), 3);
        }

        [Fact]
        public void HittingACeilingStopsTheRise()
        {
            using Session s = Start();
            // At (-4, -3.5) a ceiling is overhead: a 30-frame hold, which reaches over 3.6 in the
            // open, rises only about one unit here.
            Put(-4, -3.5f);
            Assert.InRange(Peak(s, 30), -2.6f, -2.45f);
        }

        [Fact]
        public void OnAWallThePlayerSlidesSlowlyWhilePushingAndLeapsUpAlongIt()
        {
            using Session s = Start();
            // x = 29.5 is against a wall on the right, and the assert below shows the player stays
            // at that x.
            Put(29.5f, 5);
            s.Play("Horizontal=1, *60");
            // The fall speed must be between -1.5 and -1.5 less one frame of gravity (9.81 × 0.02
            // ≈ 0.196).
            Assert.InRange(V.y, -1.5f - 9.81f * 0.02f - 0.001f, -1.5f);
            Assert.Equal(29.5f, P.transform.position.x, 2);
            // Jumping while pushing into the wall gives exactly (-5, 10).
            s.Play("Horizontal=1, Jump");
            Assert.Equal((-5f, 10f), (V.x, V.y));
        }

        [Fact]
        public void OffAWallJumpLeapsOutwardAfterStickingBriefly()
        {
            using Session s = Start();
            Put(29.5f, 5);
            // Pushing away for the first frames leaves x speed 0 and the player still at 29.5;
            // only on the next frames does the speed go negative.
            s.Play("*3", "Horizontal=-1, *5");
            Assert.Equal((0f, 29.5f), (V.x, P.transform.position.x));
            s.Play("Horizontal=-1, *2");
            Assert.True(V.x < 0);

            Put(29.5f, 5);
            // A jump with no push gives the larger outward leap (-16, 6).
            s.Play("*3", "Jump");
            Assert.Equal((-16f, 6f), (V.x, V.y));
        }

        [Fact]
        public void SwitchingWaitsUntilThePlayerIsClearOfTheOtherRealm()
        {
            using Session s = Start();
            // The player starts inside a trigger of realm 2, so Switch plays its sound but the
            // camera stays in realm 1.
            Put(4, -3.5f);
            string o = s.Play("Switch");
            Assert.Equal((1, 1), (P.realm_2_triggers, Cam.current_realm));
            Assert.Contains("sound Sound/switch", o);
            // Once the player walks clear with Switch held, the realm becomes 2 and both trigger
            // counts are 0.
            s.Play("Switch, Horizontal=1, *30");
            Assert.Equal(2, Cam.current_realm);
            Assert.Equal((0, 0), (P.realm_1_triggers, P.realm_2_triggers));
        }

        [Fact]
        public void ABoostOfTheCurrentRealmPushesThePlayerUpAndSounds()
        {
            using Session s = Start();
            Put(7, -3.5f);
            // The boost sounds at volume 1.00 on the first frame, and ten frames later the player
            // is rising faster than 5.
            Assert.Contains("sound Sound/boost 1.00", s.Play("*1"));
            s.Play("*10");
            Assert.True(V.y > 5);
        }

        [Fact]
        public void ABoostOfTheOtherRealmDoesNothing()
        {
            using Session s = Start();
            s.Play("Switch");
            Put(7, -3.5f);
            // With the realm switched before the player is placed on the boost, there is no boost
            // sound and the height stays -3.5.
            Assert.DoesNotContain("sound Sound/boost", s.Play("Switch, *11"));
            Assert.Equal(-3.5f, P.transform.position.y, 2);
        }

        [Fact]
        public void TouchingTheDeathBlockEndsTheGameAndReloadsTheLevel()
        {
            using Session s = Start();
            // Fifty frames walking left into the death block, then fifty idle frames; each frame's
            // output is kept by its index.
            string[] frames = Enumerable.Range(0, 100).Select(i => s.Play(i < 50 ? "Horizontal=-1" : "")).ToArray();
            // If either text never appears, FindIndex gives -1 and the indexing below throws,
            // which fails the test.
            int died = Array.FindIndex(frames, f => f.Contains("sound Sound/death 1.00"));
            int loaded = Array.FindIndex(frames, f => f.Contains("loaded 1-1"));
            Assert.Contains("sprite Death Particles", frames[died]);
            Assert.DoesNotContain("sprite Player Sprite", frames[died]);
            // The frame before the reload shows the wipe cover at full scale 20 × 12, and the
            // reload comes 37 to 39 frames after the death.
            Assert.Matches("Wipe Cover at [^\n]* scale 20.00 12.00", frames[loaded - 1]);
            Assert.InRange(loaded - died, 37, 39);
            // Prefs() finishes the program first, so the death count has been written to the file.
            Assert.Contains("int total_deaths 1", s.Prefs());
        }

        [Fact]
        public void ReachingTheCheckpointFinishesTheLevelWithANewRecord()
        {
            using Session s = Start();
            Put(27, -3.5f);
            // Walking right from x = 27 reaches the checkpoint within the run.
            Assert.Contains("sound Sound/fin", s.Play("Horizontal=1, *20"));
            float time = Cam.level_time;
            // Switch and ten more frames after the finish change neither the realm nor the level
            // time.
            s.Play("Switch, *10");
            Assert.Equal((1, time), (Cam.current_realm, Cam.level_time));
            string o = s.Play("*60");
            Assert.Contains("sound Sound/pass", o);
            // The record shown is the frozen level time with one decimal place.
            Assert.Contains("box \"New Record: " + time.ToString("F1") + "\"", o);
            Assert.Contains("box \"Next Level\"", o);
            Assert.DoesNotContain("New Zone", o);
            Assert.Equal((1, 1, time), (PlayerPrefs.GetInt("1_completed"), PlayerPrefs.GetInt("total_completed"), PlayerPrefs.GetFloat("1-1_record")));
        }

        [Fact]
        public void ASlowerFinishKeepsTheOldRecord()
        {
            using Session s = Start(Session.defaults + "float 1-1_record 0.1\n");
            Put(27, -3.5f);
            string o = s.Play("Horizontal=1, *80");
            Assert.Contains("box \"Record: 0.1\"", o);
            Assert.DoesNotContain("New Record", o);
            // The slower finish does not add to the level's completion count either.
            Assert.Equal((0, 0.1f), (PlayerPrefs.GetInt("1_completed"), PlayerPrefs.GetFloat("1-1_record")));
        }

        /// <summary>
        /// Rows: four completions in zone 1 become five and unlock zone 2 with its box; five become
        /// six and unlock nothing; four zones already unlocked stay at four.
        /// </summary>
        [Theory]
        [InlineData("int zones_unlocked 1\nint 1_completed 4\n", 2, true)]
        [InlineData("int zones_unlocked 1\nint 1_completed 5\n", 1, false)]
        [InlineData("int zones_unlocked 4\nint 4_completed 4\n", 4, false)]
        public void TheFifthCompletionInAZoneBelowFourUnlocksTheNext(string prefs, int unlocked, bool shown)
        {
            using Session s = Start(prefs);
            Put(27, -3.5f);
            string o = s.Play("Horizontal=1, *80");
            Assert.Equal(unlocked, PlayerPrefs.GetInt("zones_unlocked"));
            Assert.Equal(shown, o.Contains("box \"New Zone Unlocked: 2\""));
        }

        /// <summary>
        /// With force_feedback 0.5, the head bump and the landing rumble at 0.25 and the death at
        /// 0.50, each followed by a 0 stop; gamepad 0 gives no rumble lines.
        /// </summary>
        [Theory]
        [InlineData(1, "rumble 0.25 0.25\nrumble 0.00 0.00\nrumble 0.25 0.25\nrumble 0.00 0.00\nrumble 0.50 0.50\nrumble 0.00 0.00\n")]
        [InlineData(0, "")]
        public void BumpsLandingsAndDeathsRumbleByForceFeedbackWithTheGamepadPref(int gamepad, string rumble)
        {
            using Session s = Start(Session.defaults.Replace("gamepad 0", "gamepad " + gamepad).Replace("force_feedback 1", "force_feedback 0.5"));
            Put(-4, -3.5f);
            // The same three events as in the screen-shake test below: a head bump under the
            // ceiling, a hard landing at -30, and walking left into the death block.
            string o = s.Play("Jump, *30", "*30");
            Put(0, -3, -30);
            o += s.Play("*30");
            o += s.Play("Horizontal=-1, *80");
            // Keeps only the rumble lines, in order, so the whole sequence is compared at once.
            Assert.Equal(rumble, string.Concat(o.Split('\n').Where(l => l.StartsWith("rumble")).Select(l => l + "\n")));
        }

        [Theory]
        [InlineData("1", true)]
        [InlineData("0", false)]
        public void BumpsLandingsAndDeathsShakeTheCameraByScreenShake(string setting, bool shakes)
        {
            using Session s = Start(Session.defaults.Replace("screen_shake 1", "screen_shake " + setting));
            Put(-4, -3.5f);
            List<float> bump = Shake(s, Enumerable.Repeat("Jump", 30).ToArray());
            Put(0, -3, -30);
            List<float> landing = Shake(s, Enumerable.Repeat("", 30).ToArray());
            List<float> death = Shake(s, Enumerable.Repeat("Horizontal=-1", 80).ToArray());
            Assert.Equal(shakes, bump.Any(f => f != 0));
            Assert.Equal(shakes, landing.Any(f => f != 0));
            Assert.Equal(shakes, death.Any(f => f != 0));
        }

        [Fact]
        public void TheLandingShakeGrowsBeyondTheThresholdAndStopsAtTheMost()
        {
            using Session s = Start();
            List<float> Land(float speed)
            {
                Put(0, -3, speed);
                // The same seed before each landing makes the shake depend only on the landing
                // speed.
                UnityEngine.Random.InitState(7);
                return Shake(s, Enumerable.Repeat("", 15).ToArray());
            }
            // -30 and -40 shake differently, so the shake grows with speed; -100 and -200 match,
            // so it stops growing; and it stays within ±0.4.
            Assert.NotEqual(Land(-30), Land(-40));
            Assert.Equal(Land(-100), Land(-200));
            Assert.All(Land(-100), f => Assert.InRange(f, -0.4f, 0.4f));
        }
    }
}
