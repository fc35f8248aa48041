/*
 * Drives a 2D car's wheel motors and reacts to its collisions. Hitting either named wall spins the
 * wheels the other way, a bullet hit damages the car through Car.Hit, spawns an explosion effect,
 * destroys the bullet and may knock the car back, and touching an object tagged MayNghien deals
 * damage equal to current health. Every speed change writes the shared motor field and copies it
 * into each child WheelJoint2D.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AI : MonoBehaviour
{
    /// <summary>
    /// JointMotor2D is a struct, so assigning it to a joint copies it; this field is only a
    /// template, and later edits reach no joint until it is assigned again.
    /// </summary>
    private JointMotor2D motor;
    string bullet = "Bullet";
    /// <summary>
    /// TurnLeft and TurnRight differ only in the sign of the speed, so each reverses the other.
    /// </summary>
    public void TurnLeft()
    {
        WheelJoint2D[] whelljoint = GetComponentsInChildren<WheelJoint2D>();
        for (int i = 0; i < whelljoint.Length; i++)
        {
            motor.motorSpeed = 400;
            motor.maxMotorTorque = 10000;
            whelljoint[i].motor = motor;
        }
    }
    public void TurnRight()
    {
        WheelJoint2D[] whelljoint = GetComponentsInChildren<WheelJoint2D>();
        for (int i = 0; i < whelljoint.Length; i++)
        {
            motor.motorSpeed = -400;
            motor.maxMotorTorque = 10000;
            whelljoint[i].motor = motor;
        }
    }
    public void BreakJoint()
    {
        WheelJoint2D[] whelljoint = GetComponentsInChildren<WheelJoint2D>();
        for (int i = 0; i < whelljoint.Length; i++)
        {

            // A disabled joint no longer holds its wheel, so the wheel comes off the car.
            whelljoint[i].enabled = false;
        }
    }

    public void ChangeSpeedStartGame(float speed, float speed1, float speed2)
    {
        WheelJoint2D[] whelljoint = GetComponentsInChildren<WheelJoint2D>();

        for (int i = 0; i < whelljoint.Length; i++)
        {
            motor.motorSpeed = speed;
            motor.maxMotorTorque = 10000;
            whelljoint[i].motor = motor;
        }
        // Timeline: speed at once, speed1 after 0.3 seconds, speed2 at 0.8 seconds.
        StartCoroutine(ChangeSpeed(speed1, speed2));
    }
    IEnumerator ChangeSpeed(float speed1, float speed2)
    {
        yield return new WaitForSeconds(0.3f);
        WheelJoint2D[] whelljoint = GetComponentsInChildren<WheelJoint2D>();
        for (int i = 0; i < whelljoint.Length; i++)
        {
            motor.motorSpeed = speed1;
            motor.maxMotorTorque = 10000;
            whelljoint[i].motor = motor;
        }
        // Every wheel gets speed1 together, then speed2 together half a second later.
        yield return new WaitForSeconds(0.5f);
        for (int i = 0; i < whelljoint.Length; i++)
        {
            motor.motorSpeed = speed2;
            motor.maxMotorTorque = 10000;
            whelljoint[i].motor = motor;
        }
    }
    public void PushBack(Transform tranform1, Transform tranform2,int force)
    {
        // The vector is not normalized, so the impulse grows with distance: two units apart with
        // force 50 gives an impulse of magnitude 100.
        Vector3 vt = tranform1.position - tranform2.position;
        GetComponent<Rigidbody2D>().AddForce(vt * force, ForceMode2D.Impulse);
    }
    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Walls are matched by object name and bullets by tag; this chain acts on at most one of
        // them.
        if(collision.gameObject.name == "WallPhai")
        {
            TurnLeft();
        }
        else  if (collision.gameObject.name == "WallTrai")
        {
            TurnRight();
        }
        else   if (collision.gameObject.tag == bullet)
        {
            GetComponent<Car>().Hit(collision.gameObject.GetComponent<Weapon>().Dame);
            if (collision.gameObject.GetComponent<Weapon>().HealthBullet == 1)
            {
                GameControl.gamecontrol.CreatPartical(GameControl.gamecontrol.exploreGattlingGun, collision.transform.position, 1, null);
            } else
            {
                GameControl.gamecontrol.CreatPartical(GameControl.gamecontrol.exploreBullet, collision.transform.position, 1, null);
            }
            // Destroy takes effect at the end of the frame, so the Weapon read in the switch below
            // is still there.
            Destroy(collision.gameObject);
            // Type 0 pushes with zero force; other values outside 0 to 2 get no push or shake.
            switch (collision.gameObject.GetComponent<Weapon>().IDType)
            {
                case 0:
                    PushBack(transform, collision.transform, 0);
                    break;
                case 1:
                    PushBack(transform,collision.transform,50);
                    GameControl.gamecontrol.ShakeCam(2);
                    break;
                case 2:
                    PushBack(transform, collision.transform, 50);
                    GameControl.gamecontrol.ShakeCam(2);
                    break;
            }
            
        }
        // A separate if, so this is checked even after a wall or bullet branch ran.
        if (collision.gameObject.tag == "MayNghien")
        {
            GetComponent<Car>().Hit(GetComponent<Car>().CurrentHealth);
        }
    }
}
