/*
 * Drives a 2D platformer character. Update reads horizontal input and the jump button, runs the
 * effect timers and rumble, and starts jumps. FixedUpdate probes head, floor and side contact with
 * linecasts, then applies wall sticking, air damping, movement, the held-jump extension and a wall
 * slide cap, in that order. Changes in contact, found by comparing against the prev_ fields saved
 * at the end of each step, trigger squash tweens, particle bursts, camera shake and rumble.
 * Trigger and collision callbacks count overlaps with objects tagged "1" and "2", push the player
 * with Boost forces, and end the run through Death or GameWon, which save stats to PlayerPrefs and
 * hand off to MainCam.
 */
using UnityEngine;
using System.Collections;
using XInputDotNetPure;

public class Player : MonoBehaviour
{
    // Objects
    public GameObject sprite_go;
    /// <summary>
    /// Start overwrites this with the MainCam found on Camera.main, so any value assigned in the
    /// Inspector is not kept.
    /// </summary>
    public MainCam cam_script;
    public GameObject death_particles_go;
    public ParticleSystem run_ps;
    public ParticleSystem grounded_ps;
    public ParticleSystem headed_ps;
    public ParticleSystem left_ps;
    public ParticleSystem right_ps;

    // Misc
    private AudioSource jump_source;
    private AudioSource boost_source;
    private AudioSource death_source;
    private AudioSource switch_source;
    private AudioSource pass_source;
    private AudioSource fin_source;
    /// <summary>
    /// Set to player one in Start, and every rumble call goes to that pad.
    /// </summary>
    private PlayerIndex gamepad_index;
    private float vibrate_setting;
    private float vibrate;
    private float shake_cam_setting;
    private bool gamepad_connected;

    // Physics
    public Rigidbody2D rigidbody_2d;
    /// <summary>
    /// Move forces are added straight to velocity.x once per FixedUpdate rather than through
    /// AddForce. From rest on the ground, the player reaches max_move_speed in nine steps: 8 × 1.2
    /// = 9.6, and the ninth step is capped at 10.
    /// </summary>
    private float move_force = 1.2f;
    private float air_move_force =  0.4f;
    private float max_move_speed =  10;
    /// <summary>
    /// Multiplies velocity.x on each grounded step with no horizontal input, so 10 drops to 5, then
    /// 2.5. Airborne, 0.99 applies on every step whatever the input.
    /// </summary>
    private float ground_speed_damp = 0.5f;
    private float air_speed_damp =  0.99f;
    /// <summary>
    /// jump_pow is the vertical speed for ground jumps, toward-wall jumps and every held-jump
    /// extension. v_jump_pow is used as the horizontal speed of the jump away from a wall, and
    /// wall_h_jump_pow as that jump's vertical speed.
    /// </summary>
    private float jump_pow =        10;
    private float v_jump_pow =      16;
    private float wall_h_jump_pow = 6;
    private float wall_up_v_jump_pow = 5;
    /// <summary>
    /// Seconds of physics time during which a held jump button keeps resetting vertical speed to
    /// jump_pow. FixedJump counts it down.
    /// </summary>
    private float extra_jump_time = 0.25f;
    /// <summary>
    /// Seconds of physics time that horizontal input must be held, in the air while touching a
    /// wall, before the air move force applies again.
    /// </summary>
    private float wall_stick_time = 0.1f;
    /// <summary>
    /// Downward speed cap while pressing toward a touched wall, applied by WallCapSpeed.
    /// </summary>
    private float max_wall_speed =  1.5f;
    private float max_land_shake =  0.4f;
    private float max_head_bump_shake = 0.2f;
    /// <summary>
    /// A landing shakes the camera only when falling faster than 20, and a head bump only when
    /// rising faster than 4.
    /// </summary>
    private float land_speed_threshhold = 20;
    private float head_bump_speed_threshhold = 4;

