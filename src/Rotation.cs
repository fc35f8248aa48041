/*
 * Turns the object Direction degrees about z each frame, so its speed follows frame rate.
 */
using UnityEngine;

public class Rotation : MonoBehaviour
{
    public float Direction;
    void Start()
    {

    }

    void Update()
    {
        transform.Rotate(0f, 0f, Direction);
    }
}
