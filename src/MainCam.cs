/*
 * Runs a level's camera, realm switching, timer and end-of-level menu. Start first reads the zone
 * and level from the scene name and colours the scene. It then works out camera limits from four
 * marker transforms and caches every object tagged "1" or "2", making realm 1 solid and realm 2
 * passable. Each Update counts down the menu repeat delay, handles input, and clamps the pivot to
 * the player within those limits. It also adds to the level time until the player's game_over flag
 * is set, and swaps realms when the Switch input disagrees with current_realm. OnGUI draws the
 * timer and, while stage_menu is set, the record lines and four buttons.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainCam : MonoBehaviour {

	private GUISkin main_font;
	private GUISkin mono_font;
	private Texture2D level_time_completed_2d;

	public Color player_color;
	public Color background_color;
	public Color solid_color;
	public Color active_color;
	public Color inactive_color;
	public Color trap_color;

	/// <summary>
	/// Level edges, read from the four marker transforms in Init.
	/// </summary>
	private float min_x;
	private float max_x;
	private float min_y;
	private float max_y;

	/// <summary>
	/// Nearest allowed camera centre to each edge: the edge moved inward by half the visible width
	/// or height, so the view stops at the markers.
	/// </summary>
	private float min_x_mid;
	private float max_x_mid;
	private float min_y_mid;
	private float max_y_mid;

	/// <summary>
	/// Half the visible height and width in world units; y_bound is the orthographic size, and
	/// x_bound scales it by the screen aspect.
	/// </summary>
	private float x_bound;
	private float y_bound;

	private float width_bound;
	private float height_bound;

	/// <summary>
	/// Centre of the level, used instead of the player's position on a locked axis.
	/// </summary>
	private float x_mid;
	private float y_mid;

	/// <summary>
	/// Set in Init when the level fits inside the view along that axis.
	/// </summary>
	private bool x_lock;
	private bool y_lock;

	public Player player_script;
	public Transform player_transform;
	public SpriteRenderer player_sprite;
	public SpriteRenderer finish_sprite;
	public SpriteRenderer background_sprite;
	public SpriteRenderer foreground_sprite;
	public SpriteRenderer foreground_2_sprite;
	public GameObject foreground_go;
	public Transform pivot_transform;
	public GameObject solids_go;
	public GameObject traps_go;
	public ParticleSystem player_death_ps;
	public ParticleSystem player_run_ps;
	public ParticleSystem player_ground_ps;
	public ParticleSystem player_head_ps;
	public ParticleSystem player_left_ps;
	public ParticleSystem player_right_ps;

	/// <summary>
	/// Parallel arrays sharing one index: each object tagged "1" or "2", with its collider, sprite
	/// and starting alpha, filled once by InitRealms.
	/// </summary>
	private GameObject[] realm_1;
	private GameObject[] realm_2;
	private Collider2D[] realm_1_coll;
	private Collider2D[] realm_2_coll;
	private SpriteRenderer[] realm_1_sprite;
	private SpriteRenderer[] realm_2_sprite;
	/// <summary>
	/// Starting alpha, recorded only for objects with a Death or Boost component; other entries
	/// stay 0 and are never read.
	/// </summary>
	private float[] realm_1_opacity;
	private float[] realm_2_opacity;
	private int realm_1_length;
	private int realm_2_length;
	/// <summary>
	/// Which realm is solid, 1 or 2; starts at 1 to match InitRealms.
	/// </summary>
	public int current_realm = 1;

	private float cam_x;
	private float cam_y;

	public Transform min_x_transform;
	public Transform max_x_transform;
	public Transform min_y_transform;
	public Transform max_y_transform;

	/// <summary>
	/// 0 reads the Switch button; any other value reads the Switch Trigger axis.
	/// </summary>
	private int gamepad_mode;

	public int zone_num;
	public int level_num;
	public float level_time;
	public bool new_record;
	public bool new_zone;
	/// <summary>
	/// Saved best time for this scene, or 0 when none is stored; 0 also hides the record badge and
	/// the record line.
	/// </summary>
	private float level_time_record;

	private Rect lvl_t_rect;
	private Rect lvl_t_box_rect;
	private Rect lvl_t_completed_box_rect;
	private Rect record_rect;
	private Rect unlocks_rect;
	private Rect next_level_rect;
	private Rect retry_rect;
	private Rect level_select_rect;
	private Rect main_menu_rect;

	private GUIStyle lvl_t_style;
	private GUIStyle record_style;
	private GUIStyle record_small_style;
	private GUIStyle active_btn_style;
	private GUIStyle inactive_btn_style;

	private Texture2D lvl_t_box_2d;

	/// <summary>
	/// Multiplier from the screen_shake preference applied to every ShakeCam amount; 0 turns
	/// shaking off.
	/// </summary>
	private float cam_shake;

	/// <summary>
	/// True while the pause or end-of-level menu is shown; navigation and selection in Controls
	/// only act while it is set.
	/// </summary>
	private bool stage_menu;
	private int zones_unlocked;
	/// <summary>
	/// Focused button: 0 Next Level, 1 Retry, 2 Level Select, 3 Main Menu.
	/// </summary>
	private int active_btn;

	/// <summary>
	/// Seconds left before the held vertical axis may move focus again; vertical_numb_t is the
	/// value it is reset to.
	/// </summary>
	private float vertical_numb;
	private float vertical_numb_t = 0.2f;
	private float vertical_axis;
	private float prev_vertical;


	/// <summary>
	/// Order matters: InitRealms colours blocks with the inactive_color that Init derives, and
	/// InitGUI uses background_color.
	/// </summary>
	void Start () {
		gamepad_mode = PlayerPrefs.GetInt ("gamepad");
		Init ();
		InitRealms ();
		InitGUI ();
	}

	void OnGUI () {
		GUI1 ();
	}

	void Update () {

		Timers ();
		Controls ();

		cam_x = player_transform.position.x;
		cam_y = player_transform.position.y;

		// Once game_over is set the timer freezes, so the displayed time is the finishing or dying
		// time.
		if (!player_script.game_over) {
			level_time += Time.deltaTime;
		}

		// Example: with min_x 0, max_x 40 and x_bound 8, a player at x 3 gives camera x 8 and a
		// player at x 37 gives 32.
		if (!x_lock) {
			if (cam_x < min_x_mid) {
				cam_x = min_x_mid;
			} else if (cam_x > max_x_mid) {
				cam_x = max_x_mid;
			}
		} else {
			cam_x = x_mid;
		}

		if (!y_lock) {
			if (cam_y < min_y_mid) {
				cam_y = min_y_mid;
			} else if (cam_y > max_y_mid) {
				cam_y = max_y_mid;
			}
		} else {
			cam_y = y_mid;
		}

		pivot_transform.position = new Vector3 (cam_x, cam_y, 0);

		// Realms stay as they are after game over.
		if (switch_case && !player_script.game_over) {
			SwitchRealms ();
		}

	}

	/// <summary>
	/// Reloads the current scene after t seconds of scaled time, so the wait stalls while
	/// Time.timeScale is 0.
	/// </summary>
	public void ResetAfter (float t) {
		StartCoroutine (Reset (t));
	}

	IEnumerator Reset (float t) {
		yield return new WaitForSeconds (t);
		SceneManager.LoadScene (Application.loadedLevelName);
	}

	/// <summary>
	/// True when the input disagrees with the realm: held asks for realm 2 and released asks for
	/// realm 1. Example: holding Switch in realm 1 returns true, holding it in realm 2 returns
	/// false.
	/// </summary>
	bool switch_case {
		get {
			if (gamepad_mode == 0) {
				return (Input.GetButton("Switch") && current_realm != 2) ||
					 (!Input.GetButton("Switch") && current_realm != 1);
			} else {
				return (Input.GetAxisRaw ("Switch Trigger") != 0 && current_realm != 2) ||
					 (Input.GetAxisRaw ("Switch Trigger") == 0 && current_realm != 1);
			}
		}
	}

	/// <summary>
	/// The sound plays on every call, but the realm only changes when the player's trigger count
	/// for the target realm is 0; otherwise switch_case stays true and the attempt repeats next
	/// frame.
	/// </summary>
	void SwitchRealms () {
		player_script.SwitchSound ();

		if (current_realm == 1) {
			if (player_script.realm_2_triggers == 0) {
				current_realm = 2;
				DeactivateRealm1 ();
				ActivateRealm2 ();
			}
		} else {
			if (player_script.realm_1_triggers == 0) {
				current_realm = 1;
				ActivateRealm1 ();
				DeactivateRealm2 ();
			}
		}
	}

	/// <summary>
	/// Makes realm 1 solid: plain blocks move to z -2 and take active_color, while Death and Boost
	/// objects keep their colour and get their starting alpha back.
	/// </summary>
	void ActivateRealm1 () {
		for (int i = 0; i < realm_1_length; i++) {
			// Boost colliders and objects without a Collider2D are left alone.
			if (realm_1_coll [i] && realm_1 [i].GetComponent<Boost> () == null) {
				realm_1_coll [i].isTrigger = false;
			}
			if (realm_1 [i].GetComponent<Death> () == null && realm_1 [i].GetComponent<Boost> () == null) {
				realm_1 [i].transform.position = new Vector3 (realm_1 [i].transform.position.x, realm_1 [i].transform.position.y, -2.0f);
				realm_1_sprite [i].color = active_color;
			} else {
				realm_1_sprite [i].color = new Color (realm_1_sprite [i].color.r, realm_1_sprite [i].color.g, realm_1_sprite [i].color.b, realm_1_opacity[i]);
			}
		}
	}

	/// <summary>
	/// Same steps as ActivateRealm1, applied to the realm 2 arrays.
	/// </summary>
	void ActivateRealm2 () {
		for (int i = 0; i < realm_2_length; i++) {
			if (realm_2_coll [i] && realm_2 [i].GetComponent<Boost> () == null) {
				realm_2_coll [i].isTrigger = false;
			}
			if (realm_2 [i].GetComponent<Death> () == null && realm_2 [i].GetComponent<Boost> () == null) {
				realm_2 [i].transform.position = new Vector3 (realm_2 [i].transform.position.x, realm_2 [i].transform.position.y, -2.0f);
				realm_2_sprite [i].color = active_color;
			} else {
				realm_2_sprite [i].color = new Color (realm_2_sprite [i].color.r, realm_2_sprite [i].color.g, realm_2_sprite [i].color.b, realm_2_opacity[i]);
			}
		}
	}

	/// <summary>
	/// Reverse of ActivateRealm1: colliders become triggers so they no longer block, plain blocks
	/// return to z 0 with inactive_color, and Death and Boost objects drop to 30% of their starting
	/// alpha, e.g. 1.0 becomes 0.3.
	/// </summary>
	void DeactivateRealm1 () {
		for (int i = 0; i < realm_1_length; i++) {
			if (realm_1_coll [i] && realm_1 [i].GetComponent<Boost> () == null) {
				realm_1_coll [i].isTrigger = true;
			}
			if (realm_1 [i].GetComponent<Death> () == null && realm_1 [i].GetComponent<Boost> () == null) {
				realm_1 [i].transform.position = new Vector3 (realm_1 [i].transform.position.x, realm_1 [i].transform.position.y, 0.0f);
				realm_1_sprite [i].color = inactive_color;
			} else {
				realm_1_sprite [i].color = new Color (realm_1_sprite [i].color.r, realm_1_sprite [i].color.g, realm_1_sprite [i].color.b, realm_1_opacity[i] * 0.3f);
			}
		}
	}

	/// <summary>
	/// Same steps as DeactivateRealm1, applied to the realm 2 arrays.
	/// </summary>
	void DeactivateRealm2 () {
		for (int i = 0; i < realm_2_length; i++) {
			if (realm_2_coll [i] && realm_2 [i].GetComponent<Boost> () == null) {
				realm_2_coll [i].isTrigger = true;
			}
			if (realm_2 [i].GetComponent<Death> () == null && realm_2 [i].GetComponent<Boost> () == null) {
				realm_2 [i].transform.position = new Vector3 (realm_2 [i].transform.position.x, realm_2 [i].transform.position.y, 0.0f);
				realm_2_sprite [i].color = inactive_color;
			} else {
				realm_2_sprite [i].color = new Color (realm_2_sprite [i].color.r, realm_2_sprite [i].color.g, realm_2_sprite [i].color.b, realm_2_opacity[i] * 0.3f);
			}
		}
	}

	void Init () {
		string[] split;

		// Scene names must be "zone-level", e.g. "3-7" gives zone 3 and level 7; any other form
		// makes the parsing below throw.
		split = Application.loadedLevelName.Split ('-');

		zone_num = int.Parse(split[0]);
		level_num = int.Parse(split[1]);

		cam_shake = PlayerPrefs.GetFloat ("screen_shake");

		PlayerPrefs.SetInt ("last_zone_played", zone_num);
		PlayerPrefs.SetInt ("last_level_played", level_num);

		zones_unlocked = PlayerPrefs.GetInt ("zones_unlocked");

		if (PlayerPrefs.HasKey (Application.loadedLevelName + "_record")) {
			level_time_record = PlayerPrefs.GetFloat (Application.loadedLevelName + "_record");
		} else {
			level_time_record = 0;
		}

		// 18% active colour and 82% background, so inactive blocks sit close to the background.
		inactive_color = ColorBetween (active_color, background_color, 0.18f);

		player_sprite.color = player_color;

		// Each particle system fades from the given alpha to 0 over a particle's life.
		PSColor (player_death_ps, player_color, 1.0f, 0.0f);
		PSColor (player_run_ps, player_color, 0.25f, 0.0f);
		PSColor (player_ground_ps, player_color, 0.1f, 0.0f);
		PSColor (player_head_ps, player_color, 0.1f, 0.0f);
		PSColor (player_left_ps, player_color, 0.1f, 0.0f);
		PSColor (player_right_ps, player_color, 0.1f, 0.0f);

		finish_sprite.color = player_color;
		background_sprite.color = background_color;
		foreground_sprite.color = solid_color;
		foreground_2_sprite.color = solid_color;

		// The foreground cover is shown, and WipeIn then shrinks it to reveal the level.
		foreground_sprite.enabled = true;
		WipeIn ();

		foreach (SpriteRenderer s in solids_go.GetComponentsInChildren<SpriteRenderer>()) {
			s.color = solid_color;
		}

		foreach (SpriteRenderer s in traps_go.GetComponentsInChildren<SpriteRenderer>()) {
			s.color = trap_color;
		}

		// Example: orthographic size 5 on a 1920x1080 screen gives y_bound 5 and x_bound about
		// 8.89.
		y_bound = GetComponent<Camera> ().orthographicSize;
		x_bound = ((float)Screen.width / Screen.height) * y_bound;

		min_x = min_x_transform.position.x;
		max_x = max_x_transform.position.x;
		min_y = min_y_transform.position.y;
		max_y = max_y_transform.position.y;

		min_x_mid = min_x + x_bound;
		max_x_mid = max_x - x_bound;
		min_y_mid = min_y + y_bound;
		max_y_mid = max_y - y_bound;

		width_bound = max_x - min_x;
		height_bound = max_y - min_y;

		x_mid = min_x + (width_bound * 0.5f);
		y_mid = min_y + (height_bound * 0.5f);

		// When the level is no wider than the view, min_x_mid is not below max_x_mid and the clamp
		// range is empty, so the axis is locked to the centre.
		if (width_bound <= x_bound * 2) {
			x_lock = true;
		}

		if (height_bound <= y_bound * 2) {
			y_lock = true;
		}

	}

	/// <summary>
	/// Objects are collected by tag only here, so objects created later are not switched.
	/// </summary>
	void InitRealms () {

		realm_1 = GameObject.FindGameObjectsWithTag ("1");
		realm_2 = GameObject.FindGameObjectsWithTag ("2");
		realm_1_length = realm_1.Length;
		realm_2_length = realm_2.Length;

		realm_1_coll = new Collider2D[realm_1_length];
		realm_2_coll = new Collider2D[realm_2_length];
		realm_1_sprite = new SpriteRenderer[realm_1_length];
		realm_2_sprite = new SpriteRenderer[realm_2_length];
		realm_1_opacity = new float[realm_1_length];
		realm_2_opacity = new float[realm_2_length];

		for (int i = 0; i < realm_1_length; i++) {
			realm_1_coll [i] = realm_1 [i].GetComponent<Collider2D> ();
			realm_1_sprite [i] = realm_1 [i].GetComponent<SpriteRenderer> ();
			// Alpha is recorded before any activate or deactivate call changes it.
			if (realm_1 [i].GetComponent<Death> () != null || realm_1 [i].GetComponent<Boost> () != null) {
				realm_1_opacity [i] = realm_1_sprite [i].color.a;
			}
		}

		for (int j = 0; j < realm_2_length; j++) {
			realm_2_coll [j] = realm_2 [j].GetComponent<Collider2D> ();
			realm_2_sprite [j] = realm_2 [j].GetComponent<SpriteRenderer> ();
			if (realm_2 [j].GetComponent<Death> () != null || realm_2 [j].GetComponent<Boost> () != null) {
				realm_2_opacity [j] = realm_2_sprite [j].color.a;
			}
		}

		// Starts in realm 1, matching current_realm's initial value.
		ActivateRealm1 ();
		DeactivateRealm2 ();

	}

	/// <summary>
	/// Shakes this object in local space by x and y scaled by cam_shake, lasting t seconds.
	/// </summary>
	public void ShakeCam (float x, float y, float t) {
		iTween.ShakePosition (gameObject, iTween.Hash ("x", x * cam_shake, "y", y * cam_shake, "time", t, "islocal", true));
	}

	/// <summary>
	/// Scales foreground_go's x to 0 over 0.25 s, after which WipeInComplete moves it to local x
	/// -25.
	/// </summary>
	public void WipeIn () {
		iTween.ScaleTo (foreground_go, iTween.Hash (
			"time", 0.25f,
			"x", 0,
			"easetype", iTween.EaseType.linear,
			"oncomplete", "WipeInComplete",
			"oncompletetarget", gameObject
		));
	}

	void WipeInComplete () {
		foreground_go.transform.localPosition = new Vector3 (-25, 0, 1);
	}

	/// <summary>
	/// Scales the cover back out to x 5 after delay seconds, with no completion callback.
	/// </summary>
	public void WipeOut (float delay) {
		iTween.ScaleTo (foreground_go, iTween.Hash (
			"time", 0.25f,
			"x", 5,
			"easetype", iTween.EaseType.linear,
			"delay", delay
		));
	}

	/// <summary>
	/// Linear blend: ratio parts of clr_1 plus 1 - ratio parts of clr_2, alpha included. Example:
	/// ratio 0.18 with white over black gives grey 0.18.
	/// </summary>
	Color ColorBetween (Color clr_1, Color clr_2, float ratio) {
		float r2 = 1.0f - ratio;

		float rr = clr_1.r * ratio + clr_2.r * r2;
		float rg = clr_1.g * ratio + clr_2.g * r2;
		float rb = clr_1.b * ratio + clr_2.b * r2;
		float ra = clr_1.a * ratio + clr_2.a * r2;

		return new Color (rr, rg, rb, ra);
	}

	/// <summary>
	/// Replaces colour over lifetime with one fixed colour and an alpha ramp from frm at birth to
	/// the value of to at death.
	/// </summary>
	void PSColor (ParticleSystem ps, Color clr, float frm, float to) {

		var col = ps.colorOverLifetime;
		col.enabled = true;
		Gradient grad = new Gradient();
		grad.SetKeys (
			new GradientColorKey[] { new GradientColorKey (clr, 0.0f), new GradientColorKey (clr, 1.0f) },
			new GradientAlphaKey[] { new GradientAlphaKey (frm, 0.0f), new GradientAlphaKey (to, 1.0f) }
		);
		col.color = grad;

	}



	/// <summary>
	/// Rects and font sizes come from the screen size once, so a resolution change during the level
	/// does not resize them.
	/// </summary>
	void InitGUI () {
		main_font = Resources.Load ("Other/MainFont") as GUISkin;
		mono_font = Resources.Load ("Other/MonoFont") as GUISkin;

		level_time_completed_2d = Resources.Load ("Other/level_time_completed") as Texture2D;

		lvl_t_rect = new Rect (Screen.width - 160, 0, 86, 32);
		lvl_t_box_rect = new Rect (Screen.width - 160, 0, 86, 32);
		// Slightly larger than the timer box; drawn behind it when a record exists.
		lvl_t_completed_box_rect = new Rect (Screen.width - 162, 0, 90, 34);

		record_rect = new Rect (0, Screen.height * 0.2f, Screen.width, Screen.height * 0.1f);
		unlocks_rect = new Rect (0, Screen.height * 0.28f, Screen.width, Screen.height * 0.1f);
		next_level_rect = new Rect (0, Screen.height * 0.46f, Screen.width, Screen.height * 0.1f);
		retry_rect = new Rect (0, Screen.height * 0.56f, Screen.width, Screen.height * 0.1f);
		level_select_rect = new Rect (0, Screen.height * 0.66f, Screen.width, Screen.height * 0.1f);
		main_menu_rect = new Rect (0, Screen.height * 0.76f, Screen.width, Screen.height * 0.1f);

		lvl_t_style = new GUIStyle ();
		lvl_t_style.alignment = TextAnchor.MiddleCenter;
		lvl_t_style.fontSize = 20;
		lvl_t_style.normal.textColor = new Color (1, 1, 1, 1);

		record_style = new GUIStyle ();
		record_style.alignment = TextAnchor.MiddleCenter;
		record_style.fontSize = Mathf.RoundToInt (Screen.height * 0.05f);
		record_style.normal.textColor = new Color (0, 0, 0, 0.5f);

		record_small_style = new GUIStyle ();
		record_small_style.alignment = TextAnchor.MiddleCenter;
		record_small_style.fontSize = Mathf.RoundToInt (Screen.height * 0.038f);
		record_small_style.normal.textColor = new Color (0, 0, 0, 0.5f);

		active_btn_style = new GUIStyle ();
		active_btn_style.alignment = TextAnchor.MiddleCenter;
		active_btn_style.fontSize = Mathf.RoundToInt (Screen.height * 0.04f);
		active_btn_style.normal.textColor = new Color (1, 1, 1, 1);

		inactive_btn_style = new GUIStyle ();
		inactive_btn_style.alignment = TextAnchor.MiddleCenter;
		inactive_btn_style.fontSize = Mathf.RoundToInt (Screen.height * 0.04f);
		inactive_btn_style.normal.textColor = background_color;

		// 1x1 translucent black texture that DrawTexture stretches into the timer backdrop.
		lvl_t_box_2d = new Texture2D (1, 1);
		lvl_t_box_2d.SetPixel (0, 0, new Color (0, 0, 0, 0.25f));
		lvl_t_box_2d.Apply ();
	}

	void GUI1 () {

		GUI.skin = mono_font;
		GUI.DrawTexture (lvl_t_box_rect, lvl_t_box_2d);

		if (level_time_record > 0) {
			GUI.DrawTexture (lvl_t_completed_box_rect, level_time_completed_2d);
		}

		// Time shown with one decimal, e.g. 12.34 displays as 12.3.
		GUI.Box (lvl_t_rect, level_time.ToString ("F1"), lvl_t_style);

		if (stage_menu) {

			GUI.skin = main_font;

			// When a new zone is unlocked, the record line moves up to record_rect because
			// unlocks_rect holds the unlock message.
			if (new_record) {
				if (!new_zone) {
					GUI.Box (unlocks_rect, "New Record: " + level_time.ToString ("F1"), record_style);
				} else {
					GUI.Box (record_rect, "New Record: " + level_time.ToString ("F1"), record_style);
				}
			} else if (level_time_record > 0) {
				if (!new_zone) {
					GUI.Box (unlocks_rect, "Record: " + level_time_record.ToString ("F1"), record_small_style);
				} else {
					GUI.Box (record_rect, "Record: " + level_time_record.ToString ("F1"), record_small_style);
				}
			}

			if (new_zone) {
				GUI.Box (unlocks_rect, "New Zone Unlocked: " + (zone_num + 1), record_style);
			}

			if (active_btn == 0) {
				GUI.Box (next_level_rect, "Next Level", active_btn_style);
			} else {
				GUI.Box (next_level_rect, "Next Level", inactive_btn_style);
			}

			if (active_btn == 1) {
				GUI.Box (retry_rect, "Retry", active_btn_style);
			} else {
				GUI.Box (retry_rect, "Retry", inactive_btn_style);
			}

			if (active_btn == 2) {
				GUI.Box (level_select_rect, "Level Select", active_btn_style);
			} else {
				GUI.Box (level_select_rect, "Level Select", inactive_btn_style);
			}

			if (active_btn == 3) {
				GUI.Box (main_menu_rect, "Main Menu", active_btn_style);
			} else {
				GUI.Box (main_menu_rect, "Main Menu", inactive_btn_style);
			}
		}
	}

	public void StageMenuDelay () {
		StartCoroutine (StageMenu ());
	}

	IEnumerator StageMenu () {
		// Scaled time, so the menu appears 1.25 s of game time later.
		yield return new WaitForSeconds (1.25f);
		stage_menu = true;
	}

	void Timers () {
		// Unscaled time keeps this countdown running while the pause menu holds timeScale at 0.
		vertical_numb = Mathf.Max (0, vertical_numb - Time.unscaledDeltaTime);
	}

	void Controls () {

		vertical_axis = Input.GetAxisRaw ("Vertical");

		// Reversing direction clears the wait so the opposite press moves focus at once.
		if ((prev_vertical > 0 && vertical_axis < 0) || (prev_vertical < 0 && vertical_axis > 0)) {
			vertical_numb = 0;
		}

		// A held axis moves focus every 0.2 s: up steps back and down steps forward, wrapping
		// through ChangeFocus.
		if (vertical_axis > 0 && vertical_numb == 0 && stage_menu == true) {
			vertical_numb = vertical_numb_t;
			active_btn = ChangeFocus (active_btn, -1, 3);
		} else if (vertical_axis < 0 && vertical_numb == 0 && stage_menu == true) {
			vertical_numb = vertical_numb_t;
			active_btn = ChangeFocus (active_btn, 1, 3);
		} else if (vertical_axis == 0) {
			vertical_numb = 0;
		}

		// Pause toggles the menu and freezes time; it is ignored after game over, so the
		// end-of-level menu cannot be dismissed this way.
		if (Input.GetButtonDown ("Pause") && !player_script.game_over) {
			if (!stage_menu) {
				stage_menu = true;
				foreground_2_sprite.enabled = true;
				Time.timeScale = 0;
			} else {
				stage_menu = false;
				foreground_2_sprite.enabled = false;
				Time.timeScale = 1;
			}
		}

		// Either button confirms. game_over is set so the timer and realm switching stop, and
		// timeScale is restored because pausing left it at 0.
		if (Input.GetButtonDown ("Enter") && stage_menu == true || Input.GetButtonDown ("Jump") && stage_menu == true) {
			stage_menu = false;
			player_script.game_over = true;
			Time.timeScale = 1;
			switch (active_btn) {
				case 0:
					LoadNextLevel ();
					break;
				case 1:
					SceneManager.LoadScene (Application.loadedLevelName);
					break;
				case 2:
					SceneManager.LoadScene ("LevelSelect");
					break;
				case 3:
					SceneManager.LoadScene ("MainMenu");
					break;
			}
		}

		// Saved for the reversal check on the next frame.
		prev_vertical = vertical_axis;

	}

	/// <summary>
	/// Levels run 1 to 10 per zone. After level 10 the next zone's first level loads if unlocked,
	/// otherwise the first level in this zone with no saved record, or level 1 when all ten have one.
	/// </summary>
	void LoadNextLevel () {
		if (level_num < 10) {
			SceneManager.LoadScene (zone_num + "-" + (level_num + 1));
		} else {
			// zones_unlocked is the preference read in Init.
			if (zones_unlocked > zone_num) {
				SceneManager.LoadScene (zone_num + 1 + "-" + 1);
			} else {
				int i = 1;
				// Example: if 4-1 to 4-6 have records, i stops at 7 and 4-7 loads; if all ten have
				// records, i reaches 11 and level 1 loads.
				while (PlayerPrefs.HasKey (zone_num + "-" + i + "_record")) {
					i++;
				}
				SceneManager.LoadScene (zone_num + "-" + (i > 10 ? 1 : i));
			}
		}
	}

	/// <summary>
	/// Steps i by x within 0..max and wraps: stepping forward from max gives 0, and stepping back
	/// from 0 gives max. Example: ChangeFocus(3, 1, 3) returns 0 and ChangeFocus(1, -1, 3) returns
	/// 0.
	/// </summary>
	int ChangeFocus (int i, int x, int max) {
		int a = 0;
		if (x > 0) {
			if (i < max) {
				a = i + x;
			} else {
				a = 0;
			}
		} else {
			if (i > 0) {
				a = i + x;
			} else {
				a = max;
			}
		}
		return a;
	}
}