    // Internal Variables
    public LayerMask wall_layer;
    private Vector3 sprite_scale_orig;
    private Vector2 input_velocity;
    private Vector2 external_velocity;
    private bool  extra_fixed_jump;
    private float h_axis;
    /// <summary>
    /// Each prev_ field holds the value from the end of the last FixedUpdate, and its pair is
    /// compared against it to catch the step on which contact begins.
    /// </summary>
    private bool  headed;           private bool  prev_headed;
    private bool  grounded;         private bool  prev_grounded;
    private bool  left_wall;        private bool  prev_left_wall;
    private bool  right_wall;       private bool  prev_right_wall;
    private bool  wall_touch;       private bool  prev_wall;
    private bool  jump_down;
    /// <summary>
    /// Remaining extension time for the current ground jump (extra_jump) and wall jump
    /// (extra_wall_jump), in seconds.
    /// </summary>
    private float extra_jump;
    private float extra_wall_jump;
    private bool  last_jump_ground; // Last trigger col was the ground
    private float wall_stick;
    private float last_wall_x;      // Last wall jump's horizontal velocity
    private float sound_volume;
    private int   total_deaths;
    /// <summary>
    /// Cooldown in seconds after a head-bump shake, so a ceiling held against for several steps
    /// shakes only once.
    /// </summary>
    private float head_bumping;
    /// <summary>
    /// Velocity at the end of the previous physics step. The landing, head and wall checks read it
    /// because CheckHead and CheckSides may already have clamped the current velocity.
    /// </summary>
    private Vector2 prev_velocity;

    /// <summary>
    /// Seconds left on each particle burst. Timers sets a system's emission to 0 once its timer
    /// reaches 0.
    /// </summary>
    private float grounded_ps_t;
    private float headed_ps_t;
    private float left_ps_t;
    private float right_ps_t;

    // Wall trigger cols
    public int realm_1_triggers;
    public int realm_2_triggers;
    /// <summary>
    /// Pairs of endpoints for the four contact linecasts. Only their positions are read.
    /// </summary>
    public Rigidbody2D headed_start;
    public Rigidbody2D headed_end;
    public Rigidbody2D grounded_start;
    public Rigidbody2D grounded_end;
    public Rigidbody2D left_wall_start;
    public Rigidbody2D left_wall_end;
    public Rigidbody2D right_wall_start;
    public Rigidbody2D right_wall_end;

    // Exposed Getter Variables
    public bool game_over;
    private bool game_won;

    /// <summary>
    /// A value of 0 means no record exists for this level. GameWon relies on this to detect a first
    /// completion.
    /// </summary>
    private float level_time_record;

    private void Start()
    {
        // Set cam script
        cam_script = Camera.main.GetComponent<MainCam>();

        // Store object scale
        sprite_scale_orig = sprite_go.transform.localScale;

        // Get level record if any
        if (PlayerPrefs.HasKey(Application.loadedLevelName+"_record"))
        {
            // Records are keyed by scene name, so each level keeps its own best time.
            level_time_record = PlayerPrefs.GetFloat(Application.loadedLevelName+"_record");
        }
        else
        {
            level_time_record = 0;
        }

        // Get total deaths
        if (PlayerPrefs.HasKey("total_deaths"))
        {
            total_deaths = PlayerPrefs.GetInt("total_deaths");
        }
        else
        {
            total_deaths = 0;
            // Writes the default back so the key exists for later reads.
            PlayerPrefs.SetInt("total_deaths", total_deaths);
        }

        // Sounds
        InitSounds();

        // Gamepad
        gamepad_index = PlayerIndex.One;
        // Reads the flag that PreLoad stores on first run. Rumble is sent only when it is 1.
        gamepad_connected = PlayerPrefs.GetInt("gamepad") == 1;

        // Both settings are multipliers: shake_cam_setting is loaded here, and vibrate_setting
        // scales rumble strength in Vibr8.
        shake_cam_setting = PlayerPrefs.GetFloat("screen_shake");
        vibrate_setting = PlayerPrefs.GetFloat("force_feedback");
    }

    private void Update()
    {
        // Input.GetAxis() inconsistant -1 to 1 varying speed
        h_axis = Input.GetAxisRaw("Horizontal");

        // These run before the game_over check, so particle bursts and rumble still time out after
        // death or a win.
        Timers();
        XInputUpdate();

        if (!game_over)
        {
            // Set extra jump
            if (!Input.GetButton("Jump"))
            {
                // Vial floor
                if (grounded)
                {
                    // The windows refill only while the button is up. A jump held from the press
                    // therefore drains them in FixedJump, and leaving a floor with the button up
                    // empties extra_jump, so walking off a ledge gives no extension.
                    extra_jump = extra_jump_time;
                }
                else
                {
                    extra_jump = 0;
                }

                // Vial wall
                if (wall_touch)
                {
                    extra_wall_jump = extra_jump_time;
                }
                else
                {
                    extra_wall_jump = 0;
                }
            }

            // Check jump control
            if (Input.GetButtonDown("Jump"))
            {
                // Runs on the frame of the press and uses the contact flags from the most recent
                // FixedUpdate.
                Jump();
            }
            else if (Input.GetButtonUp("Jump"))
            {
                // Releasing the button ends both extensions at once, so a short tap gives a lower
                // jump than a long hold.
                jump_down = false;
                extra_jump = 0;
                extra_wall_jump = 0;
            }
        }
    }

