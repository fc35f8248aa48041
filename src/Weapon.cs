/*
 * Drives one car weapon or one fired bullet, with WeaponType choosing the behaviour and IDType
 * refining it. Blades and forklifts spin in Update, and blades and chainsaws hurt Car-tagged
 * bodies through triggers; chainsaws also hurt a car through its Wheel-tagged bodies. A forklift
 * makes the parent car's wheels heavy while it touches a car or wheel. After Shoot is called, a
 * canon loops CanonShoot and plays its "shot" Spine animation. On that animation's "shoot" event
 * it spawns bullets from the prefab and gives each one damage, the parent car, a layer and a
 * scale. Bullets trade health with other bullets and vanish on walls, ground or the background,
 * and Parent must be set before IgnoreCollision runs in Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
public class Weapon : MonoBehaviour
{
    /// <summary>
    /// The AudioSource is fetched here so Update and Sinhdan can use it; GetVitri repeats the same
    /// fetch on demand.
    /// </summary>
    private void Awake()
    {
        this.Audio = base.GetComponent<AudioSource>();
    }

    private void Start()
    {
        // A canon starts its idle loop and subscribes Eventcontrol to its Spine events, which is
        // the only path by which it spawns bullets.
        if (this.WeaponType == Weapon.Type.Canon)
        {
            this.anim.state.SetAnimation(0, "idle", true);
            this.anim.state.Event += this.Eventcontrol;
        }
        this.IgnoreCollision();
        // IDType picks the CanonShoot wait: 1 gives 0.3 s, 2 gives 1 s and 3 gives 1.5 s; any
        // other IDType keeps the serialized timecoro.
        if (this.IDType == 1)
        {
            this.timecoro = 0.3f;
            return;
        }
        if (this.IDType == 2)
        {
            this.timecoro = 1f;
            return;
        }
        if (this.IDType != 3)
        {
            return;
        }
        this.timecoro = 1.5f;
    }

    private void Update()
    {
        if (this.WeaponType == Weapon.Type.Blade || this.WeaponType == Weapon.Type.Forlift)
        {
            // Rotate is a speed factor in units of 60 degrees per second: at Rotate -1 a forklift
            // turns -60 degrees per second, and at -0.2 it turns -12.
            base.transform.Rotate(new Vector3(0f, 0f, this.Rotate * 60f * Time.deltaTime));
        }
        // Mute follows the global Sound.soundOff flag every frame, for every weapon type.
        if (Sound.soundOff)
        {
            this.Audio.mute = true;
            return;
        }
        this.Audio.mute = false;
    }

    public void ChangeSizeTrailRenderer()
    {
        // The width multiplier becomes 0.75 only when a TrailRenderer is assigned; without one
        // nothing changes.
        if (this.trailrenderer != null)
        {
            this.trailrenderer.widthMultiplier = 0.75f;
        }
    }

    /// <summary>
    /// Fades the weapon to half alpha. Blades fade the sprites of their first two children, and
    /// forklifts fade their own sprite and those of their first two children. Every other type
    /// fades the Spine skeleton through anim, which must then be assigned. Each sprite is set to
    /// white, so any tint is replaced.
    /// </summary>
    public void ChangeOpaCity()
    {
        if (this.WeaponType == Weapon.Type.Blade)
        {
            base.transform.GetChild(0).GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0.5f);
            base.transform.GetChild(1).GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0.5f);
            return;
        }
        if (this.WeaponType == Weapon.Type.Forlift)
        {
            base.transform.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0.5f);
            base.transform.GetChild(0).GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0.5f);
            base.transform.GetChild(1).GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0.5f);
            return;
        }
        this.anim.transform.GetComponent<SkeletonAnimation>().skeleton.a = 0.5f;
    }

    /// <summary>
    /// Restores alpha 1 on the same renderers that ChangeOpaCity fades; ChooseSlotComponent calls
    /// this on the fitted weapons after each slot tap.
    /// </summary>
    public void BeBackOpaCity()
    {
        if (this.WeaponType == Weapon.Type.Blade)
        {
            base.transform.GetChild(0).GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
            base.transform.GetChild(1).GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
            return;
        }
        if (this.WeaponType == Weapon.Type.Forlift)
        {
            base.transform.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
            base.transform.GetChild(0).GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
            base.transform.GetChild(1).GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
            return;
        }
        this.anim.transform.GetComponent<SkeletonAnimation>().skeleton.a = 1f;
    }

    /// <summary>
    /// Makes this object's Collider2D ignore every Collider2D under Parent, inactive ones included.
    /// Only colliders present at the time of the call are paired, and the call needs a non-null
    /// Parent and a Collider2D on this object.
    /// </summary>
    public void IgnoreCollision()
    {
        foreach (Collider2D collider in this.Parent.GetComponentsInChildren<Collider2D>(true))
        {
            Physics2D.IgnoreCollision(base.GetComponent<Collider2D>(), collider);
        }
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        // While a forklift touches a Car- or Wheel-tagged body, it slows to Rotate -0.2 and sets
        // the parent's wheel bodies to mass 500; OnCollisionExit2D sets -1 and mass 20.
        if (this.WeaponType == Weapon.Type.Forlift && (other.gameObject.tag == this.Car || other.gameObject.tag == this.wheel))
        {
            this.Rotate = -0.2f;
            if (this.Parent.RigBackWheel != null)
            {
                this.Parent.RigBackWheel.mass = 500f;
            }
            if (this.Parent.RigFrontWheel != null)
            {
                this.Parent.RigFrontWheel.mass = 500f;
            }
        }
        if (this.WeaponType == Weapon.Type.Bullet)
        {
            if (other.gameObject.tag == this.bullet)
            {
                GameControl.gamecontrol.CreatPartical(GameControl.gamecontrol.exploreBullet, base.transform.position, 1f, null);
                // Bullets trade health on contact: both lose the smaller HealthBullet, so the
                // handler that runs second trades nothing more, and each is destroyed once its own
                // reaches zero.
                int hit = Mathf.Min(this.HealthBullet, other.gameObject.GetComponent<Weapon>().HealthBullet);
                other.gameObject.GetComponent<Weapon>().HealthBullet -= hit;
                this.HealthBullet -= hit;
                if (this.HealthBullet <= 0)
                {
                    UnityEngine.Object.Destroy(base.gameObject);
                }
            }
            // A bullet hitting an object whose name contains "Wall" or "Ground" ends with an
            // explosion; an object named exactly "BG" removes it silently. These checks run after
            // the bullet-on-bullet trade.
            if (other.gameObject.name.Contains("Wall") || other.gameObject.name.Contains("Ground"))
            {
                GameControl.gamecontrol.CreatPartical(GameControl.gamecontrol.exploreBullet, base.transform.position, 1f, null);
                UnityEngine.Object.Destroy(base.gameObject);
            }
            if (other.gameObject.name == "BG")
            {
                UnityEngine.Object.Destroy(base.gameObject);
            }
        }
    }
        
    private void OnCollisionExit2D(Collision2D other)
    {
        if (this.WeaponType == Weapon.Type.Forlift && (other.gameObject.tag == this.Car || other.gameObject.tag == this.wheel))
        {
            this.Rotate = -1f;
            if (this.Parent.RigBackWheel != null)
            {
                this.Parent.RigBackWheel.mass = 20f;
            }
            if (this.Parent.RigFrontWheel != null)
            {
                this.Parent.RigFrontWheel.mass = 20f;
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // A blade entering a Car-tagged trigger deals its full Dame once. It also shakes the
        // camera, starts the CoroRotate spin-up and knocks the target down with an impulse of 100
        // along -y.
        if (this.WeaponType == Weapon.Type.Blade && other.gameObject.tag == this.Car)
        {
            other.transform.GetComponent<Car>().Hit(this.Dame);
            GameControl.gamecontrol.ShakeCam(1);
            base.StartCoroutine(this.CoroRotate());
            other.GetComponent<Rigidbody2D>().AddForce(new Vector3(0f, -1f, 0f) * 100f, ForceMode2D.Impulse);
        }
    }

    /// <summary>
    /// Runs only during a started match. After 0.1 s it spawns EfxChuy at EfxCuaMay, then ramps
    /// Rotate from 0.3 to 6 over 0.3 s, leaving the blade at 6 × 60 = 360 degrees per second.
    /// Nothing in this class lowers a blade's Rotate again.
    /// </summary>
    private IEnumerator CoroRotate()
    {
        if (MenuControl.isStart)
        {
            yield return new WaitForSeconds(0.1f);
            GameControl.gamecontrol.CreatPartical(GameControl.gamecontrol.EfxChuy, this.EfxCuaMay.transform.position, 1f, null);
            this.Rotate = 0.3f;
            yield return new WaitForSeconds(0.05f);
            this.Rotate = 0.9f;
            yield return new WaitForSeconds(0.05f);
            this.Rotate = 1.5f;
            yield return new WaitForSeconds(0.05f);
            this.Rotate = 2.7f;
            yield return new WaitForSeconds(0.02f);
            this.Rotate = 3f;
            yield return new WaitForSeconds(0.03f);
            this.Rotate = 3.5f;
            yield return new WaitForSeconds(0.05f);
            this.Rotate = 4f;
            yield return new WaitForSeconds(0.05f);
            this.Rotate = 6f;
        }
        yield break;
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        if (this.WeaponType == Weapon.Type.Chainsaw)
        {
            if (other.gameObject.tag == this.Car)
            {
                // Chainsaw damage is per second: Hit receives Dame × deltaTime on each physics
                // step of contact, so Dame 50 deals about 50 per second, whether the saw touches
                // the car body or a wheel.
                other.transform.GetComponent<Car>().Hit(this.Dame * Time.deltaTime);
                // IDType picks the effect. 0 shows this saw's EfxCuaMay, 1 shows the target car's
                // EFXgiatdien, and 2 starts the target's burn_idle loop once, guarded by burning.
                // The wheel path below applies the same effects without checking
                // MenuControl.isStart.
                if (this.IDType != 0)
                {
                    if (this.IDType != 1)
                    {
                        if (this.IDType == 2)
                        {
                            if (MenuControl.isStart && !this.burning)
                            {
                                this.burning = true;
                                other.transform.GetComponent<Car>().SpineXe.state.SetAnimation(0, "burn_idle", true);
                            }
                        }
                    }
                    else if (MenuControl.isStart)
                    {
                        other.transform.GetComponent<Car>().EFXgiatdien.SetActive(true);
                    }
                }
                else
                {
                    this.EfxCuaMay.SetActive(true);
                }
            }
            if (other.gameObject.tag == this.wheel)
            {
                other.transform.GetComponent<WheelControl>().AI.GetComponent<Car>().Hit(this.Dame * Time.deltaTime);
                if (this.IDType == 0)
                {
                    this.EfxCuaMay.SetActive(true);
                    return;
                }
                if (this.IDType == 1)
                {
                    other.transform.GetComponent<WheelControl>().AI.GetComponent<Car>().EFXgiatdien.SetActive(true);
                    return;
                }
                if (this.IDType != 2)
                {
                    return;
                }
                if (!this.burning)
                {
                    this.burning = true;
                    other.transform.GetComponent<WheelControl>().AI.GetComponent<Car>().SpineXe.state.SetAnimation(0, "burn_idle", true);
                }
            }
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        // Only leaving a Car-tagged body undoes the effect. IDType 0 hides EfxCuaMay, 1 hides the
        // target's EFXgiatdien, and 2 clears burning and returns the target to idle; leaving a
        // wheel undoes nothing.
        if (this.WeaponType == Weapon.Type.Chainsaw && other.gameObject.tag == this.Car)
        {
            if (this.IDType == 0)
            {
                this.EfxCuaMay.SetActive(false);
                return;
            }
            if (this.IDType == 1)
            {
                other.transform.GetComponent<Car>().EFXgiatdien.SetActive(false);
                return;
            }
            if (this.IDType != 2)
            {
                return;
            }
            this.burning = false;
            other.transform.GetComponent<Car>().SpineXe.state.SetAnimation(0, "idle", true);
        }
    }

    /// <summary>
    /// Each call starts its own self-restarting CanonShoot loop, so calling Shoot twice runs two
    /// loops; the loops end only when the object is disabled or destroyed.
    /// </summary>
    public void Shoot()
    {
        base.StartCoroutine(this.CanonShoot());
    }

    private IEnumerator CanonShoot()
    {
        // Each cycle waits timecoro. During a started match it then plays "shot", at once for
        // IDType 1 and after another 0.3 s for 2 and 3. A cycle for IDType 2 therefore lasts 1 +
        // 0.3 = 1.3 s, and one for IDType 3 lasts 1.8 s.
        yield return new WaitForSeconds(this.timecoro);
        if (MenuControl.isStart)
        {
            if (this.IDType != 1)
            {
                if (this.IDType != 2)
                {
                    if (this.IDType == 3)
                    {
                        yield return new WaitForSeconds(0.3f);
                        this.anim.state.SetAnimation(0, "shot", false);
                    }
                }
                else
                {
                    yield return new WaitForSeconds(0.3f);
                    this.anim.state.SetAnimation(0, "shot", false);
                }
            }
            else
            {
                this.anim.state.SetAnimation(0, "shot", false);
            }
        }
        base.StartCoroutine(this.CanonShoot());
        yield break;
    }

    /// <summary>
    /// Bullets spawn on the animation's "shoot" event. IDType 1 fires one bullet at Dame / 10, 2
    /// fires one at full Dame, and 3 fires three from muzzles 0 to 2 at Dame / 3 each. With Dame 30
    /// that gives 3, 30, or three bullets of 10.
    /// </summary>
    private void Eventcontrol(Spine.TrackEntry state, Spine.Event e)
    {
        if (e.Data.name == "shoot")
        {
            if (this.IDType == 1)
            {
                this.Sinhdan(0, this.Dame / 10f);
                return;
            }
            if (this.IDType == 2)
            {
                this.Sinhdan(0, this.Dame);
                return;
            }
            if (this.IDType != 3)
            {
                return;
            }
            for (int i = 0; i < 3; i++)
            {
                this.Sinhdan(i, this.Dame / 3f);
            }
        }
    }

    /// <summary>
    /// Plays the shot sound and spawns a bullet at Vitriban[i]. The bullet is pushed along the
    /// direction from Vitriban2[i] to Vitriban[i], with a random -0.045 to 0.02 added to y before
    /// normalizing.
    /// </summary>
    private void Sinhdan(int i, float dame)
    {
        this.Audio.clip = this.AudioWeapon;
        this.Audio.Play();
        GameObject newBullet = UnityEngine.Object.Instantiate<GameObject>(this.PrefabBullet, this.Vitriban[i].position, Quaternion.identity);
        // A prefab whose HealthBullet is above 1 is launched with force 200; any other gets only
        // 0.2.
        if (newBullet.GetComponent<Weapon>().HealthBullet > 1)
        {
            newBullet.GetComponent<Rigidbody2D>().AddForce(new Vector3(this.Vitriban[i].position.x - this.Vitriban2[i].position.x, this.Vitriban[i].position.y - this.Vitriban2[i].position.y + UnityEngine.Random.Range(-0.045f, 0.02f), 0f).normalized * 200f);
        }
        else
        {
            newBullet.GetComponent<Rigidbody2D>().AddForce(new Vector3(this.Vitriban[i].position.x - this.Vitriban2[i].position.x, this.Vitriban[i].position.y - this.Vitriban2[i].position.y + UnityEngine.Random.Range(-0.045f, 0.02f), 0f).normalized * 0.2f);
        }
        // The bullet takes the split damage and Parent before its IgnoreCollision call, which
        // needs Parent. It copies the car's rotation, is destroyed within 1.5 s, and stores its
        // muzzle index as its IDType.
        newBullet.GetComponent<Weapon>().Dame = dame;
        newBullet.GetComponent<Weapon>().Parent = this.Parent;
        newBullet.GetComponent<Weapon>().IgnoreCollision();
        newBullet.transform.eulerAngles = this.Parent.transform.eulerAngles;
        newBullet.GetComponent<Weapon>().IDType = i;
        UnityEngine.Object.Destroy(newBullet, 1.5f);
        // Player bullets go to layer 10 and all others to 13. Non-player bullets get a negative x
        // scale so they face the other way, and a bullet from muzzle 0 is drawn at 0.5 rather than
        // 0.4.
        if (this.Parent.GetComponent<Car>().Player)
        {
            newBullet.layer = 10;
        }
        else
        {
            newBullet.layer = 13;
        }
        if (!this.Parent.GetComponent<Car>().Player)
        {
            if (newBullet.GetComponent<Weapon>().IDType == 0)
            {
                newBullet.transform.localScale = new Vector3(-0.5f, 0.5f, 1f);
                int num = UnityEngine.Random.Range(150, 255);
                return;
            }
            newBullet.transform.localScale = new Vector3(-0.4f, 0.4f, 1f);
            return;
        }
        else
        {
            if (newBullet.GetComponent<Weapon>().IDType == 0)
            {
                newBullet.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
                int num2 = UnityEngine.Random.Range(150, 255);
                return;
            }
            newBullet.transform.localScale = new Vector3(0.4f, 0.4f, 1f);
            return;
        }
    }

    public void GetVitri()
    {
        this.Audio = base.GetComponent<AudioSource>();
    }
    public float Rotate;
    public Weapon.Type WeaponType;
    public float Dame;
    public int Energy;
    public int Health;
    public GameObject PrefabBullet;
    public Transform[] Vitriban;
    public Transform[] Vitriban2;
    public SkeletonAnimation anim;
    public GameObject EfxCuaMay;
    public Car Parent;
    /// <summary>
    /// For a canon this is its fire pattern 1 to 3, for a chainsaw its effect 0 to 2, and for a
    /// bullet the muzzle index that Sinhdan assigned.
    /// </summary>
    public int IDType;
    public TrailRenderer trailrenderer;
    /// <summary>
    /// Seconds that CanonShoot waits at the start of each cycle; Start sets it from IDType.
    /// </summary>
    public float timecoro;
    public int IDChooseWeapon;

    [SpineEvent("", "", true, false)]
    public string Event;
    public AudioSource Audio;
    public AudioClip AudioWeapon;

    /// <summary>
    /// Durability spent in bullet-on-bullet hits; a value above 1 also selects the strong launch
    /// force in Sinhdan.
    /// </summary>
    [Header("HealthBullet")]
    public int HealthBullet;
    private int force;
    /// <summary>
    /// Stops the burn animation from restarting on every physics step; it is cleared only when the
    /// saw leaves a Car-tagged body.
    /// </summary>
    private bool burning;
    private string Car = "Car";
    private string bullet = "Bullet";
    private string wheel = "Wheel";

    /// <summary>
    /// Starts at 1, so a weapon left at 0 matches no behaviour branch, while the opacity methods
    /// treat it like Canon and use the Spine skeleton.
    /// </summary>
    public enum Type
    {
        Blade = 1,
        Forlift,
        Chainsaw,
        Canon,
        Bullet
    }
}
