/*
 * Gives this part a single impulse along a random entry of Dir, scaled by a random whole number
 * from 5 to 14.
 */
using UnityEngine;

public class CarPart : MonoBehaviour
{
    Rigidbody2D Rig;
    Vector3 dir;
    public Vector3[] Dir;


    void Start()
    {
    }

    public void AddForce()
    {
        Rig = GetComponent<Rigidbody2D>();
        dir = Dir[Random.Range(0, Dir.Length)];
        Rig.AddForce(dir * Random.Range(5, 15), ForceMode2D.Impulse);
    }
}