    private void FixedUpdate()
    {
        if (!game_over)
        {
            // Physics

            // Is head collider touching wall?
            headed = headed_get;

            // Is grounded collider touching floor?
            grounded = grounded_get;

            // Landing tween
            if (grounded && !prev_grounded)
            {
                // Returns the sprite to its original scale on the step of landing, ending any jump
                // stretch still in progress.
                iTween.ScaleTo(sprite_go, iTween.Hash(
                    "x", sprite_scale_orig.x,
                    "y", sprite_scale_orig.y,
                    "time", 0.05f,
                    "easetype", iTween.EaseType.easeOutCubic
                ));
            }

            // Is left collider touching wall?
            left_wall = left_wall_get;

            // Is right collider touching wall?
            right_wall = right_wall_get;

            // Is anything touching wall?
            wall_touch = left_wall || right_wall;

            // Wall touch tween
            if (wall_touch && !prev_wall)
            {
                iTween.ScaleTo(sprite_go, iTween.Hash(
                    "x", sprite_scale_orig.x,
                    "y", sprite_scale_orig.y,
                    "time", 0.05f,
                    "easetype", iTween.EaseType.easeOutCubic
                ));
            }

            // Side stick check
            CheckHead();
            // CheckSides clears velocity into a wall before Move adds this step's input. All three
            // checks read prev_velocity before it is overwritten at the end of the step.
            CheckSides();
            CheckLanded();

            // Stick to wall
            WallGravity();

            // Slow down while falling
            DampSpeed();

            // X Movement
            Move();

            // Fixed jump
            if (Input.GetButton("Jump"))
            {
                // Applied on every physics step while the button is held. FixedJump itself decides
                // whether an extension window is still open.
                FixedJump();
            }

            // Limit wall speed
            WallCapSpeed();

            // Set prev stuff
            prev_headed      = headed;
            prev_grounded    = grounded;
            prev_left_wall   = left_wall;
            prev_right_wall  = right_wall;
            prev_wall        = wall_touch;
            // Saved after WallCapSpeed, so the next step sees the final velocity of this one.
            prev_velocity    = rigidbody_2d.velocity;
        }
    }

    private void OnTriggerEnter2D(Collider2D coll)
    {
        string tag = coll.tag;
        // A Boost component takes priority over the tag, so boost triggers tagged "1" or "2" are
        // never counted in the realm totals.
        Boost boost = coll.gameObject.GetComponent<Boost>();

        // Boost trigger
        if (boost)
        {
            // Play boost sfx if in correct realm
            if (tag == "1" && cam_script.current_realm == 1
            || tag == "2" && cam_script.current_realm == 2)
            {
                boost_source.Play();
            }
        }
        // Realm transition col, add object
        else if (tag == "1")
        {
            // Counted here and also in OnCollisionEnter2D, so both trigger and solid objects with
            // these tags add to the totals.
            realm_1_triggers++;
        }
        else if (tag == "2")
        {
            realm_2_triggers++;
        }
        // Checkpoint (game won)
        else if (tag == "Checkpoint" && !game_over)
        {
            // The game_over guard means only the first checkpoint reached, and none after a death,
            // calls GameWon.
            GameWon(coll.gameObject);
        }
    }

    private void OnTriggerStay2D(Collider2D coll)
    {
        string  tag = coll.tag;
        Boost boost = coll.gameObject.GetComponent<Boost>();

        // Boost trigger
        if (boost)
        {
            if (tag == "1" && cam_script.current_realm == 1
            || tag == "2" && cam_script.current_realm == 2)
            {
                // Force is added on every stay callback while the realm matches, so a boost pushes
                // harder the longer the player stays inside it.
                rigidbody_2d.AddForce(boost.boost_2d*100);
            }
        }
    }

    private void OnTriggerExit2D(Collider2D coll)
    {
        string tag  = coll.tag;
        Boost boost = coll.gameObject.GetComponent<Boost>();

        // Boost triggers are skipped here as they are in OnTriggerEnter2D, which keeps the realm
        // counts balanced.
        if (boost)
        {
            
        }
        else if (tag == "1")
        {
            realm_1_triggers--;
        }
        else if (tag == "2")
        {
            realm_2_triggers--;
        }
    }

