/*
 * Draws a static controls screen as an immediate-mode GUI title and a "Back" label, and returns to
 * the MainMenu scene when Enter or Jump is pressed. Start computes the styles and rectangles once
 * from the screen size, so text scales with resolution. Update polls the buttons each frame and
 * OnGUI redraws the labels. The scene load is delayed by a short coroutine so the click sound
 * starts before the scene changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Controls : MonoBehaviour
{
    public GUISkin main_font;
    public AudioSource menu_click_sound;

    private GUIStyle title_style;
    private GUIStyle title_highlight_style;

    private Rect title_rect;
    private Rect quit_rect;

    // Start is called before the first frame update
    void Start()
    {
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

        GUI.Box(title_rect, "Controls", title_style);
        GUI.Box(quit_rect, "Back", title_highlight_style);
    }

    void InitGUI()
    {
        title_style = new GUIStyle();
        // Font size follows screen height, e.g. 1080 px tall gives 0.06 × 1080 = 64.8, rounded to
        // 65.
        title_style.fontSize = Mathf.RoundToInt(Screen.height * 0.06f);
        title_style.normal.textColor = new Color(0f, 0f, 0f, 0.5f);
        title_style.alignment = TextAnchor.MiddleCenter;

        title_highlight_style = new GUIStyle();
        title_highlight_style.fontSize = Mathf.RoundToInt(Screen.height * 0.05f);
        title_highlight_style.normal.textColor = new Color(1f, 1f, 1f, 1f);
        title_highlight_style.alignment = TextAnchor.MiddleCenter;

        title_rect = new Rect(0, 0, Screen.width, Mathf.RoundToInt(Screen.height * 0.2f));
        // The back label starts at 82% of the height and is 20% tall, so it runs 2% past the
        // bottom edge and its centered text sits near 92% down.
        quit_rect = new Rect(0, Mathf.RoundToInt(Screen.height * 0.82f), Screen.width, Mathf.RoundToInt(Screen.height * 0.2f));
    }

    void EnterButton()
    {
        //go to menu
        if(Input.GetButtonDown("Enter") || Input.GetButtonDown("Jump"))
        {
            // WaitForSeconds counts scaled time. A second press within the delay starts another
            // coroutine and replays the sound.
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
