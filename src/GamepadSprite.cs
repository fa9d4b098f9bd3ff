using UnityEngine;

public class GamepadSprite : MonoBehaviour
{
    public SpriteRenderer sr;
    public Sprite gamepad_sprite;

    // Start is called before the first frame update
    void Start()
    {
        // The default art stays unless "gamepad" is exactly 1.
        if(PlayerPrefs.GetInt("gamepad") == 1)
        {
            sr.sprite = gamepad_sprite;
        }
    }
}