    private void OnCollisionEnter2D(Collision2D coll)
    {
        string tag = coll.gameObject.tag;
        Death death = coll.gameObject.GetComponent<Death>();

        if (tag == "1")
        {
            realm_1_triggers++;
        }
        else if (tag == "2")
        {
            realm_2_triggers++;
        }

        // Any object with a Death component kills on contact. Repeated contacts are ignored by the
        // game_over check inside Death.
        if(death != null)
        {
            Death();
        }
    }

    private void OnCollisionExit2D(Collision2D coll)
    {
        string tag = coll.gameObject.tag;
        if (tag == "1")
        {
            realm_1_triggers--;
        }
        else if (tag == "2")
        {
            realm_2_triggers--;
        }
    }

    // X Movement
    private void Move()
    {
        // Move on ground
        if (grounded)
        {
            // Right
            if (h_axis > 0)
            {
                // On the ground, input pushes toward max_move_speed and turns the run particles
                // on.
                MoveForce(move_force);
                run_ps.emissionRate = 100;
            }
            // Left
            else if (h_axis < 0)
            {
                MoveForce(-move_force);
                run_ps.emissionRate = 100;
            }
            // Ground Damp
            else
            {
                // With no input, x speed halves each step: 8 becomes 4, then 2, then 1.
                rigidbody_2d.velocity = new Vector2(rigidbody_2d.velocity.x*ground_speed_damp,
                                                    rigidbody_2d.velocity.y);
                run_ps.emissionRate = 0;
            }
        }
        // Move in air
        else
        {
            // Right
            if (h_axis > 0)
            {
                // While touching a wall, input in either direction first drains wall_stick, and
                // the air force applies only once it reaches 0. With wall_stick_time at 0.1, that
                // takes 0.1 s of physics time.
                if (!wall_touch || wall_stick == 0)
                {
                    MoveForce(air_move_force);
                }
                else
                {
                    wall_stick = Mathf.Max(0, wall_stick-Time.fixedDeltaTime);
                }
            }
            // Left
            else if (h_axis < 0)
            {
                if (!wall_touch || wall_stick == 0)
                {
                    MoveForce(-air_move_force);
                }
                else
                {
                    wall_stick = Mathf.Max(0, wall_stick-Time.fixedDeltaTime);
                }
            }
            // Air Damp
            else
            {
                // Releasing horizontal input refills the stick timer, so every new push away from
                // a wall starts the delay again.
                wall_stick = wall_stick_time;
            }
            run_ps.emissionRate = 0;
        }
    }

    private void Jump()
    {
        // Ground Jump
        if (grounded)
        {
            jump_source.Play();
            // The ground check comes first, so touching a floor and a wall at once gives a ground
            // jump that keeps the current x speed. With no contact at all, a press does nothing.
            rigidbody_2d.velocity = new Vector2(rigidbody_2d.velocity.x, jump_pow);
            last_jump_ground = true;
            jump_down = true;
            extra_fixed_jump = true;
            JumpVTween();

            grounded_ps_t = 0.05f;
            grounded_ps.emissionRate = 1000;
        }
        // Wall Jump
        else if (left_wall)
        {
            // Up Wall Jump
            if (h_axis < 0)
            {
                // Pressing toward the left wall gives a mostly vertical jump: x is set to 5, away
                // from the wall, and y to jump_pow. last_wall_x = 0 tells FixedJump to leave x
                // alone during the extension.
                last_wall_x = 0;
                jump_source.Play();
                rigidbody_2d.velocity = new Vector2(wall_up_v_jump_pow, jump_pow);
                JumpVTween();
            }
            // Verticle Wall Jump
            else
            {
                // Otherwise the jump goes away from the wall at x = 16, y = 6, and last_wall_x
                // stores 16 so FixedJump can hold that x while raising y.
                last_wall_x = v_jump_pow;
                jump_source.Play();
                rigidbody_2d.velocity = new Vector2(v_jump_pow, wall_h_jump_pow);
                JumpHTween();
            }

            last_jump_ground = false;
            jump_down = true;
            extra_fixed_jump = true;

            // Same 0.05 s burst as the ground jump, using the left wall's particle system.
            left_ps_t = 0.05f;
            left_ps.emissionRate = 1000;
        }
        else if (right_wall)
        {
            // Up Wall Jump
            if (h_axis > 0)
            {
                // Mirror of the left-wall case with x negated: pressing toward the right wall
                // means h_axis > 0.
                last_wall_x = 0;
                jump_source.Play();
                rigidbody_2d.velocity = new Vector2(-wall_up_v_jump_pow, jump_pow);
                JumpVTween();
            }
            // Verticle Wall Jump
            else
            {
                last_wall_x = -v_jump_pow;
                jump_source.Play();
                rigidbody_2d.velocity = new Vector2(-v_jump_pow, wall_h_jump_pow);
                JumpHTween();
            }

            last_jump_ground = false;
            jump_down = true;
            extra_fixed_jump = true;

            right_ps_t = 0.05f;
            right_ps.emissionRate = 1000;
        }
    }

