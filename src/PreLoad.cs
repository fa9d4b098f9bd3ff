/*
 * Runs once at launch to seed PlayerPrefs with default progress and settings, then hides the
 * cursor and loads the main menu. A missing zones_unlocked key marks a first run, so on later
 * launches nothing is overwritten and the gamepad flag is not detected again.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PreLoad : MonoBehaviour
{
    private void Start()
    {
        if (!PlayerPrefs.HasKey("zones_unlocked"))
        {
            PlayerPrefs.SetInt("zones_unlocked", 1);
            // Zones 1 to 4 each get a completion count, which Player.GameWon increments and
            // compares against 5.
            for (int i = 1; i <= 4; i++)
            {
                PlayerPrefs.SetInt(i+"_completed", 0);
            }
            PlayerPrefs.SetInt("total_completed", 0);
            PlayerPrefs.SetInt("last_zone_played", 1);
            PlayerPrefs.SetInt("last_level_played", 1);
            PlayerPrefs.SetFloat("music_volume", 0.75f);
            PlayerPrefs.SetFloat("sound_volume", 1);
            PlayerPrefs.SetFloat("screen_shake", 1);
            PlayerPrefs.SetFloat("force_feedback", 1);

            // The gamepad flag reflects only the joysticks connected on first run.
            if (Input.GetJoystickNames().Length > 0)
            {
                PlayerPrefs.SetInt("gamepad", 1);
            }
            else
            {
                PlayerPrefs.SetInt("gamepad", 0);
            }
        }

        Cursor.visible = false;
        SceneManager.LoadScene("MainMenu");
    }
}
