/*
 * Resets world rotation to zero every frame, undoing any rotation inherited from a parent.
 */
using UnityEngine;

public class KeepAtRotation : MonoBehaviour
{
    void Update()
    {
        transform.eulerAngles = Vector3.zero;
    }
}
