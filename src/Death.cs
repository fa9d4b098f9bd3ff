using UnityEngine;

/// <summary>
/// Empty behaviour with no logic here.
/// </summary>
public class Death : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
