/*
 * Sits on a car wheel and links it back to the owning AI. Running into WallPhai or WallTrai makes
 * the AI turn left or right. Hitting another Wheel-tagged body pushes the AI's car away along the
 * line between the two wheels, and touching a MayNghien-tagged body hits the car for 100000. The
 * colour methods fade the wheel sprite to half alpha and back. Ground contact spawns the EFXBanhxe
 * effect while the menu's bupbupbup flag is set.
 */
using System;
using UnityEngine;

public class WheelControl : MonoBehaviour
{
    public void ThaydoiAnhtraithanhphoBanhxe()
    {
        base.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0.5f);
    }

    public void TraveAnhTraiThanhpho()
    {
        base.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.name == "WallPhai")
        {
            this.AI.TurnLeft();
        }
        else if (collision.gameObject.name == "WallTrai")
        {
            this.AI.TurnRight();
        }
        if (collision.gameObject.tag == "Wheel")
        {
            // dir points from the other wheel to this one and is not normalized, so the impulse of
            // dir × 100 grows with the distance between their centres; wheels 0.5 apart give 50.
            this.dir = base.transform.position - collision.gameObject.transform.position;
            this.AI.GetComponent<Rigidbody2D>().AddForce(this.dir * 100f, ForceMode2D.Impulse);
        }
        if (collision.gameObject.tag == "MayNghien")
        {
            this.AI.GetComponent<Car>().Hit(100000f);
        }
    }

    private void OnCollisionStay2D(Collision2D collision)
    {
        if (collision.gameObject.tag == "Ground")
        {
            ContactPoint2D contactPoint2D = collision.contacts[0];
            // With bupbupbup off the contact is skipped and efxShown stays false, so the effect
            // can still appear once the flag turns on.
            if (!MenuControl.Menu.bupbupbup)
            {
                return;
            }
            // efxShown is never reset here, so the dust effect spawns only once per wheel lifetime,
            // offset 0.8 behind and below the contact and mirrored for the player.
            if (!this.efxShown)
            {
                this.efxShown = true;
                if (this.AI.GetComponent<Car>().Player)
                {
                    this.vitrisinh = new Vector3(contactPoint2D.point.x + 0.8f, contactPoint2D.point.y - 0.8f);
                    GameObject playerEfx = GameObject.Instantiate<GameObject>
                        (this.EFXBanhxe, 
                        this.vitrisinh, 
                        Quaternion.identity);
                    playerEfx.transform.localScale = new Vector3(-1f, 1f, 1f);
                    UnityEngine.Object.Destroy(playerEfx, 0.5f);
                    return;
                }
                this.vitrisinh = new Vector3(contactPoint2D.point.x - 0.8f, contactPoint2D.point.y - 0.8f);
                GameObject efx = GameObject.Instantiate<GameObject>(this.EFXBanhxe, this.vitrisinh, Quaternion.identity);
                efx.transform.localScale = new Vector3(1f, 1f, 1f);
                UnityEngine.Object.Destroy(efx, 0.5f);
            }
        }
    }

    public AI AI;
    private bool kissmyass;
    private float timeNext;
    public int Health;
    public int ID;
    public WheelControl.TypeComponent type;
    public int IDComponent;
    public GameObject EFXBanhxe;
    private bool efxShown;
    private Vector3 vitrisinh;
    private Vector3 dir;
    private float timeRate = 0.1f;

    public enum TypeComponent
    {
        Whell = 1
    }
}