    private void FixedJump()
    {
        // Extra ground jump
        if (extra_jump > 0 && last_jump_ground && jump_down)
        {
            // Each held step resets y to jump_pow until the window runs out. A hold of the full
            // 0.25 s therefore keeps the player rising at jump_pow for that long.
            extra_fixed_jump = false;
            rigidbody_2d.velocity = new Vector2(rigidbody_2d.velocity.x, jump_pow);
            extra_jump = Mathf.Max(0, extra_jump - Time.fixedDeltaTime);
        }
        // Extra wall jump
        else if (extra_wall_jump > 0 && !last_jump_ground && jump_down)
        {
            extra_fixed_jump = false;

            // Verticle Wall Jump
            if (last_wall_x != 0)
            {
                // For the jump away from a wall, x is forced back to the stored launch speed on
                // each step, which cancels air damping and input during the extension.
                rigidbody_2d.velocity = new Vector2(last_wall_x, jump_pow);
            }
            // Up Wall Jump
            else
            {
                rigidbody_2d.velocity = new Vector2(rigidbody_2d.velocity.x, jump_pow);
            }

            // The wall window drains only here. WallGravity refills it while the player touches a
            // wall and the button is up.
            extra_wall_jump = Mathf.Max(0, extra_wall_jump - Time.fixedDeltaTime);
        }
    }

    /// <summary>
    /// All four contact getters follow the same pattern: a Physics2D.Linecast between two rigidbody
    /// positions against wall_layer, which is true when the line hits any collider on those layers.
    /// </summary>
    private bool headed_get
    {
        get
        {
            Vector2 start_2d = new Vector2(headed_start.position.x, headed_start.position.y);
            Vector2 end_2d = new Vector2(headed_end.position.x, headed_end.position.y);
            return Physics2D.Linecast(start_2d, end_2d, wall_layer).collider != null;
        }
    }

    private bool grounded_get
    {
        get
        {
            Vector2 start_2d = new Vector2(grounded_start.position.x, grounded_start.position.y);
            Vector2 end_2d = new Vector2(grounded_end.position.x, grounded_end.position.y);
            return Physics2D.Linecast(start_2d, end_2d, wall_layer).collider != null;
        }
    }

    private bool left_wall_get
    {
        get
        {
            Vector2 start_2d = new Vector2(left_wall_start.position.x, left_wall_start.position.y);
            Vector2 end_2d = new Vector2(left_wall_end.position.x, left_wall_end.position.y);
            return Physics2D.Linecast(start_2d, end_2d, wall_layer).collider != null;
        }
    }

    private bool right_wall_get
    {
        get
        {
            Vector2 start_2d = new Vector2(right_wall_start.position.x, right_wall_start.position.y);
            Vector2 end_2d = new Vector2(right_wall_end.position.x, right_wall_end.position.y);
            return Physics2D.Linecast(start_2d, end_2d, wall_layer).collider != null;
        }
    }

    private void CheckSides()
    {
        // Stop jetting off
        if (left_wall)
        {
            // Only velocity toward the touched wall is cleared. Moving away, as in a wall jump,
            // keeps its speed.
            if (rigidbody_2d.velocity.x < 0)
            {
                rigidbody_2d.velocity = new Vector2(0, rigidbody_2d.velocity.y);
            }
        }
        if (right_wall)
        {
            if (rigidbody_2d.velocity.x > 0)
            {
                rigidbody_2d.velocity = new Vector2(0, rigidbody_2d.velocity.y);
            }
        }

        // Sticking to wall ps
        if (left_wall && !prev_left_wall)
        {
            left_ps_t = 0.05f;
            // The burst scales with impact speed: hitting the left wall at x = -8 gives 400
            // particles per second for 0.05 s.
            left_ps.emissionRate = prev_velocity.x*-50;
        }
        if (right_wall && !prev_right_wall)
        {
            right_ps_t = 0.05f;
            right_ps.emissionRate = prev_velocity.x*50;
        }
    }

