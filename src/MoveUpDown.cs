/*
 * Moves the object back and forth along a straight line between its starting position and a target
 * point, at constant speed through iTween. Start fixes both end points, moves the object part way
 * along the path, and picks which way it heads first. After that, Forth and Back call each other
 * through iTween's oncomplete callback, so the movement loops for as long as the object exists.
 */
using UnityEngine;

public class MoveUpDown : MonoBehaviour
{
    public Vector2 offset_2d;
    public Vector2 to_2d;
    private Vector2 from_2d;
    public float speed;
    public float offset; // 0 -> 0.5 -> 1

    private void Start()
    {
        // Start and End
        from_2d = new Vector2(transform.position.x, transform.position.y);
        // Only a positive component counts, so an offset of (-3, 0) takes the else branch and is
        // replaced by a value derived from to_2d.
        if (offset_2d.x > 0 || offset_2d.y > 0)
        {
            to_2d = new Vector2(from_2d.x+offset_2d.x, from_2d.y+offset_2d.y);
        }
        // From - To
        else
        {
            offset_2d = new Vector2(to_2d.x-transform.position.x, to_2d.y-transform.position.y);
        }

        // Start
        if (offset < 0.5f)
        {
            // offset maps to a fraction of the path, so 0.25 becomes 0.5 (halfway, heading out)
            // and 0.75 becomes 1 - 0.5 = 0.5 (halfway, heading back), while 0.5 itself gives 1 (at
            // to_2d, heading back).
            offset *= 2;

            // From
            transform.position = transform.position +
                                 new Vector3(offset_2d.x*offset, offset_2d.y*offset, 0);
            Forth();
        }
        // Reverse
        else
        {
            offset = 1 - ((offset - 0.5f)*2);

            // To
            transform.position = transform.position + 
                                 new Vector3(offset_2d.x*offset, offset_2d.y*offset, 0);
            Back();
        }
    }

    private void Forth()
    {
        iTween.MoveTo(gameObject, iTween.Hash(
            "speed", speed,
            "x", to_2d.x,
            "y", to_2d.y,
            "easetype", "linear",
            "oncomplete", "Back"
        ));
    }

    private void Back()
    {
        iTween.MoveTo(gameObject, iTween.Hash(
            "speed", speed,
            "x", from_2d.x,
            "y", from_2d.y,
            "easetype", "linear",
            "oncomplete", "Forth"
        ));
    }
}
