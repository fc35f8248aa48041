/*
 * Builds and runs one fighting car in a 2D match: either the player's car, assembled from saved
 * choices, or an opponent, assembled from level data and random picks. Start calls RandomAI, which
 * sends opponents through SetupAI (or rebuilds the last opponent from PlayerPrefs when
 * DontDestroy.dontdestroy.Revival is set) and the player through SetupCar. Both paths end in
 * TotalDame, which sums the active parts into Dame, Health and energy. Hit lowers CurrentHealth,
 * throws off parts at half health and, at zero, freezes every car and starts CoroShowPanel to show
 * the win or lose panel and update the level and win-streak counters. State is shared through
 * PlayerPrefs keys and the static GameControl.gamecontrol and MenuControl.Menu objects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using Spine.Unity;
public class Car : MonoBehaviour
{
    /// <summary>
    /// Maximum health, recomputed by TotalDame as wheel, body and weapon health added together; it
    /// is the divisor for every health-bar fill and threshold in Hit.
    /// </summary>
    public float Health ;
    /// <summary>
    /// Set equal to Health after setup; Hit lowers it and clamps it at zero.
    /// </summary>
    public float CurrentHealth ;
    /// <summary>
    /// Total damage. For opponents SetupAI first loads it from level data, but TotalDame later
    /// overwrites it with Dame1 + Dame2.
    /// </summary>
    public int Dame;


    /// <summary>
    /// Per-slot damage copied from the active weapons, or zeroed when a slot is empty.
    /// </summary>
    public int Dame1 ;
    public int Dame2 ;

    /// <summary>
    /// Health of the front (1) and back (2) wheel, copied from their WheelControl by TotalDame.
    /// </summary>
    public int Health1;
    public int Health2;

    public int HealthWeapon1;
    public int HealthWeapon2;

    /// <summary>
    /// Body health. For the player it is read from the key "HealthWeapon" + type + IDComponent; the
    /// enum adds its name, so type Car with IDComponent 2 gives "HealthWeaponCar2".
    /// </summary>
    public int HealthXe;
    /// <summary>
    /// Energy is the capacity. TotalEnergy is the sum of both weapons' energy, and for the player
    /// RemainedEnergy = Energy - TotalEnergy.
    /// </summary>
    public int Energy;
    public int Energy1;
    public int Energy2;
    public int RemainedEnergy;
    public int TotalEnergy;
    /// <summary>
    /// Its fillAmount is always set to CurrentHealth / Health, so a full bar is 1.
    /// </summary>
    public UI2DSprite HealthBar;
    public TypeComponent type;
    public int IDComponent;
    /// <summary>
    /// Bodies of the active wheels, or null when a slot is empty. The first WheelJoint2D on this
    /// object is connected to the front wheel and the second to the back wheel.
    /// </summary>
    public Rigidbody2D RigBackWheel;
    public Rigidbody2D RigFrontWheel;
    public GameObject CurrentWeapon1, CurrentWeapon2;
    /// <summary>
    /// Only the name of this enum goes into PlayerPrefs keys, through string concatenation.
    /// </summary>
    public enum TypeComponent
    {
        Car = 1,
    }
    /// <summary>
    /// One child object per weapon choice, of which at most one per array is active. SetupAI uses
    /// indexes 0 to 8, and SetupCar uses the saved value minus one.
    /// </summary>
    public GameObject[] Weapon1;
    public GameObject[] Weapon2;
    /// <summary>
    /// SetupAI uses wheel indexes 0 to 2.
    /// </summary>
    public GameObject[] FrontWheel;
    public GameObject[] BackWheel;
    /// <summary>
    /// Slot objects carrying ChooseSlotComponent; index 0 is the first weapon or front wheel, and
    /// index 1 is the second weapon or back wheel.
    /// </summary>
    public GameObject[] SlotAtk;
    public GameObject[] SlotWhell;
    /// <summary>
    /// Chooses the setup path in RandomAI and which health label Hit updates.
    /// </summary>
    public bool Player;
    public int IDCar;
    public SkeletonAnimation[] Smoke;
    public GameObject EFXgiatdien;
    public GameObject EFXSao;
    /// <summary>
    /// Part is thrown off when the car is destroyed; PartVun is thrown off once at half health.
    /// </summary>
    public CarPart[] Part;
    public CarPart[] PartVun;
    public CatControl Cat;
    public JSONNode usingdataEnemy;

    public AudioSource Audio;
    public AudioClip carcrash;
    public AudioClip truck;
    public SkeletonAnimation SpineXe;
    /// <summary>
    /// Becomes true the first time health falls to half, so PartVun is thrown and the crash sound
    /// played only once.
    /// </summary>
    bool Break;
    void Start()
    {
        RandomAI(); 
    }

    /// <summary>
    /// Builds an opponent from the Resources text asset "DataEnemy", whose "Data" array holds
    /// objects with "id", "Health" and "Dame". It then equips weapons and wheels at random and
    /// saves each choice under an "...AI" key, using 10 for an empty slot, so RandomAI can rebuild
    /// the same opponent on revival.
    /// </summary>
    void SetupAI()
    {
        TextAsset itemsData = Resources.Load("DataEnemy", typeof(TextAsset)) as TextAsset;
        string jsonString = itemsData.text;

        if (!string.IsNullOrEmpty(jsonString))
        {
            usingdataEnemy = JSON.Parse(jsonString);
        }
        JSONArray itemslist = usingdataEnemy["Data"].AsArray;

        // Up to level 98 only the row whose id equals indexGamePlay sets HealthXe and Dame. Above
        // 98 the else branch runs once per row and overwrites the values each time, so the last
        // roll is kept. With lastHealthAI 1000, HealthXe becomes 1065 to 1085, and Dame becomes
        // lastDameAI plus 18 to 22.
        foreach (JSONNode data in itemslist)
        {
            if(GameControl.gamecontrol.indexGamePlay <= 98)
            {
                if (GameControl.gamecontrol.indexGamePlay == data["id"].AsInt)
                {
                    HealthXe = data["Health"].AsInt;
                    Dame = data["Dame"].AsInt;
                }
            }
            else
            {
                HealthXe = PlayerPrefs.GetInt("lastHealthAI") + UnityEngine.Random.Range(65, 86);
                Dame = PlayerPrefs.GetInt("lastDameAI") + UnityEngine.Random.Range(18, 23) ;
            }
        }
        // Saved so the revival path in RandomAI can restore the body health.
        PlayerPrefs.SetInt("HealthXeAI", HealthXe);

        // The integer Range excludes its maximum, so this gives 0 to 9: values 0 to 8 equip that
        // weapon, and 9 (a one-in-ten chance) leaves slot one empty.
        int idWeapon1 = UnityEngine.Random.Range(0,10);
        foreach(GameObject weapon1 in Weapon1)
        {
            weapon1.SetActive(false);
        }
        if(idWeapon1<=8)
        {
            Weapon1[idWeapon1].SetActive(true);
            CurrentWeapon1 = Weapon1[idWeapon1];
            // Below level 50 the one weapon carries the full level damage. From 50 on it gets a
            // random value from 50 up to Dame - 51; for example, Dame 300 gives 50 to 249. The
            // rest goes to the second weapon below.
            if (GameControl.gamecontrol.indexGamePlay < 50)
            {
                CurrentWeapon1.GetComponent<Weapon>().Dame = Dame;
            }
            else
            {
                CurrentWeapon1.GetComponent<Weapon>().Dame = UnityEngine.Random.Range(50, Dame - 50);
            }
            // Cannons start firing at once, while a Forlift weapon's damage is set to 0.
            if (CurrentWeapon1.GetComponent<Weapon>().WeaponType == Weapon.Type.Canon)
            {
                CurrentWeapon1.GetComponent<Weapon>().Shoot();
            }else if(CurrentWeapon1.GetComponent<Weapon>().WeaponType == Weapon.Type.Forlift)
            {
                CurrentWeapon1.GetComponent<Weapon>().Dame = 0 ;
            }
            Dame1 = (int)CurrentWeapon1.GetComponent<Weapon>().Dame;

            PlayerPrefs.SetInt("IDWeapon1AI", idWeapon1);
            PlayerPrefs.SetInt("DameWeapon1AI", (int)CurrentWeapon1.GetComponent<Weapon>().Dame);

            // This gives 0 to 19, so 5 has a one-in-twenty chance. It fits Weapon2[5] with the
            // damage already set on that weapon.
            int roll = UnityEngine.Random.Range(0,20);
            if(roll == 5)
            {
                Weapon2[5].SetActive(true);
                CurrentWeapon2 = Weapon2[5];

                PlayerPrefs.SetInt("IDWeapon2AI", 5);
                PlayerPrefs.SetInt("DameWeapon2AI", (int)CurrentWeapon2.GetComponent<Weapon>().Dame);
            }else
            {
                PlayerPrefs.SetInt("IDWeapon2AI", 10);
            }
        }else
        {
            // With no first weapon, the second slot is also recorded as empty.
            Dame1 = 0;
            CurrentWeapon1 = null;
            PlayerPrefs.SetInt("IDWeapon1AI", 10);
            PlayerPrefs.SetInt("DameWeapon1AI", 0);
            PlayerPrefs.SetInt("IDWeapon2AI", 10);
        }

        // From level 51 a second random weapon replaces any earlier choice. Its damage is the
        // level damage minus the first weapon's, for example 300 - 120 = 180, so the two together
        // match the level. Each pass deactivates the current entry and reactivates the chosen one,
        // so after the loop only the chosen entry is active.
        if (GameControl.gamecontrol.indexGamePlay > 50)
        {
            int idWeapon2 = UnityEngine.Random.Range(0, 10);
            foreach (GameObject weapon2 in Weapon2)
            {
                if (idWeapon2 <= 8)
                {
                    weapon2.SetActive(false);

                    Weapon2[idWeapon2].SetActive(true);
                    CurrentWeapon2 = Weapon2[idWeapon2];

                    if (CurrentWeapon1 != null)
                    {
                        CurrentWeapon2.GetComponent<Weapon>().Dame = Dame - Dame1;
                    }
                    else
                    {
                        CurrentWeapon2.GetComponent<Weapon>().Dame = Dame;
                    }

                    if (Weapon2[idWeapon2].GetComponent<Weapon>().WeaponType == Weapon.Type.Canon)
                    {
                        Weapon2[idWeapon2].GetComponent<Weapon>().Shoot();
                    }
                    else if (Weapon2[idWeapon2].GetComponent<Weapon>().WeaponType == Weapon.Type.Forlift)
                    {
                        CurrentWeapon2.GetComponent<Weapon>().Dame = 0;
                        Dame2 = 0 ;
                    }

                    PlayerPrefs.SetInt("IDWeapon2AI", idWeapon2);
                    PlayerPrefs.SetInt("DameWeapon2AI", (int)CurrentWeapon2.GetComponent<Weapon>().Dame);
                }
                else
                {
                    weapon2.SetActive(false);
                    Dame2 = 0;
                    CurrentWeapon2 = null;
                    PlayerPrefs.SetInt("IDWeapon2AI", 10);
                    PlayerPrefs.SetInt("DameWeapon2AI", 0);
                }
            }
        }

        // 0 to 3: values 0 to 2 pick a front wheel, and 3 leaves the slot empty and saves 10. The
        // chosen wheel is attached to the first WheelJoint2D, and its health is saved for revival.
        int idFrontWheel = UnityEngine.Random.Range(0,4);
        foreach(GameObject wheel in FrontWheel)
        {
            wheel.SetActive(false);
            if(idFrontWheel<=2)
            {
                FrontWheel[idFrontWheel].SetActive(true);
                SlotWhell[0].GetComponent<ChooseSlotComponent>().Full=true;
                WheelJoint2D[] joints = GetComponents<WheelJoint2D>();
                RigFrontWheel = FrontWheel[idFrontWheel].GetComponent<Rigidbody2D>();
                for(int i = 0 ; i < joints.Length ; i++)
                {
                    joints[0].connectedBody = RigFrontWheel;
                }

                PlayerPrefs.SetInt("IDFrontWheelAI", idFrontWheel);
                PlayerPrefs.SetInt("HealthFrontWheelAI", RigFrontWheel.GetComponent<WheelControl>().Health);
            }else
            {
                PlayerPrefs.SetInt("IDFrontWheelAI", 10);
            }
        }

        // Same scheme for the back wheel, attached to the second WheelJoint2D.
        int idBackWheel = UnityEngine.Random.Range(0, 4);
        foreach (GameObject wheel in BackWheel)
        {
            wheel.SetActive(false);
            if (idBackWheel <= 2)
            {
                BackWheel[idBackWheel].SetActive(true);
                SlotWhell[1].GetComponent<ChooseSlotComponent>().Full = true;
                WheelJoint2D[] joints = GetComponents<WheelJoint2D>();
                RigBackWheel = BackWheel[idBackWheel].GetComponent<Rigidbody2D>();
                for (int i = 0; i < joints.Length; i++)
                {
                    joints[1].connectedBody = RigBackWheel;
                }

                PlayerPrefs.SetInt("IDBackWheelAI", idBackWheel);
                PlayerPrefs.SetInt("HealthBackWheelAI", RigBackWheel.GetComponent<WheelControl>().Health);
            }else
            {
                PlayerPrefs.SetInt("IDBackWheelAI", 10);
            }
        }
    }

    /// <summary>
    /// Dispatches setup by Player. On revival the opponent is rebuilt from the keys SetupAI saved:
    /// weapon ids above 8 and wheel ids above 2 are treated as empty.
    /// </summary>
    void RandomAI()
    {
        if (!Player)
        {
            if (DontDestroy.dontdestroy.Revival)
            {
                // The flag is cleared here, so any car whose setup runs after this one reads it as
                // false.
                DontDestroy.dontdestroy.Revival = false;

                if (PlayerPrefs.GetInt("IDWeapon1AI") <= 8)
                {
                    int id = PlayerPrefs.GetInt("IDWeapon1AI");
                    Weapon1[id].SetActive(true);
                    CurrentWeapon1 = Weapon1[id];
                    CurrentWeapon1.GetComponent<Weapon>().Dame = PlayerPrefs.GetInt("DameWeapon1AI");

                    if (CurrentWeapon1.GetComponent<Weapon>().WeaponType == Weapon.Type.Canon)
                    {
                        CurrentWeapon1.GetComponent<Weapon>().Shoot();
                    }
                }

                if (PlayerPrefs.GetInt("IDWeapon2AI") <= 8)
                {
                    int id = PlayerPrefs.GetInt("IDWeapon2AI");
                    Weapon2[id].SetActive(true);
                    CurrentWeapon2 = Weapon2[id];
                    CurrentWeapon2.GetComponent<Weapon>().Dame = PlayerPrefs.GetInt("DameWeapon2AI");

                    if (CurrentWeapon2.GetComponent<Weapon>().WeaponType == Weapon.Type.Canon)
                    {
                        CurrentWeapon2.GetComponent<Weapon>().Shoot();
                    }
                }

                if (PlayerPrefs.GetInt("IDFrontWheelAI") <= 2)
                {
                    int id = PlayerPrefs.GetInt("IDFrontWheelAI");
                    FrontWheel[id].SetActive(true);
                    RigFrontWheel = FrontWheel[id].GetComponent<Rigidbody2D>();

                    WheelJoint2D[] joints = GetComponents<WheelJoint2D>();
                    for (int i = 0; i < joints.Length; i++)
                    {
                        joints[0].connectedBody = RigFrontWheel;
                    }

                    // Wheel health comes from "HealthFrontWheelAI" and "HealthBackWheelAI",
                    // which SetupAI saves with the wheel ids.
                    RigFrontWheel.GetComponent<WheelControl>().Health = PlayerPrefs.GetInt("HealthFrontWheelAI");
                }

                if (PlayerPrefs.GetInt("IDBackWheelAI") <= 2)
                {
                    int id = PlayerPrefs.GetInt("IDBackWheelAI");
                    BackWheel[id].SetActive(true);
                    RigBackWheel = BackWheel[id].GetComponent<Rigidbody2D>();
                    WheelJoint2D[] joints = GetComponents<WheelJoint2D>();
                    for (int i = 0; i < joints.Length; i++)
                    {
                        joints[1].connectedBody = RigBackWheel;
                    }

                    RigBackWheel.GetComponent<WheelControl>().Health = PlayerPrefs.GetInt("HealthBackWheelAI");
                }

                HealthXe = PlayerPrefs.GetInt("HealthXeAI");
            }
            else
            {
                SetupAI();
            }
            // TotalDame replaces the level Dame with Dame1 + Dame2 and sets Health, so the bar
            // starts full and the labels show the totals.
            TotalDame();
            CurrentHealth = Health;
            HealthBar.fillAmount = CurrentHealth / Health;

            MenuControl.Menu.LblDameEnemy.text = Dame.ToString();
            MenuControl.Menu.LblHealthEnemy.text = Health.ToString();
        }
        else
        {
            SetupCar();
        }
        // Runs on both paths, after the parts have been activated.
        IgnoreCollision();
        StartCoroutine(ShowSmoke());
    }
    public void ChangeMusic(AudioClip sound)
    {
        // Replaces the clip and plays it from the start.
        Audio.clip = sound;
        Audio.Play();
    }
    /// <summary>
    /// Waits 1 or 2 whole seconds, plays the one-shot "animation" on one random smoke object, then
    /// starts itself again. It keeps repeating until the coroutine is stopped.
    /// </summary>
    IEnumerator ShowSmoke()
    {
        yield return new WaitForSeconds(UnityEngine.Random.Range(1,3));
        int i = UnityEngine.Random.Range(0,Smoke.Length);
        Smoke[i].gameObject.SetActive(true);
        Smoke[i].state.SetAnimation(0,"animation",false);
        StartCoroutine(ShowSmoke());
    }
    /// <summary>
    /// Builds the player's car from PlayerPrefs. The outer loop runs the body for each menu car
    /// whose name matches the car selected by "Car". A saved slot value of 0 or 10 means empty, and
    /// any other value n selects index n - 1.
    /// </summary>
    public void SetupCar()
    {
        foreach (GameObject car in MenuControl.Menu.Car)
        {
            if(car.name == MenuControl.Menu.Car[PlayerPrefs.GetInt("Car")].name)
            {
                HealthXe = PlayerPrefs.GetInt("HealthWeapon" + type + IDComponent);

                // Uses the selected menu car's Cat, not this object's field.
                MenuControl.Menu.Car[PlayerPrefs.GetInt("Car")].GetComponent<Car>().Cat.ChangeAnim();
                foreach (GameObject weapon in Weapon1)
                {
                    weapon.SetActive(false);
                }
                // For example, "Weapon1" + IDCar = 3 fits Weapon1[2]. The weapon's damage, energy
                // and health are read from keys built from its type name and IDChooseWeapon.
                if (PlayerPrefs.GetInt("Weapon1" + IDCar) != 10 &&   PlayerPrefs.GetInt("Weapon1" + IDCar) != 0)
                {
                    Weapon1[PlayerPrefs.GetInt("Weapon1" + IDCar) - 1].SetActive(true);
                    MenuControl.Menu.Car[PlayerPrefs.GetInt("Car")].GetComponent<Car>().SlotAtk[0].GetComponent<ChooseSlotComponent>().Full = true;
                    if (Weapon1[PlayerPrefs.GetInt("Weapon1" + IDCar) - 1].transform.GetComponent<Weapon>().WeaponType == Weapon.Type.Canon)
                    {
                        Weapon1[PlayerPrefs.GetInt("Weapon1" + IDCar) - 1].transform.GetComponent<Weapon>().Shoot();
                    }
                    CurrentWeapon1 = Weapon1[PlayerPrefs.GetInt("Weapon1" + IDCar) - 1];
                    CurrentWeapon1.GetComponent<Weapon>().Dame = PlayerPrefs.GetInt("DameWeapon" + CurrentWeapon1.GetComponent<Weapon>().WeaponType + CurrentWeapon1.GetComponent<Weapon>().IDChooseWeapon);
                    CurrentWeapon1.GetComponent<Weapon>().Energy = PlayerPrefs.GetInt("Energy" + CurrentWeapon1.GetComponent<Weapon>().WeaponType + CurrentWeapon1.GetComponent<Weapon>().IDChooseWeapon);
                    CurrentWeapon1.GetComponent<Weapon>().Health = PlayerPrefs.GetInt("HealthWeapon" + CurrentWeapon1.GetComponent<Weapon>().WeaponType + CurrentWeapon1.GetComponent<Weapon>().IDChooseWeapon);
                }
                else
                {
                    Dame1 = 0;
                    Energy1 = 0;
                    HealthWeapon1 = 0;
                    CurrentWeapon1 = null;
                }
                foreach (GameObject weapon in Weapon2)
                {
                    weapon.SetActive(false);
                }
                if (PlayerPrefs.GetInt("Weapon2" + IDCar) != 10 && PlayerPrefs.GetInt("Weapon2" + IDCar) != 0)
                {
                    Weapon2[PlayerPrefs.GetInt("Weapon2" + IDCar) - 1].SetActive(true);
                    MenuControl.Menu.Car[PlayerPrefs.GetInt("Car")].GetComponent<Car>().SlotAtk[1].GetComponent<ChooseSlotComponent>().Full = true;
                    if (Weapon2[PlayerPrefs.GetInt("Weapon2" + IDCar) - 1].transform.GetComponent<Weapon>().WeaponType == Weapon.Type.Canon)
                    {
                        Weapon2[PlayerPrefs.GetInt("Weapon2" + IDCar) - 1].transform.GetComponent<Weapon>().Shoot();
                    }
                    CurrentWeapon2 = Weapon2[PlayerPrefs.GetInt("Weapon2" + IDCar) - 1];

                    CurrentWeapon2.GetComponent<Weapon>().Dame = PlayerPrefs.GetInt("DameWeapon" + CurrentWeapon2.GetComponent<Weapon>().WeaponType + CurrentWeapon2.GetComponent<Weapon>().IDChooseWeapon);
                    CurrentWeapon2.GetComponent<Weapon>().Energy = PlayerPrefs.GetInt("Energy" + CurrentWeapon2.GetComponent<Weapon>().WeaponType + CurrentWeapon2.GetComponent<Weapon>().IDChooseWeapon);
                    CurrentWeapon2.GetComponent<Weapon>().Health = PlayerPrefs.GetInt("HealthWeapon" + CurrentWeapon2.GetComponent<Weapon>().WeaponType + CurrentWeapon2.GetComponent<Weapon>().IDChooseWeapon);
                }
                else
                {
                    Dame2 = 0;
                    Energy2 = 0;
                    HealthWeapon2 = 0;
                    CurrentWeapon2 = null;
                }
                foreach (GameObject wheel in FrontWheel)
                {
                    wheel.SetActive(false);
                }
                if (PlayerPrefs.GetInt("FrontWheel" + IDCar) != 10 && PlayerPrefs.GetInt("FrontWheel" + IDCar) != 0)
                {
                    FrontWheel[PlayerPrefs.GetInt("FrontWheel" + IDCar) - 1].SetActive(true);
                    // Wheel health uses the same "HealthWeapon" prefix as body and weapon health,
                    // followed by the wheel's type and IDComponent.
                    MenuControl.Menu.Car[PlayerPrefs.GetInt("Car")].GetComponent<Car>().SlotWhell[0].GetComponent<ChooseSlotComponent>().Full = true;
                    RigFrontWheel = FrontWheel[PlayerPrefs.GetInt("FrontWheel" + IDCar) - 1].GetComponent<Rigidbody2D>();
                    RigFrontWheel.GetComponent<WheelControl>().Health = PlayerPrefs.GetInt("HealthWeapon" + RigFrontWheel.GetComponent<WheelControl>().type + RigFrontWheel.GetComponent<WheelControl>().IDComponent);
                }
                else
                {
                    Health1 = 0;
                    RigFrontWheel = null;
                }
                foreach (GameObject wheel in BackWheel)
                {
                    wheel.SetActive(false);
                }
                if (PlayerPrefs.GetInt("BackWheel" + IDCar) != 10 && PlayerPrefs.GetInt("BackWheel" + IDCar) != 0)
                {
                    BackWheel[PlayerPrefs.GetInt("BackWheel" + IDCar) - 1].SetActive(true);
                    MenuControl.Menu.Car[PlayerPrefs.GetInt("Car")].GetComponent<Car>().SlotWhell[1].GetComponent<ChooseSlotComponent>().Full = true;
                    RigBackWheel = BackWheel[PlayerPrefs.GetInt("BackWheel" + IDCar) - 1].GetComponent<Rigidbody2D>();
                    RigBackWheel.GetComponent<WheelControl>().Health = PlayerPrefs.GetInt("HealthWeapon" + RigBackWheel.GetComponent<WheelControl>().type + RigBackWheel.GetComponent<WheelControl>().IDComponent);

                }
                else
                {
                    Health2 = 0;
                    RigBackWheel = null;
                }
                // The joints are attached only after both wheels are known: joint 0 to the front
                // wheel and joint 1 to the back. When both wheels are fitted, at least two
                // WheelJoint2D components are needed.
                WheelJoint2D[] joints = GetComponents<WheelJoint2D>();
                for (int i = 0; i < joints.Length; i++)
                {
                    if (PlayerPrefs.GetInt("FrontWheel" + IDCar) != 10 && PlayerPrefs.GetInt("FrontWheel" + IDCar) != 0)
                    {
                        joints[0].connectedBody = FrontWheel[PlayerPrefs.GetInt("FrontWheel" + IDCar) - 1].GetComponent<Rigidbody2D>();
                    }
                    if (PlayerPrefs.GetInt("BackWheel" + IDCar) != 10 && PlayerPrefs.GetInt("BackWheel" + IDCar) != 0)
                    {
                        joints[1].connectedBody = BackWheel[PlayerPrefs.GetInt("BackWheel" + IDCar) - 1].GetComponent<Rigidbody2D>();
                    }
                }
            } 
        }

        // On revival the body health, each weapon's damage and health, and each wheel's health are
        // doubled by adding each value to itself; for example, 400 becomes 800. TotalDame then
        // picks up the doubled values.
        if (DontDestroy.dontdestroy.Revival)
        {
            HealthXe += HealthXe;
            if (CurrentWeapon1 != null)
            {
                CurrentWeapon1.GetComponent<Weapon>().Dame += CurrentWeapon1.GetComponent<Weapon>().Dame;
                CurrentWeapon1.GetComponent<Weapon>().Health += CurrentWeapon1.GetComponent<Weapon>().Health;
            }
            if (CurrentWeapon2 != null)
            {
                CurrentWeapon2.GetComponent<Weapon>().Dame += CurrentWeapon2.GetComponent<Weapon>().Dame;
                CurrentWeapon2.GetComponent<Weapon>().Health += CurrentWeapon2.GetComponent<Weapon>().Health;
            }
            if (RigFrontWheel != null)
            {
                RigFrontWheel.GetComponent<WheelControl>().Health += RigFrontWheel.GetComponent<WheelControl>().Health;
            }
            if (RigBackWheel != null)
            {
                RigBackWheel.GetComponent<WheelControl>().Health += RigBackWheel.GetComponent<WheelControl>().Health;
            }
        }

        IgnoreCollision();
        TotalDame();
        CurrentHealth = Health;
        HealthBar.fillAmount = CurrentHealth / Health;
    }
    /// <summary>
    /// Holding Space sets timeScale to 0 and the game stays paused after release until B is
    /// pressed. Audio mute follows Sound.soundOff every frame.
    /// </summary>
    void Update()
    {
        if(Input.GetKey(KeyCode.Space))
        {
            Time.timeScale = 0.0f;
        }
        if (Input.GetKey(KeyCode.B))
        {
            Time.timeScale = 1.0f;
        }
        if(Sound.soundOff)
        {
            Audio.mute = true;
        }
        else
        {
            Audio.mute = false;
        }
    }
    /// <summary>
    /// Includes inactive children (true), so parts activated later are covered. Every ordered pair
    /// is passed, including a collider with itself, so 20 colliders make 400 calls and no two parts
    /// of this car collide with each other.
    /// </summary>
    public void IgnoreCollision()
    {
        Collider2D[] colliders = transform.GetComponentsInChildren<Collider2D>(true);
        for (int i = 0; i < colliders.Length; i++)
        {
            for (int j = 0; j < colliders.Length; j++)
            {

                Physics2D.IgnoreCollision(colliders[i], colliders[j]);
            }
        }
    }
    public void HideAllWheel()
    {
        for (int i = 0; i < FrontWheel.Length; i++)
        {
            FrontWheel[i].SetActive(false);
        }
        for (int i = 0; i < BackWheel.Length; i++)
        {
            BackWheel[i].SetActive(false);
        }
    }
    public void HideAllWeapon()
    {
        for (int i = 0; i < Weapon1.Length; i++)
        {
            Weapon1[i].SetActive(false);
        }
        for (int i = 0; i < Weapon2.Length; i++)
        {
            Weapon2[i].SetActive(false);
        }
    }
    /// <summary>
    /// Calls ControlCollider on every weapon and wheel slot.
    /// </summary>
    public void HideColComponent()
    {
        foreach(GameObject slot in SlotAtk)
        {
            slot.GetComponent<ChooseSlotComponent>().ControlCollider();
        }
        foreach (GameObject slot in SlotWhell)
        {
            slot.GetComponent<ChooseSlotComponent>().ControlCollider();
        }
    }
    public void HideCancelComponent()
    {
        foreach (GameObject slot in SlotAtk)
        {
            slot.GetComponent<ChooseSlotComponent>().CancelComponent.SetActive(false);
        }
        foreach (GameObject slot in SlotWhell)
        {
            slot.GetComponent<ChooseSlotComponent>().CancelComponent.SetActive(false);
        }
    }

    /// <summary>
    /// Does nothing once the car is dead or before the match has started. Example: with Health
    /// 1000, CurrentHealth 300 and a hit of 60, health drops to 240 and the ratio 0.24 is at or
    /// below 0.25, so the matching health label plays its scale tween.
    /// </summary>
    public void Hit(float dame)
    {
        if (CurrentHealth <= 0)
        {
            return;
        }
        if(!MenuControl.isStart)
        {
            return;
        }

        CurrentHealth -= dame;
        HealthBar.fillAmount = CurrentHealth / Health;

        if (CurrentHealth / Health <= 0.25f)
        {
            if(Player)
            {
                MenuControl.Menu.LblHealthIngame.transform.GetComponent<TweenScale>().ResetToBeginning();
                MenuControl.Menu.LblHealthIngame.transform.GetComponent<TweenScale>().PlayForward();
            }else
            {
                MenuControl.Menu.LblHealthEnemy.transform.GetComponent<TweenScale>().ResetToBeginning();
                MenuControl.Menu.LblHealthEnemy.transform.GetComponent<TweenScale>().PlayForward();
            }
        }

        // The clamp comes after the 0.25 check, so a hit that overshoots below zero still plays
        // the tween.
        if(CurrentHealth < 0 )
        {
            CurrentHealth = 0 ;
        }

        if(Player)
        {
            MenuControl.Menu.LblHealthIngame.text = Mathf.RoundToInt( CurrentHealth).ToString();
        }else
        {
            MenuControl.Menu.LblHealthEnemy.text = Mathf.RoundToInt(CurrentHealth).ToString();
        }

        // At half health or lower, and only the first time, the PartVun pieces are shown and
        // pushed, and the non-looping crash sound plays.
        if(CurrentHealth / Health <= 0.5f && !Break)
        {
            Break = true;
            foreach(CarPart part in PartVun)
            {
                part.gameObject.SetActive(true);
                part.AddForce();
            }

            ChangeMusic(carcrash);
            Audio.loop = false;
        }

        // Death sequence. Setting isStart to false makes every later Hit on any car return early.
        // Every car in listCar is made static, and the result panel follows one second later in
        // CoroShowPanel.
        if (CurrentHealth <= 0)
        {
            StartCoroutine(CoroShowPanel());

            MenuControl.isStart = false;
            GameControl.gamecontrol.ShakeCam(0);
            breakPart();
            SpineXe.GetComponent<Renderer>().enabled = false;
            GetComponent<Collider2D>().enabled = false;
            GameControl.gamecontrol.CreatPartical(GameControl.gamecontrol.exploreWall, transform.position,1,null );

            if(Player)
            {
                GameControl.gamecontrol.ShadowPlayer.SetActive(false);
            }
            else
            {
                GameControl.gamecontrol.ShadowEnemy.SetActive(false);
            }

            ChangeMusic(carcrash);
            Audio.loop = false;
            foreach(GameObject car in GameControl.gamecontrol.listCar)
            {
                car.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
            }

            Cat.gameObject.SetActive(false);
            ControlEndgame();
        }
    }
    public void ControlEndgame()
    {
        // Applies to every car in listCar, not only this one: hides EFXgiatdien and loops the
        // "idle" animation.
        foreach (GameObject car in GameControl.gamecontrol.listCar)
        {
            car.GetComponent<Car>().EFXgiatdien.SetActive(false);
            car.GetComponent<Car>().SpineXe.state.SetAnimation(0, "idle", true);
        }
    }
    /// <summary>
    /// Shows and pushes every Part and calls BreakJoint on the AI component. Each present wheel
    /// gets an impulse whose x and y are each -1, 0 or 1, scaled by 300 to 499; for example, (1,
    /// -1) × 400 gives (400, -400), and (0, 0) gives no push. Both weapons and the wheel slots are
    /// then hidden.
    /// </summary>
    void breakPart()
    {
        foreach(CarPart part in Part)
        {
            part.gameObject.SetActive(true);
            part.AddForce();
        }

        GetComponent<AI>().BreakJoint();
        if (RigBackWheel != null)
        {
            RigBackWheel.AddForce(new Vector2( UnityEngine.Random.Range(-1, 2), UnityEngine.Random.Range(-1, 2)) * UnityEngine.Random.Range(300,500), ForceMode2D.Impulse);
        }
        if (RigFrontWheel != null)
        {
            RigFrontWheel.AddForce(new Vector2(UnityEngine.Random.Range(-1, 2), UnityEngine.Random.Range(-1, 2)) * UnityEngine.Random.Range(300, 500), ForceMode2D.Impulse);
        }
        if(CurrentWeapon1 != null)
        {
            CurrentWeapon1.SetActive(false);
        }
        if (CurrentWeapon2 != null)
        {
            CurrentWeapon2.SetActive(false);
        }
        foreach(GameObject slot in SlotWhell)
        {
            slot.SetActive(false);
        }
    }
    /// <summary>
    /// After one second, an opponent's death counts as the player's win and the player's death as a
    /// loss. The waits between steps set the order in which the panel elements appear.
    /// </summary>
    IEnumerator CoroShowPanel()
    {
       yield return new WaitForSeconds(1.0f);

        if (!Player)
        {
            // The level is raised before the 98 check, so beating level 97 saves 98 and already
            // stores the last opponent's stats.
            GameControl.gamecontrol.indexGamePlay++;
            PlayerPrefs.SetInt("indexGamePlay", GameControl.gamecontrol.indexGamePlay);

            // From level 98 the beaten opponent's body health and damage are saved. SetupAI uses
            // them as the base for endless levels.
            if(GameControl.gamecontrol.indexGamePlay >= 98)
            {
                PlayerPrefs.SetInt("lastHealthAI", HealthXe);
                PlayerPrefs.SetInt("lastDameAI", Dame);
            }

            // The labels show the streak before it is increased below.
            foreach(UILabel label in GameControl.gamecontrol.LabelWinstreak)
            {
                label.text = GameControl.gamecontrol.indexWinstreak.ToString();
            }
            GameControl.gamecontrol.ShowCoinRecieve();
            MenuControl.Menu.SetActivePanelIngame(MenuControl.Menu.PanelWin.name);
            yield return new WaitForSeconds(1.0f);
            GameControl.gamecontrol.indexWinstreak++;
            PlayerPrefs.SetInt("Wintreak", GameControl.gamecontrol.indexWinstreak);
            GameControl.gamecontrol.ControlWintreakCount();
            MenuControl.Menu.TweenLabelWinstreak.PlayForward();
            yield return new WaitForSeconds(0.5f);
            // The streak has already been increased, so the first win of a streak (streak 1) shows
            // no coin bonus tween.
            if(GameControl.gamecontrol.indexWinstreak != 1)
            {
                MenuControl.Menu.TweenCoinBonus.gameObject.SetActive(true);
                MenuControl.Menu.TweenCoinBonus.PlayForward();
            }
            yield return new WaitForSeconds(1.0f);
            GameControl.gamecontrol.ShowCoinBonus();
            yield return new WaitForSeconds(0.5f);
            GameControl.gamecontrol.BtnX2Coin.SetActive(true);
            StartCoroutine(RunAnimBtnx2Coin());
            MenuControl.Menu.Nutpanelwin.SetActive(true);
        }else
        {
            MenuControl.Menu.SetActivePanelIngame(MenuControl.Menu.PanelLose.name);
            GameControl.gamecontrol.ControlWintreakCount();
            // The Break object is shown only when a streak is being lost; the streak is then reset
            // to 0 and saved.
            if (GameControl.gamecontrol.indexWinstreak > 0)
            {
                yield return new WaitForSeconds(1.0f);
                GameControl.gamecontrol.Break.SetActive(true);
            }
           GameControl.gamecontrol.indexWinstreak = 0;
           PlayerPrefs.SetInt("Wintreak", GameControl.gamecontrol.indexWinstreak);
           yield return new WaitForSeconds(1.0f);
           MenuControl.Menu.NutpanelLose.SetActive(true);
        }
    }
    /// <summary>
    /// Every 7 to 9 whole seconds, replays "idle" once on the x2 coin button, then starts itself
    /// again.
    /// </summary>
    IEnumerator RunAnimBtnx2Coin()
    {
        yield return new WaitForSeconds(UnityEngine.Random.Range(7,10));
        GameControl.gamecontrol.BtnX2Coin.GetComponent<SkeletonAnimation>().state.SetAnimation(0,"idle",false);
        StartCoroutine(RunAnimBtnx2Coin());
    }
    /// <summary>
    /// Hides every attack slot, but hides only the wheel slots marked Full, so empty wheel slots
    /// stay visible.
    /// </summary>
    public void HideSlot()
    {
        foreach (GameObject slot in SlotAtk)
        {
            slot.SetActive(false);
        }
        foreach (GameObject slot in SlotWhell)
        {
            if(slot.GetComponent<ChooseSlotComponent>().Full)
            {
                slot.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Weapon values are floats rounded to ints. A slot whose weapon or wheel is null keeps its
    /// previous per-slot value, which the setup methods zero. Example: wheels 100 + 100, body 500
    /// and weapons 200 + 0 give Health 900.
    /// </summary>
    public void TotalDame()
    {
        if (CurrentWeapon1 != null)
        {
            Dame1 = Mathf.RoundToInt(CurrentWeapon1.GetComponent<Weapon>().Dame);
            HealthWeapon1 = Mathf.RoundToInt(CurrentWeapon1.GetComponent<Weapon>().Health);
            Energy1 = Mathf.RoundToInt(CurrentWeapon1.GetComponent<Weapon>().Energy);
        }
        if (CurrentWeapon2 != null)
        {
            Dame2 = Mathf.RoundToInt(CurrentWeapon2.GetComponent<Weapon>().Dame);
            HealthWeapon2 = Mathf.RoundToInt(CurrentWeapon2.GetComponent<Weapon>().Health);
            Energy2 = Mathf.RoundToInt(CurrentWeapon2.GetComponent<Weapon>().Energy);
        }
      
        if (RigFrontWheel != null)
        {
            Health1 = RigFrontWheel.GetComponent<WheelControl>().Health;
        }
        if (RigBackWheel != null)
        {
            Health2 = RigBackWheel.GetComponent<WheelControl>().Health;
        }

        Dame = Dame1 + Dame2;
        Health = Health1 + Health2 + HealthXe + HealthWeapon1 + HealthWeapon2;

        TotalEnergy = Energy1 + Energy2 ;


        // Only the player's car writes the menu totals. The energy label reads "TotalEnergy /
        // Energy", for example "7 / 10", which leaves RemainedEnergy at 3.
        if (Player)
        {
            MenuControl.Menu.TotalDame = Dame ;
            MenuControl.Menu.TotalHealth = (int)Health;

            MenuControl.Menu.LblTotalDame.text = Dame.ToString();
            MenuControl.Menu.LblTotalHealth.text = Health.ToString();
            MenuControl.Menu.LblTotalEnergy.text = TotalEnergy.ToString() + " / " + Energy.ToString() ;

            RemainedEnergy = Energy - TotalEnergy;
        }
    }
}