    private void CheckHead()
    {
        // Stop jetting off
        if (headed)
        {
            // Includes y == 0, and since y is then at least 0, the Min below always sets y to 0.
            // Touching a ceiling also ends both jump extensions.
            if (rigidbody_2d.velocity.y >= 0)
            {
                extra_jump = 0;
                extra_wall_jump = 0;
                rigidbody_2d.velocity = new Vector2(rigidbody_2d.velocity.x,
                                                    Mathf.Min(0, rigidbody_2d.velocity.y));

                // Head bump shake
                if (head_bumping == 0 && prev_velocity.y > head_bump_speed_threshhold)
                {
                    head_bumping = 0.2f;
                    cam_script.ShakeCam(0, Mathf.Min(max_head_bump_shake, prev_velocity.y*0.014f), 0.2f);
                    Vibr8(0.1f, 0.5f);
                }
            }
        }

        // Hit head ps
        if (headed && !prev_headed)
        {
            headed_ps_t = 0.05f;
            // Burst size comes from upward speed before the bump: rising at 6 gives 300.
            headed_ps.emissionRate = prev_velocity.y*50;
        }
    }

    private void CheckLanded()
    {
        if (grounded && !prev_grounded)
        {
            grounded_ps_t = 0.05f;
            // Falling at -12 gives an emission rate of 600, because the minus sign turns the
            // downward speed positive.
            grounded_ps.emissionRate = prev_velocity.y*-50;

            // Land shake
            if (prev_velocity.y < -land_speed_threshhold)
            {
                // Only the speed beyond the threshold counts: a landing at -30 gives (30 - 20) *
                // 0.006 = 0.06, capped at max_land_shake.
                cam_script.ShakeCam(0, Mathf.Min(max_land_shake, -(prev_velocity.y + land_speed_threshhold)*0.006f), 0.2f);
                // Hard landings also rumble the pad for 0.1 s at half strength, before the
                // force_feedback setting is applied.
                Vibr8(0.1f, 0.5f);
            }
        }
    }

    private void WallGravity()
    {
        // Refills the wall window on the physics step as well as in Update, as long as the player
        // touches a wall with the button up.
        if (wall_touch && !Input.GetButton("Jump"))
        {
            extra_wall_jump = extra_jump_time;
        }

        // Attach the instant you run into a wall
        if (wall_touch != prev_wall && wall_touch)
        {
            // The stick timer restarts only on the first step of a new wall contact.
            wall_stick = wall_stick_time;
        }
    }

    private void DampSpeed()
    {
        if (!grounded)
        {
            // 0.99 per step compounds: after 50 airborne steps, about 0.605 of the x speed
            // remains.
            rigidbody_2d.velocity = new Vector2(rigidbody_2d.velocity.x*air_speed_damp,
                                                rigidbody_2d.velocity.y);
        }
    }

    private void WallCapSpeed()
    {
        // Applies only while pressing toward the touched wall, so sliding is slowed to 1.5
        // downward. Rising speed and releasing the input are left unchanged.
        if (h_axis < 0 && left_wall || h_axis > 0 && right_wall)
        {
            float new_y = rigidbody_2d.velocity.y;
            if (new_y < -max_wall_speed)
            {
                new_y = -max_wall_speed;
            }
            rigidbody_2d.velocity = new Vector2(rigidbody_2d.velocity.x, new_y);
        }
    }

    private void MoveForce(float force)
    {
        // The sign of force picks the direction. Speed already past the cap in that direction, for
        // example from a boost, is left as it is rather than reduced; 9.5 + 1.2 becomes 10.
        if (force > 0)
        {
            if (rigidbody_2d.velocity.x < max_move_speed)
            {
                rigidbody_2d.velocity = new Vector2(Mathf.Min(max_move_speed, rigidbody_2d.velocity.x+force),
                                                    rigidbody_2d.velocity.y);
            }
        }
        else 
        {
            if (rigidbody_2d.velocity.x > -max_move_speed)
            {
                rigidbody_2d.velocity = new Vector2(Mathf.Max(-max_move_speed, rigidbody_2d.velocity.x+force),
                                                    rigidbody_2d.velocity.y);
            }
        }
    }

