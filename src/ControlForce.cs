/*
 * Pushes the Rigidbody2D every frame along direction, scaled by Force and frame time and applied
 * at the object's own position.
 */
using UnityEngine;

public class ControlForce : MonoBehaviour
{
    public float Force;
    Rigidbody2D Rig;
    public Vector3 direction;
    // Start is called before the first frame update
    void Start()
    {
        Rig = GetComponent<Rigidbody2D>();
        Debug.Log("Control Force" + gameObject.name);
    }

    private void Update()
    {
        Rig.AddForceAtPosition(direction * Force * Time.deltaTime, transform.position);
    }
}
