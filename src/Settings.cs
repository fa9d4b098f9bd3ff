/*
 * A settings menu driven by keyboard or gamepad that loads five stored preferences when it starts
 * and lets the player change them. Each frame, Update reads input: the vertical axis moves a focus
 * index over six rows, the horizontal axis nudges the focused value, and Enter or Jump toggles the
 * gamepad row or leaves the menu. OnGUI redraws every row from the same fields, showing the
 * focused row in white and the others in orange. Values go back to PlayerPrefs in OnDestroy, so
 * leaving through the Back row stores them when the scene unloads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class Settings : MonoBehaviour {
	public GUISkin main_font;

	public Texture2D border_2d;
	public Texture2D box_border_2d;

	private Texture2D white_2d;
	
	private GUIStyle main_title_style;
	private GUIStyle title_style;
	private GUIStyle title_highlight_style;
	private GUIStyle title_shadow_style;

	private GUIStyle titlel_style;
	private GUIStyle titlel_highlight_style;
	private GUIStyle titlel_shadow_style;
	
	private Rect main_title_rect;
	private Rect music_rect;
	private Rect sound_rect;
	private Rect screen_shake_rect;
	private Rect chromatic_rect;
	private Rect force_feedback_rect;
	private Rect gamepad_rect;
	private Rect quit_rect;
	
	/// <summary>
	/// Selected row: 0 music, 1 sound, 2 screen shake, 3 force feedback, 4 gamepad, 5 back.
	/// UpdateFocus wraps it in both directions.
	/// </summary>
	private int focus;
	/// <summary>
	/// Seconds left before focus may move again; UpdateFocus acts only when this is exactly zero,
	/// which the Mathf.Max clamp in Update makes reachable.
	/// </summary>
	private float v_numb;

	private float music_f;
	private float sound_f;
	private float screen_shake_f;
	private float force_feedback_f;
	private int gamepad_i;
	
	/// <summary>
	/// Set when the sound volume changes and cleared once horizontal input is released; no other
	/// shown code reads it.
	/// </summary>
	private bool sound_on_up;
	
	/// <summary>
	/// Added once per frame rather than per second, so sliders move faster at higher frame rates:
	/// at 60 fps a full sweep from 0 to 1 takes 50 frames.
	/// </summary>
	private float adjust_speed = 0.02f;
	/// <summary>
	/// Repeat delay for vertical moves: holding the stick steps about five rows per second.
	/// </summary>
	private float v_numb_t = 0.2f;
	
	void Start() {
		// GetFloat and GetInt return 0 for missing keys, so a first run shows empty sliders and
		// the gamepad box unchecked.
		music_f = PlayerPrefs.GetFloat("music_volume");
		sound_f = PlayerPrefs.GetFloat("sound_volume");

		screen_shake_f = PlayerPrefs.GetFloat("screen_shake");
		
		force_feedback_f = PlayerPrefs.GetFloat("force_feedback");
		
		gamepad_i = PlayerPrefs.GetInt("gamepad");
		
		// Layout and font sizes use the screen size at this moment only and are not rebuilt later.
		InitGUI();
	}
	
	void Update() {
		// Counting down before UpdateFocus lets the timer reach zero and allow a move in the same
		// frame.
		v_numb = Mathf.Max(0f, v_numb-Time.deltaTime);
		UpdateFocus();
		AdjustFloat();
		
		EnterButton();
	}
	
	void OnGUI() {
		GUI.skin = main_font;
		
		GUI.Box(main_title_rect, "Settings", main_title_style);
		
		if(focus == 0) {
			GUI.color = new Color(1f,1f,1f,1f);
		} else {
			GUI.color = new Color(1f,0.6f,0f,1f);
		}
		GUI.Box(music_rect, "Music", titlel_highlight_style);
		// Slider frame is 180 px wide at screen center; the fill is inset by 4 px and at most 172
		// px wide, so a value of 0.5 draws 86 px.
		GUI.DrawTexture(new Rect(Mathf.RoundToInt(Screen.width*0.5f), music_rect.yMin+2, 180f, 26f), border_2d);
		GUI.DrawTexture(new Rect(Mathf.RoundToInt(Screen.width*0.5f)+4, music_rect.yMin+8, Mathf.RoundToInt(172f*music_f), 16f), white_2d);
		
		if(focus == 1) {
			GUI.color = new Color(1f,1f,1f,1f);
		} else {
			GUI.color = new Color(1f,0.6f,0f,1f);
		}
		GUI.Box(sound_rect, "Sound", titlel_highlight_style);
		GUI.DrawTexture(new Rect(Mathf.RoundToInt(Screen.width*0.5f), sound_rect.yMin+2, 180f, 26f), border_2d);
		GUI.DrawTexture(new Rect(Mathf.RoundToInt(Screen.width*0.5f)+4, sound_rect.yMin+8, Mathf.RoundToInt(172f*sound_f), 16f), white_2d);
		
		if(focus == 2) {
			GUI.color = new Color(1f,1f,1f,1f);
		} else {
			GUI.color = new Color(1f,0.6f,0f,1f);
		}
		GUI.Box(screen_shake_rect, "Screen Shake", titlel_highlight_style);
		GUI.DrawTexture(new Rect(Mathf.RoundToInt(Screen.width*0.5f), screen_shake_rect.yMin+2, 180f, 26f), border_2d);
		GUI.DrawTexture(new Rect(Mathf.RoundToInt(Screen.width*0.5f)+4, screen_shake_rect.yMin+8, Mathf.RoundToInt(172f*screen_shake_f), 16f), white_2d);
		
		if(focus == 3) {
			GUI.color = new Color(1f,1f,1f,1f);
		} else {
			GUI.color = new Color(1f,0.6f,0f,1f);
		}
		GUI.Box(force_feedback_rect, "Force Feedback", titlel_highlight_style);
		GUI.DrawTexture(new Rect(Mathf.RoundToInt(Screen.width*0.5f), force_feedback_rect.yMin+2, 180f, 26f), border_2d);
		GUI.DrawTexture(new Rect(Mathf.RoundToInt(Screen.width*0.5f)+4, force_feedback_rect.yMin+8, Mathf.RoundToInt(172f*force_feedback_f), 16f), white_2d);
		
		if(focus == 4) {
			GUI.color = new Color(1f,1f,1f,1f);
		} else {
			GUI.color = new Color(1f,0.6f,0f,1f);
		}
		GUI.Box(gamepad_rect, "Gamepad", titlel_highlight_style);
		// Gamepad is shown as a checkbox: a 24 px frame with a 16 px white square drawn only when
		// gamepad_i is 1.
		GUI.DrawTexture(new Rect(Mathf.RoundToInt(Screen.width*0.5f), gamepad_rect.yMin+2, 24f, 26f), box_border_2d);
		
		if(gamepad_i == 1) {
			GUI.DrawTexture(new Rect(Mathf.RoundToInt(Screen.width*0.5f)+4, gamepad_rect.yMin+8, 16f, 16f), white_2d);
		}
		
		if(focus == 5) {
			GUI.color = new Color(1f,1f,1f,1f);
		} else {
			GUI.color = new Color(1f,0.6f,0f,1f);
		}
		GUI.Box(quit_rect, "Back", title_highlight_style);
	}
	
	void InitGUI() {
		main_title_style = new GUIStyle();
		// Font sizes scale with screen height; on a 1080 px screen the title is 65 px.
		main_title_style.fontSize = Mathf.RoundToInt(Screen.height*0.06f);
		main_title_style.normal.textColor = new Color(0f,0f,0f,0.5f);
		main_title_style.alignment = TextAnchor.MiddleCenter;
		
		title_style = new GUIStyle();
		title_style.fontSize = Mathf.RoundToInt(Screen.height*0.05f);
		title_style.normal.textColor = new Color(1f,1f,1f,0.5f);
		title_style.alignment = TextAnchor.MiddleCenter;
		
		title_highlight_style = new GUIStyle();
		title_highlight_style.fontSize = Mathf.RoundToInt(Screen.height*0.05f);
		title_highlight_style.normal.textColor = new Color(1f,1f,1f,1f);
		title_highlight_style.alignment = TextAnchor.MiddleCenter;
		
		title_shadow_style = new GUIStyle();
		title_shadow_style.fontSize = Mathf.RoundToInt(Screen.height*0.05f);
		title_shadow_style.normal.textColor = new Color(0f,0f,0f,1f);
		title_shadow_style.alignment = TextAnchor.MiddleCenter;
		
		titlel_style = new GUIStyle();
		titlel_style.fontSize = Mathf.RoundToInt(Screen.height*0.045f);
		titlel_style.normal.textColor = new Color(1f,1f,1f,0.5f);
		titlel_style.alignment = TextAnchor.MiddleRight;
		
		titlel_highlight_style = new GUIStyle();
		titlel_highlight_style.fontSize = Mathf.RoundToInt(Screen.height*0.045f);
		titlel_highlight_style.normal.textColor = new Color(1f,1f,1f,1f);
		titlel_highlight_style.alignment = TextAnchor.MiddleRight;
		
		titlel_shadow_style = new GUIStyle();
		titlel_shadow_style.fontSize = Mathf.RoundToInt(Screen.height*0.045f);
		titlel_shadow_style.normal.textColor = new Color(0f,0f,0f,1f);
		titlel_shadow_style.alignment = TextAnchor.MiddleRight;
		
		main_title_rect = new Rect(0f, 0f, Screen.width, Mathf.RoundToInt(Screen.height*0.2f));
		
		// Rows start 28% down and are spaced 10% apart; each is 20% tall, so they overlap, and
		// right-aligned text ends 16 px left of the sliders.
		music_rect = new Rect(0f, Mathf.RoundToInt(Screen.height*0.28f), Mathf.RoundToInt(Screen.width*0.5f)-16, Mathf.RoundToInt(Screen.height*0.2f));
		sound_rect = new Rect(0f, Mathf.RoundToInt(Screen.height*0.38f), Mathf.RoundToInt(Screen.width*0.5f)-16, Mathf.RoundToInt(Screen.height*0.2f));
		
		screen_shake_rect = new Rect(0f, Mathf.RoundToInt(Screen.height*0.48f), Mathf.RoundToInt(Screen.width*0.5f)-16, Mathf.RoundToInt(Screen.height*0.2f));
		
		force_feedback_rect = new Rect(0f, Mathf.RoundToInt(Screen.height*0.58f), Mathf.RoundToInt(Screen.width*0.5f)-16, Mathf.RoundToInt(Screen.height*0.2f));
		
		gamepad_rect = new Rect(0f, Mathf.RoundToInt(Screen.height*0.68f), Mathf.RoundToInt(Screen.width*0.5f)-16, Mathf.RoundToInt(Screen.height*0.2f));
		
		quit_rect = new Rect(0f, Mathf.RoundToInt(Screen.height*0.82f), Screen.width, Mathf.RoundToInt(Screen.height*0.2f));
		
		// A 1x1 white texture stretched by DrawTexture to fill bars; GUI.color tints it white or
		// orange.
		white_2d = new Texture2D(1, 1);
		white_2d.SetPixel(0, 0, new Color(1f, 1f, 1f, 1f));
		white_2d.Apply();
	}
	
	void UpdateFocus() {
		// Pushing down gives a negative axis and moves focus to the next row, wrapping from 5 to
		// 0.
		if(Input.GetAxisRaw("Vertical") < -0.1f && v_numb == 0f) {
			v_numb = v_numb_t;
			if(focus < 5) {
				focus += 1;
			} else {
				focus = 0;
			}
		} else {
			if(Input.GetAxisRaw("Vertical") > 0.1f && v_numb == 0f) {
				v_numb = v_numb_t;
				if(focus > 0) {
					focus -= 1;
				} else {
					focus = 5;
				}
			}
		}
	}
	
	void AdjustFloat() {
		// No dead zone and no repeat delay here: any nonzero raw value changes the focused value
		// every frame while held.
		if(Input.GetAxisRaw("Horizontal") > 0f) {
			switch(focus) {
				case 0:
					music_f = Mathf.Min(1f, music_f+adjust_speed);
					UpdateMusicVol();
					break;
				case 1:
					sound_f = Mathf.Min(1f, sound_f+adjust_speed);
					AdjustSoundVolume();
					break;
				
				case 2:
					screen_shake_f = Mathf.Min(1f, screen_shake_f+adjust_speed);
					break;
				
				case 3:
					force_feedback_f = Mathf.Min(1f, force_feedback_f+adjust_speed);
					break;
				
				case 4:
					// Right sets the gamepad option on and left sets it off, unlike Enter, which
					// toggles it.
					GamepadAdjust(1);
					break;
			}
		} else {
			if(Input.GetAxisRaw("Horizontal") < 0f) {
				switch(focus) {
					case 0:
						music_f = Mathf.Max(0f, music_f-adjust_speed);
						UpdateMusicVol();
						break;
					case 1:
						sound_f = Mathf.Max(0f, sound_f-adjust_speed);
						AdjustSoundVolume();
						break;
					
					case 2:
						screen_shake_f = Mathf.Max(0f, screen_shake_f-adjust_speed);
						break;
					
					case 3:
						force_feedback_f = Mathf.Max(0f, force_feedback_f-adjust_speed);
						break;
					
					case 4:
						GamepadAdjust(0);
						break;
				}
			} else {
				if(sound_on_up == true) {
					sound_on_up = false;
				}
			}
		}
	}
	
	void GamepadAdjust(int i) {
		if (gamepad_i != i) {
			gamepad_i = i;
		}
	}
	
	void AdjustSoundVolume() {
		sound_on_up = true;
	}
	
	void EnterButton() {
		// Only the gamepad row and the Back row react to Enter or Jump.
		if(Input.GetButtonDown("Enter") || Input.GetButtonDown("Jump")) {
			switch(focus) {
				case 4:
					if (gamepad_i == 0) {
						gamepad_i = 1;
					} else {
						gamepad_i = 0;
					}
					
					break;
					
				case 5:
					// The 0.1 s wait in LoadScene2 comes before the scene change.
					StartCoroutine(LoadScene2("MainMenu"));
					break;
			}
		}
	}
	
	/// <summary>
	/// Saving happens here, so values persist whenever this object is destroyed, including by a
	/// scene load.
	/// </summary>
	void OnDestroy() {
		PlayerPrefs.SetFloat("music_volume", music_f);
		PlayerPrefs.SetFloat("sound_volume", sound_f);
		PlayerPrefs.SetFloat("screen_shake", screen_shake_f);
		PlayerPrefs.SetFloat("force_feedback", force_feedback_f);
		PlayerPrefs.SetInt("gamepad", gamepad_i);
	}
	
	void UpdateMusicVol() {
		// Needs an object tagged "Music Player" with an AudioSource; it is looked up again on
		// every call, and this runs each frame while music is adjusted.
		GameObject.FindWithTag("Music Player").GetComponent<AudioSource>().volume = music_f;
	}
	
	IEnumerator LoadScene2(string s) {
		// WaitForSeconds uses scaled time, so a time scale of 0 would hold the load back.
		yield return new WaitForSeconds(0.1f);
		SceneManager.LoadScene(s);
	}
}