    private void Death()
    {
        if (!game_over)
        {
            // Set first so that any further Death, checkpoint or input call is ignored.
            game_over = true;
            death_source.Play();
            total_deaths++;
            // The running death count is saved at once, so it survives the level reset that
            // follows.
            PlayerPrefs.SetInt("total_deaths", total_deaths);
            // Removing the rigidbody stops all motion. FixedUpdate and the movement code stay safe
            // only because game_over is already true.
            Destroy(rigidbody_2d);
            run_ps.emissionRate = 0;
            sprite_go.GetComponent<SpriteRenderer>().enabled = false;
            death_particles_go.SetActive(true);
            
            // Shake cam and restart
            cam_script.ShakeCam(0.2f, 0.2f, 0.2f);
            Vibr8(0.2f, 1f);
            cam_script.WipeOut(0.5f);
            // The MainCam calls run in this order: shake, wipe out over 0.5 s, then a reset at
            // 0.75 s.
            cam_script.ResetAfter(0.75f);
        }
    }

    private void GameWon(GameObject go)
    {
        game_won = true;
        game_over = true;
        fin_source.Play();
        // The pass sound plays 1 s after the finish sound.
        StartCoroutine(PassAfter());

        // New record
        if (level_time_record == 0 || cam_script.level_time < level_time_record)
        {
            // First record
            if (level_time_record == 0)
            {
                // Unlock levels
                int zone_completed = PlayerPrefs.GetInt(cam_script.zone_num + "_completed") + 1;
                // Completion counts rise only the first time a level is beaten. Later runs that
                // beat the record skip this block.
                int total_completed = PlayerPrefs.GetInt("total_completed") + 1;
                PlayerPrefs.SetInt(cam_script.zone_num + "_completed", zone_completed);
                PlayerPrefs.SetInt("total_completed", total_completed);

                // New zone unlocked
                if (zone_completed == 5 &&
                    cam_script.zone_num < 4)
                {
                    // Reaching exactly five completions in zones 1 to 3 unlocks the next zone. The
                    // equality test means it can happen only once per zone.
                    cam_script.new_zone = true;
                    int new_zone_num = PlayerPrefs.GetInt("zones_unlocked") + 1;
                    PlayerPrefs.SetInt("zones_unlocked", new_zone_num);
                }
            }

            // Set record
            cam_script.new_record = true;
            // The level time from MainCam is saved under this scene's key and becomes the record
            // that Start reads next time.
            PlayerPrefs.SetFloat(Application.loadedLevelName+"_record", cam_script.level_time);
        }

        // As in Death, the rigidbody is removed after game_over is set, so physics code no longer
        // touches it.
        Destroy(rigidbody_2d);
        run_ps.emissionRate = 0;

        // Grow finish
        iTween.ScaleTo(go, iTween.Hash(
            "x", 1,
            "y", 1,
            "time", 1.0f,
            "easetype", iTween.EaseType.easeOutCubic
        ));
        // The checkpoint fades out over 1 s while it grows, and the player sprite fades faster,
        // over 0.2 s.
        iTween.ColorTo(go, iTween.Hash(
            "a", 0,
            "time", 1.0f,
            "easetype", iTween.EaseType.easeOutCubic
        ));

        // Hide sprite
        iTween.ColorTo(sprite_go, iTween.Hash(
            "a", 0,
            "time", 0.2f,
            "easetype", iTween.EaseType.easeOutCubic
        ));

        // Restart and return to menu
        cam_script.WipeOut(1.0f);
        // Hands control to MainCam after the wipe starts.
        cam_script.StageMenuDelay();
    }

    private IEnumerator PassAfter()
    {
        yield return new WaitForSeconds(1);
        pass_source.Play();
    }

    private void Timers()
    {
        // These use frame time in Update, while the bursts are started from FixedUpdate, so a 0.05
        // s burst ends on the first frame after that much real time has passed.
        head_bumping = Mathf.Max(0, head_bumping-Time.deltaTime);
        grounded_ps_t = Mathf.Max(0, grounded_ps_t-Time.deltaTime);
        headed_ps_t = Mathf.Max(0, headed_ps_t-Time.deltaTime);
        left_ps_t = Mathf.Max(0, left_ps_t-Time.deltaTime);
        right_ps_t = Mathf.Max(0, right_ps_t-Time.deltaTime);

        // Emission is forced back to 0 on every frame its timer is empty, which ends each burst.
        if (grounded_ps_t == 0)
        {
            grounded_ps.emissionRate = 0;
        }
        if (headed_ps_t == 0)
        {
            headed_ps.emissionRate = 0;
        }
        if (left_ps_t == 0)
        {
            left_ps.emissionRate = 0;
        }
        if (right_ps_t == 0)
        {
            right_ps.emissionRate = 0;
        }
    }

