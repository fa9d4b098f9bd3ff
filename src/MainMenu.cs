/*
 * Draws and drives the main menu's five entries with keyboard or gamepad. Start restores full
 * volume, builds the styles and rects, and zeroes the last played zone and level preferences. It
 * also creates the music player from Resources when no object tagged "Music Player" exists. Each
 * Update counts down the repeat delay, moves focus with the vertical axis, and on Enter or Jump
 * opens the focused scene or quits 0.1 s later. OnGUI highlights the entry at focus.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour {

	public GUISkin main_font;

	private GUIStyle title_style;
	private GUIStyle title_highlight_style;

	private Rect play_rect;
	private Rect settings_rect;
	private Rect controls_rect;
	private Rect credits_rect;
	private Rect quit_rect;

	/// <summary>
	/// Highlighted entry: 0 Play, 1 Settings, 2 Controls, 3 Credits, 4 Quit.
	/// </summary>
	private int focus;
	/// <summary>
	/// Seconds left before a held axis may move focus again.
	/// </summary>
	private float v_numb;
	private float v_numb_t = 0.2f;

	void Start () {

		AudioListener.volume = 1;

		InitGUI ();

		PlayerPrefs.SetInt ("last_zone_played", 0);
		PlayerPrefs.SetInt ("last_level_played", 0);

		// The tag check creates only one music player, so coming back to this menu adds no copies.
		if (GameObject.FindWithTag("Music Player") == null) {
			Instantiate (Resources.Load ("Music Player"), Vector3.zero, Quaternion.identity);
		}

	}

    void Update()
    {

		v_numb = Mathf.Max (0, v_numb - Time.deltaTime);

        UpdateFocus();
        EnterButton();
    }

	void OnGUI () {

		GUI.skin = main_font;

		if (focus == 0) {
			GUI.Box (play_rect, "Play", title_highlight_style);
		} else {
			GUI.Box (play_rect, "Play", title_style);
		}

		if (focus == 1) {
			GUI.Box (settings_rect, "Settings", title_highlight_style);
		} else {
			GUI.Box (settings_rect, "Settings", title_style);
		}

		if (focus == 2) {
			GUI.Box (controls_rect, "Controls", title_highlight_style);
		} else {
			GUI.Box (controls_rect, "Controls", title_style);
		}

		if (focus == 3) {
			GUI.Box (credits_rect, "Credits", title_highlight_style);
		} else {
			GUI.Box (credits_rect, "Credits", title_style);
		}

		if (focus == 4) {
			GUI.Box (quit_rect, "Quit", title_highlight_style);
		} else {
			GUI.Box (quit_rect, "Quit", title_style);
		}
	}

    private void InitGUI()
    {
        title_style = new GUIStyle();
        title_style.fontSize = Mathf.RoundToInt(Screen.height * 0.05f);
        title_style.normal.textColor = new Color(1.0f, 0.6f, 0.0f, 1.0f);
        title_style.alignment = TextAnchor.MiddleCenter;

        title_highlight_style = new GUIStyle();
        title_highlight_style.fontSize = Mathf.RoundToInt(Screen.height * 0.05f);
        title_highlight_style.normal.textColor = new Color(1, 1, 1, 1);
        title_highlight_style.alignment = TextAnchor.MiddleCenter;

        // The rects are 20% of the screen tall but start only 8% apart, so they overlap; centred
        // text keeps each label at its own rect's middle.
        play_rect = new Rect(0, Mathf.RoundToInt(Screen.height * 0.38f), Screen.width, Mathf.RoundToInt(Screen.height * 0.2f));
        settings_rect = new Rect(0, Mathf.RoundToInt(Screen.height * 0.46f), Screen.width, Mathf.RoundToInt(Screen.height * 0.2f));
        controls_rect = new Rect(0, Mathf.RoundToInt(Screen.height * 0.54f), Screen.width, Mathf.RoundToInt(Screen.height * 0.2f));
        credits_rect = new Rect(0, Mathf.RoundToInt(Screen.height * 0.62f), Screen.width, Mathf.RoundToInt(Screen.height * 0.2f));
        quit_rect = new Rect(0, Mathf.RoundToInt(Screen.height * 0.7f), Screen.width, Mathf.RoundToInt(Screen.height * 0.2f));
    }

    void UpdateFocus () {
		// Axis values within 0.1 of zero are ignored. The wait is not cleared on release, so focus
		// moves at most once every 0.2 s, wrapping from 4 to 0 and from 0 to 4.
		if (Input.GetAxisRaw ("Vertical") < -0.1f && v_numb == 0) {
			v_numb = v_numb_t;
			if (focus < 4) {
				focus += 1;
			} else {
				focus = 0;
			}
		} else if (Input.GetAxisRaw ("Vertical") > 0.1f && v_numb == 0) {
			v_numb = v_numb_t;
			if (focus > 0) {
				focus -= 1;
			} else {
				focus = 4;
			}
		}
	}

	void EnterButton () {
		if (Input.GetButtonDown ("Enter") || Input.GetButtonDown ("Jump")) {
			switch (focus) {
				case 0:
					StartCoroutine (LoadScene2 ("LevelSelect"));
					break;
				case 1:
					StartCoroutine (LoadScene2 ("Settings"));
					break;
				case 2:
					StartCoroutine (LoadScene2 ("Controls"));
					break;
				case 3:
					StartCoroutine (LoadScene2 ("Credits"));
					break;
				case 4:
					StartCoroutine (Quit2 ());
					break;
			}
		}
	}

	/// <summary>
	/// Waits 0.1 s of scaled time before loading the scene.
	/// </summary>
	IEnumerator LoadScene2 (string s) {
		yield return new WaitForSeconds (0.1f);
		SceneManager.LoadScene (s);
	}

	/// <summary>
	/// Waits 0.1 s of scaled time before quitting.
	/// </summary>
	IEnumerator Quit2 () {
		yield return new WaitForSeconds (0.1f);
		Application.Quit ();
	}
}
