/*
 * Shows a credits screen with a title, role headings, matching names and a "Back" label, and
 * returns to the MainMenu scene on Enter or Jump. Start hides the cursor when the saved gamepad
 * preference is 1, then builds styles, rectangles and texts sized from the screen. The headings
 * and the names are two separate strings drawn into the same rectangle with different colors, and
 * their line spacing lines each name up under its heading. The scene load is delayed briefly by a
 * coroutine so the click sound can start first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Credits : MonoBehaviour
{
    public GUISkin main_font;
    public AudioSource menu_click_sound;

    private GUIStyle title_style;
    private GUIStyle credits_style;
    private GUIStyle credits_t_style;
    private GUIStyle title_highlight_style;

    private Rect title_rect;
    private Rect credits_rect;
    private Rect credits_t_rect;
    private Rect quit_rect;

    private string credits_text;
    private string credits_t_text;

    // Start is called before the first frame update
    void Start()
    {
        // GetInt returns 0 for a missing key, so the cursor stays visible unless the preference
        // was saved as 1.
        if(PlayerPrefs.GetInt("gamepad") == 1)
        {
            Cursor.visible = false;
        }
        InitGUI();
    }

    // Update is called once per frame
    void Update()
    {
        EnterButton();
    }

    void OnGUI()
    {
        GUI.skin = main_font;


        GUI.Box(title_rect, "Credits", title_style);
        // Headings are drawn before the names, so the white name text is painted over the orange
        // heading text where they overlap.
        GUI.Box(credits_t_rect, credits_t_text, credits_t_style);
        GUI.Box(credits_rect, credits_text, credits_style);
        GUI.Box(quit_rect, "Back", title_highlight_style);
    }

    void InitGUI()
    {
        title_style = new GUIStyle();
        title_style.fontSize = Mathf.RoundToInt(Screen.height * 0.06f);
        title_style.normal.textColor = new Color(0f, 0f, 0f, 0.5f);
        title_style.alignment = TextAnchor.MiddleCenter;

        credits_style = new GUIStyle();
        credits_style.fontSize = Mathf.RoundToInt(Screen.height * 0.034f);
        credits_style.normal.textColor = new Color(1f, 1f, 1f, 1f);
        credits_style.alignment = TextAnchor.MiddleCenter;

        credits_t_style = new GUIStyle();
        credits_t_style.fontSize = Mathf.RoundToInt(Screen.height * 0.034f);
        credits_t_style.normal.textColor = new Color(1f, 0.6f, 0f, 1f);
        credits_t_style.alignment = TextAnchor.MiddleCenter;

        title_highlight_style = new GUIStyle();
        title_highlight_style.fontSize = Mathf.RoundToInt(Screen.height * 0.05f);
        title_highlight_style.normal.textColor = new Color(1f, 1f, 1f, 1f);
        title_highlight_style.alignment = TextAnchor.MiddleCenter;

        title_rect = new Rect(0, 0, Screen.width, Mathf.RoundToInt(Screen.height * 0.2f));
        // The names and the headings share one rectangle and both use MiddleCenter, so their
        // vertical placement depends only on how many lines each string has.
        credits_rect = new Rect(0, 0, Screen.width, Mathf.RoundToInt(Screen.height * 0.98f));
        credits_t_rect = new Rect(0, 0, Screen.width, Mathf.RoundToInt(Screen.height * 0.98f));
        quit_rect = new Rect(0, Mathf.RoundToInt(Screen.height * 0.82f), Screen.width, Mathf.RoundToInt(Screen.height * 0.2f));

        // With two leading newlines this string has 18 lines against 16 in the headings. Centering
        // lifts it by one line, so each name lands one line below its heading. Changing the
        // newline counts here or in the headings breaks that alignment.
        credits_text = "\n\nJordan Example\n\n\nJordan Example\n\n\nSample Tune Studio\n\n\nsound_user_one, sound_user_two, sound_user_three, sound_user_four, sound_user_five, sound_user_six, S U\n\n\nPixel Placement (iTween)\n\n\nType Foundry One, Type Foundry Two";
        credits_t_text = "Programming\n\n\nGraphics\n\n\nMusic\n\n\nSound\n\n\nPlugins\n\n\nFonts";
    }

    void EnterButton()
    {
        //go to menu
        if(Input.GetButtonDown("Enter") || Input.GetButtonDown("Jump"))
        {
            // As on the controls screen, repeated presses inside the delay each start their own
            // load.
            StartCoroutine(LoadScene2("MainMenu"));
            menu_click_sound.Play();
        }
    }

    IEnumerator LoadScene2(string s)
    {
        yield return new WaitForSeconds(0.1f);
        SceneManager.LoadScene(s);
    }
}
