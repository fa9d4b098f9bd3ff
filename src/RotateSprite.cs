using UnityEngine;

public class RotateSprite : MonoBehaviour
{
    public float rpm;
    private float speed;

    private void Start()
    {
        // One revolution per minute is 360 degrees per 60 seconds, which is 6 degrees per second.
        speed = rpm*6; // Deg per second
    }

    private void Update()
    {
        // Rotate about the z axis
        transform.Rotate(new Vector3(0, 0, -speed*Time.deltaTime));
    }
}