    /// <summary>
    /// Squashes the sprite wide for 0.016 s, then eases it back over 0.5 s after a 0.05 s delay.
    /// 1.428 × 0.7 ≈ 1, so the sprite's area stays nearly the same.
    /// </summary>
    private void JumpHTween()
    {
        // Wider
        iTween.ScaleTo(sprite_go, iTween.Hash(
            "x", sprite_scale_orig.x*1.428f,
            "y", sprite_scale_orig.y*0.7f,
            "time", 0.016f,
            "easetype", iTween.EaseType.easeOutCubic
        ));

        // Normal normal
        iTween.ScaleTo(sprite_go, iTween.Hash(
            "x", sprite_scale_orig.x,
            "y", sprite_scale_orig.y,
            "time", 0.5f,
            "easetype", iTween.EaseType.easeOutCubic,
            "delay", 0.05f
        ));
    }

    /// <summary>
    /// Same two-stage tween with the axes swapped, stretching the sprite tall for vertical jumps.
    /// </summary>
    private void JumpVTween()
    {
        // Taller
        iTween.ScaleTo(sprite_go, iTween.Hash(
            "x", sprite_scale_orig.x*0.7f,
            "y", sprite_scale_orig.y*1.428f,
            "time", 0.016f,
            "easetype", iTween.EaseType.easeOutCubic
        ));

        // Normal normal
        iTween.ScaleTo(sprite_go, iTween.Hash(
            "x", sprite_scale_orig.x,
            "y", sprite_scale_orig.y,
            "time", 0.5f,
            "easetype", iTween.EaseType.easeOutCubic,
            "delay", 0.05f
        ));
    }

    private void RunPSSwitch(bool b)
    {
        if (b)
        {
            run_ps.emissionRate = 200;
        }
        else
        {
            run_ps.emissionRate = 0;
        }
    }

    /// <summary>
    /// Rumble strength is scaled by the force_feedback setting. XInputUpdate turns it off once t has
    /// run out.
    /// </summary>
    private void Vibr8(float t, float pow2)
    {
        // Does nothing unless the gamepad flag was 1 when the level started.
        if (gamepad_connected)
        {
            // Multiply by setting
            float pow = (pow2*vibrate_setting);
            
            // pow2 0.5 with a force_feedback of 0.5 gives 0.25 on both motors for t seconds.
            vibrate = t;
            GamePad.SetVibration(gamepad_index, pow, pow);
        }
    }

    private void XInputUpdate()
    {
        // The check runs before the decrement, so the motors stop on the frame after the timer
        // reaches 0.
        if (vibrate == 0)
        {
            GamePad.SetVibration(gamepad_index, 0, 0);
        }

        vibrate = Mathf.Max(0, vibrate-Time.deltaTime);
    }

    private void InitSounds()
    {
        // All six sources share the saved sound volume, read once when the level starts.
        sound_volume = PlayerPrefs.GetFloat("sound_volume");

        // Each sound gets its own AudioSource added at runtime, so overlapping sounds do not cut
        // each other off. Clips come from Resources/Sound.
        jump_source = gameObject.AddComponent<AudioSource>();
        jump_source.volume = sound_volume;
        jump_source.clip = (AudioClip)Resources.Load("Sound/jump");

        boost_source = gameObject.AddComponent<AudioSource>();
        boost_source.volume = sound_volume;
        boost_source.clip = (AudioClip)Resources.Load("Sound/boost");

        death_source = gameObject.AddComponent<AudioSource>();
        death_source.volume = sound_volume;
        death_source.clip = (AudioClip)Resources.Load("Sound/death");

        switch_source = gameObject.AddComponent<AudioSource>();
        switch_source.volume = sound_volume;
        switch_source.clip = (AudioClip)Resources.Load("Sound/switch");

        pass_source = gameObject.AddComponent<AudioSource>();
        pass_source.volume = sound_volume;
        pass_source.clip = (AudioClip)Resources.Load("Sound/pass");

        fin_source = gameObject.AddComponent<AudioSource>();
        fin_source.volume = sound_volume;
        fin_source.clip = (AudioClip)Resources.Load("Sound/fin");
    }

    public void SwitchSound()
    {
        switch_source.Play();
    }
}
