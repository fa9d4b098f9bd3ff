/*
 * Component that only stores a public, serialized 2D vector value.
 */
using UnityEngine;

public class Boost : MonoBehaviour
{
    public Vector2 boost_2d;
}
