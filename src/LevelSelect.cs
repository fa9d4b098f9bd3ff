/*
 * Level-select screen that shows ten level boxes for one zone at a time. Horizontal input moves
 * the focus through levels 1 to 10 and vertical input moves through zones 1 to zones_unlocked,
 * both wrapping, and Enter or Jump loads the scene named "zone-level". Start reads progress from
 * PlayerPrefs and picks the starting zone. UpdateZone recolors the boxes from the per-zone color
 * arrays, toggles record markers and rebuilds the stats text that OnGUI draws. Held input repeats
 * through countdown timers that run in unscaled time.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelSelect : MonoBehaviour
{
    public Color[] colors_1;
    public Color[] colors_2;

    /// <summary>
    /// Zone and focus are 1-based and are used as zone - 1 into both color arrays and focus - 1
    /// into boxes.
    /// </summary>
    private int zone = 1;
    private int focus = 1;
    private int total_deaths;
    private int last_zone_played;
    private int last_level_played;
    private int zones_unlocked;
    private int total_completed;
    private int levels_completed;

    private float vertical_numb;
    /// <summary>
    /// Repeat delay in seconds. While a countdown is above zero, a held direction does not move
    /// again.
    /// </summary>
    private float vertical_numb_t = 0.2f;
    private float prev_vertical;
    private float vertical_axis;
    private float horizontal_numb;
    private float horizontal_numb_t = 0.2f;
    private float prev_horizontal;
    private float horizontal_axis;

    public GUISkin main_font;
    public GameObject background;
    public GameObject[] boxes;

    private GUIStyle stats_style;
    private GUIStyle title_style;

    private Rect stats_rect;
    private Rect title_rect;

    private string stats_text;
    private string title_text;

    // Start is called before the first frame update
    void Start()
    {
        zones_unlocked = PlayerPrefs.GetInt("zones_unlocked");
        total_completed = PlayerPrefs.GetInt("total_completed");
        // The property reads the current zone, which is still 1 here, so UpdateZone reads it again
        // once the zone is chosen.
        levels_completed = zone_completed;
        last_zone_played = PlayerPrefs.GetInt("last_zone_played");
        last_level_played = PlayerPrefs.GetInt("last_level_played");
        total_deaths = PlayerPrefs.GetInt("total_deaths");

        // A missing key reads as 0, so with no saved zone the screen opens on the highest unlocked
        // zone with focus 1.
        if(last_zone_played == 0)
        {
            zone = zones_unlocked;
        }
        else
        {
            zone = last_zone_played;
            focus = last_level_played;
        }

        InitGUI();
        UpdateZone();
    }

    // Update is called once per frame
    void Update()
    {
        Timers();
        Controls();
    }

    void OnGUI()
    {
        GUI.skin = main_font;

        GUI1();
    }

    void Controls()
    {
        horizontal_axis = Input.GetAxisRaw("Horizontal");
        vertical_axis = Input.GetAxisRaw("Vertical");

        // Flipping direction without passing through zero clears the countdown, so the new
        // direction acts on that same frame.
        if(prev_vertical > 0 && vertical_axis < 0 || prev_vertical < 0 && vertical_axis > 0)
        {
            vertical_numb = 0f;
        }
        if(prev_horizontal > 0 && horizontal_axis < 0 || prev_horizontal < 0 && horizontal_axis > 0)
        {
            horizontal_numb = 0f;
        }

        // Holding right moves focus once, then Timers counts 0.2 s down to zero before the next
        // move, so a held stick steps about five times per second.
        if(horizontal_axis > 0 && horizontal_numb == 0)
        {
            horizontal_numb = horizontal_numb_t;
            focus = ChangeFocus(focus, 1, 10);
            UpdateHover();
        }
        else if (horizontal_axis < 0 && horizontal_numb == 0)
        {
            horizontal_numb = horizontal_numb_t;
            focus = ChangeFocus(focus, -1, 10);
            UpdateHover();
        }
        else if(horizontal_axis == 0f)
        {
            horizontal_numb = 0f;
        }

        // Positive vertical input moves to the lower zone number and negative input moves to the
        // higher one.
        if (vertical_axis > 0 && vertical_numb == 0)
        {
            vertical_numb = vertical_numb_t;
            zone = ChangeFocus(zone, -1, zones_unlocked);
            UpdateZone();
        }
        else if (vertical_axis < 0 && vertical_numb == 0)
        {
            vertical_numb = vertical_numb_t;
            zone = ChangeFocus(zone, 1, zones_unlocked);
            UpdateZone();
        }
        else if(vertical_axis == 0)
        {
            vertical_numb = 0f;
        }

        if(Input.GetButtonDown("Enter") || Input.GetButtonDown("Jump"))
        {
            SceneManager.LoadScene(zone + "-" + focus);
        }

        if(Input.GetButtonDown("Pause"))
        {
            SceneManager.LoadScene("MainMenu");
        }

        // The previous axis values are kept for the reversal check on the next frame.
        prev_horizontal = horizontal_axis;
        prev_vertical = vertical_axis;
    }

    void Timers()
    {
        // Unscaled time keeps the repeat timing working even when Time.timeScale is 0.
        horizontal_numb = Mathf.Max(0, horizontal_numb - Time.unscaledDeltaTime);
        vertical_numb = Mathf.Max(0, vertical_numb - Time.unscaledDeltaTime);
    }

    /// <summary>
    /// Only colors change here. Every box gets the zone color, then the focused box is set to
    /// white. The two renderers per box are taken in GetComponentsInChildren order.
    /// </summary>
    void UpdateHover()
    {
        //change opacity on all, loop through
        for (int i = 1; i <= 10; i++)
        {
            boxes[i - 1].GetComponentsInChildren<SpriteRenderer>()[0].color = colors_1[zone - 1];
            boxes[i - 1].GetComponentsInChildren<SpriteRenderer>()[1].color = colors_1[zone - 1];
        }

        boxes[focus - 1].GetComponentsInChildren<SpriteRenderer>()[0].color = Color.white;
        boxes[focus - 1].GetComponentsInChildren<SpriteRenderer>()[1].color = Color.white;
    }

    void UpdateZone()
    {
        background.GetComponent<SpriteRenderer>().color = colors_2[zone - 1];

        for (int i = 1; i <= 10; i++)
        {
            boxes[i - 1].GetComponentsInChildren<SpriteRenderer>()[0].color = colors_1[zone - 1];
            boxes[i - 1].GetComponentsInChildren<SpriteRenderer>()[1].color = colors_1[zone - 1];

            // The second renderer shows only when a record key exists for that level, e.g. zone 3,
            // box 4 checks "3-4_record".
            if(PlayerPrefs.HasKey(zone + "-" + i + "_record"))
            {
                boxes[i - 1].GetComponentsInChildren<SpriteRenderer>()[1].enabled = true;
            }
            else
            {
                boxes[i - 1].GetComponentsInChildren<SpriteRenderer>()[1].enabled = false;
            }
        }
        boxes[focus - 1].GetComponentsInChildren<SpriteRenderer>()[0].color = Color.white;
        boxes[focus - 1].GetComponentsInChildren<SpriteRenderer>()[1].color = Color.white;

        // Read again here because the property depends on the zone that was just changed.
        levels_completed = zone_completed;

        // The denominators 40 and 10 are fixed in the text and are not taken from any saved value.
        stats_text = "Game Completion:   " + total_completed + " / 40";
        stats_text += "\n\nZone " + zone + " Completion:    " + levels_completed + " / 10";
        stats_text += "\n\nDeaths: " + total_deaths;

        title_text = "Zone " + zone;
    }

    /// <summary>
    /// Steps i by x and wraps within 1..max, with only the sign of x deciding the wrap. For
    /// example, (4, 1, 10) gives 5, (10, 1, 10) gives 1 and (1, -1, 10) gives 10.
    /// </summary>
    int ChangeFocus(int i, int x, int max)
    {
        int j = 0;

        if(x > 0)
        {
            if(i < max)
            {
                j = i + x;
            }
            else
            {
                j = 1;
            }
        }
        else
        {
            if(i > 1)
            {
                j = i + x;
            }
            else
            {
                j = max;
            }
        }
        return j;
    }

    void InitGUI()
    {
        stats_style = new GUIStyle();
        stats_style.normal.textColor = new Color(1f, 1f, 1f, 1f);
        stats_style.fontSize = Mathf.RoundToInt(Screen.height * 0.03f);
        stats_style.alignment = TextAnchor.UpperRight;

        title_style = new GUIStyle();
        title_style.normal.textColor = new Color(1f, 1f, 1f, 1f);
        title_style.fontSize = Mathf.RoundToInt(Screen.height * 0.06f);
        title_style.alignment = TextAnchor.MiddleCenter;

        // On a 1920×1080 screen this gives y 43.2, width 1876.8 and height 216, so the
        // right-aligned text sits 43.2 px in from the right edge.
        stats_rect = new Rect(0, Screen.height * 0.04f, Screen.width - (Screen.height * 0.04f), Screen.height * 0.2f);
        title_rect = new Rect(0, 0, Screen.width, Screen.height * 0.36f);
    }

    void GUI1()
    {
        GUI.Box(stats_rect, stats_text, stats_style);
        GUI.Box(title_rect, title_text, title_style);
    }

    /// <summary>
    /// Reads the saved count for the current zone, e.g. "2_completed" for zone 2. It is 0 when the
    /// key is absent.
    /// </summary>
    int zone_completed
    {
        get
        {
            return PlayerPrefs.GetInt(zone + "_completed");
        }
    }
}
