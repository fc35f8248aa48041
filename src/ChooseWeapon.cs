/*
 * Drives one selectable part entry (car body, wheel or weapon) in the garage menu by loading its
 * saved level, deriving its stats, upgrade price, energy cost and star count, and pushing them to
 * the shared MenuControl labels. Awake loads the level and calls CheckValue. Upgrade spends coins,
 * raises the level and calls CheckValue again before adding the random bonus. SelectWeapon and
 * SelectWeapon1 mark this entry as the menu's current choice and prepare the car's slots for it.
 * Stats live in PlayerPrefs under keys built from the enum name plus IDType, while the level key
 * uses ID instead.
 */
using UnityEngine;

public class ChooseWeapon : MonoBehaviour
{
    public int IDType;
    public int ID;
    public TypeComponent Type;
    public GameObject Choosing;
    MenuControl Menu;
    public string WeaponName;
    public int Level;
    public int Dame;
    public int BasicDame;
    public int BasicHealth;
    public int Health;
    public int Energy;
    public int IndexDame;
    public int IndexHealth;
    public int[] LevelchangeEnergy;
    public int[] EnergyPerLevel;
    public int[] index1;
    public int[] index2;
    public int[] index3;
    public int[] index4;
    public int PriceUnlock;
    public int PriceUnlock1;
    public int PriceUnlock2;
    public GameObject[] Star;
    public int StarCount;
    int PercentBonus;
    Car CurrentCar;
    GameObject Parent;
    // Use this for initialization
    private void Awake()
    {
        Menu = FindObjectOfType<MenuControl>();
        // The third child is taken as the selection highlight, so the prefab's child order must
        // keep it at index 2.
        Choosing = transform.GetChild(2).gameObject;
        Choosing.SetActive(false);
        // Concatenating the enum writes its name, not its number, so a key reads like
        // "LevelCanon3"; a missing key yields level 0.
        Level = PlayerPrefs.GetInt("Level" + Type + ID);
       
        foreach (GameObject e in Star)
        {
            e.SetActive(false);
        }
        CheckValue();

    }

    /// <summary>
    /// Recomputes stats, price, energy and stars from Level and writes the primary stat back to
    /// PlayerPrefs; PercentBonus is only prepared here and is added to the stored stat by Upgrade.
    /// </summary>
    public void CheckValue()
    {
        Health = PlayerPrefs.GetInt("HealthWeapon" + Type + IDType);
        Dame = PlayerPrefs.GetInt("DameWeapon" + Type + IDType);
        // Level 0 is the unbought or base state: stored values are replaced by the base stats.
        if (Level == 0)
        {
            Health = BasicHealth;
            Dame = BasicDame;
            PriceUnlock = PriceUnlock1;
        }
        else if(Level <= 11)
        {
            // Cars, wheels and forklifts grow by a random bonus, while other parts grow linearly,
            // e.g. BasicDame 10 and IndexDame 3 at level 4 give 22.
            if (Type == TypeComponent.Car || Type == TypeComponent.Whell || Type == TypeComponent.Forlift)
            {
                // Unity's integer Random.Range excludes its upper bound, so index1 {5, 8} yields
                // 5, 6 or 7; each index array needs at least two entries.
                PercentBonus = Random.Range(index1[0], index1[1]);
            }
                
            else
                Dame = BasicDame + Level * IndexDame;
            // The price steps up at level 11 so it joins the formula used above 11.
            if (Level == 11)
                PriceUnlock = PriceUnlock1 + PriceUnlock2;
            else
                PriceUnlock = PriceUnlock1;
        }
        else
        {
            // With PriceUnlock1 100 and PriceUnlock2 50, level 12 costs 100 + 50 * 2 = 200,
            // continuing on from level 11's price of 150.
            PriceUnlock = PriceUnlock1+ PriceUnlock2 * (Level - 10);
            if (Level >= 12 && Level <= 50)
            {
                PercentBonus = Random.Range(index2[0], index2[1]);
            }
                
            else if (Level >= 51 && Level <= 100)
            {
                PercentBonus = Random.Range(index3[0], index3[1]);
            }
                
            else
            {
                PercentBonus = Random.Range(index4[0], index4[1]);
            }
               
        }

        // Only the stat that matters for this part type is persisted here; Upgrade later writes
        // both.
        if (Type == TypeComponent.Whell || Type == TypeComponent.Car || Type == TypeComponent.Forlift)
            PlayerPrefs.SetInt("HealthWeapon" + Type + IDType, Health);
        else
            PlayerPrefs.SetInt("DameWeapon" + Type + IDType, Dame);
        // Every threshold already reached overwrites Energy, so with ascending thresholds the last
        // one reached wins; EnergyPerLevel must be at least as long as LevelchangeEnergy.
        for (int i = 0; i < LevelchangeEnergy.Length; i++)
        {
            if (Level >= LevelchangeEnergy[i])
            {
                Energy = EnergyPerLevel[i];
                PlayerPrefs.SetInt("Energy" + Type + IDType, Energy);
                // CurrentCar is only set once this entry has been selected, so during Awake the
                // car is not re-evaluated.
                if (CurrentCar != null)
                {
                    CurrentCar.SetupCar();
                    // A negative energy balance after the new cost means the car can no longer
                    // power the part, so any slot holding the currently chosen part is emptied.
                    if (CurrentCar.RemainedEnergy < 0)
                    {
                        if (CurrentCar.CurrentWeapon1 != null && CurrentCar.CurrentWeapon1.GetComponent<Weapon>().IDChooseWeapon == MenuControl.Menu.CurrentChooseWeapon.IDType)
                        {
                            // The slot key is 1-based on the car index, and 10 is written into it
                            // when the weapon is removed from the slot.
                            PlayerPrefs.SetInt("Weapon1" + (MenuControl.Menu.IDCurrentCar + 1), 10);
                            CurrentCar.SlotAtk[0].GetComponent<ChooseSlotComponent>().Full = false;
                        }
                        if (CurrentCar.CurrentWeapon2 != null && CurrentCar.CurrentWeapon2.GetComponent<Weapon>().IDChooseWeapon == MenuControl.Menu.CurrentChooseWeapon.IDType)
                        {
                            PlayerPrefs.SetInt("Weapon2" + (MenuControl.Menu.IDCurrentCar + 1), 10);
                            CurrentCar.SlotAtk[1].GetComponent<ChooseSlotComponent>().Full = false;
                        }
                        // Called again so the car's energy reflects the emptied slots.
                        CurrentCar.SetupCar();
                    }
                }
            }

        }
        if (Level < 100)
        {
            // Integer division gives one star per 20 levels, e.g. level 19 gives 1 and level 99
            // gives 5, so Star needs at least five entries.
            StarCount = (Level + 1) / 20;
        }
        else
        {
            StarCount = 5;
        }
        // Stars are only switched on here; Awake is what hides them first.
        for (int i = 0; i < StarCount; i++)
        {
            Star[i].SetActive(true);
        }
    }
  
    public void Upgrade()
    {
        
            // The price charged is the one computed for the level before the increment.
            CoinControl.Coincontrol.ReduceCoin(PriceUnlock, 0.2f);
            Level++;
            PlayerPrefs.SetInt("Level" + Type + ID, Level);
            // CheckValue must run after the level is saved so PercentBonus and the price match the
            // new level.
            CheckValue();
            if (Type == TypeComponent.Car || Type == TypeComponent.Whell || Type == TypeComponent.Forlift)
                Health = PlayerPrefs.GetInt("HealthWeapon" + Type + IDType) + PercentBonus;
            else
                Dame = PlayerPrefs.GetInt("DameWeapon" + Type + IDType) + PercentBonus;
            // Both stats are saved so the values shown by ShowValue match what CheckValue reads
            // next time.
            PlayerPrefs.SetInt("DameWeapon" + Type + IDType, Dame);
            PlayerPrefs.SetInt("HealthWeapon" + Type + IDType, Health);
            ShowValue();
            // The label now shows the price of the following upgrade.
            Menu.LblPriceUnlock.text = PriceUnlock.ToString();
    }
    
    /// <summary>
    /// Switches the menu to this entry's tab and clears the highlight on every sibling entry.
    /// </summary>
    public void ChangeTab()
    {
        Menu.Car[Menu.IDCurrentCar].GetComponent<Car>().HideCancelComponent();
        Menu.LabelComponentName.text = WeaponName;
        // Parent has to be cached before AllChoosingSetactiveFalse runs, because that method walks
        // its children.
        Parent = transform.parent.gameObject;
        AllChoosingSetactiveFalse();
        
    }
  
    /// <summary>
    /// Every child of Parent must carry a ChooseWeapon, otherwise GetComponent returns null here.
    /// </summary>
    public void AllChoosingSetactiveFalse()
    {
        for (int i = 0; i < Parent.transform.childCount; i++)
        {
            Parent.transform.GetChild(i).GetComponent<ChooseWeapon>().Choosing.SetActive(false);
        }
    }
   
    /// <summary>
    /// Shows this entry's stats, readies the matching slots on the active car and records this
    /// entry as the menu's current choice.
    /// </summary>
    public void SelectWeapon1()
    {
        Menu.Car[Menu.IDCurrentCar].GetComponent<Car>().HideCancelComponent();
        Parent = transform.parent.gameObject;
        // The car is resolved from the saved index first, so the part cases can reach its slots.
        CurrentCar = Menu.Car[PlayerPrefs.GetInt("Car")].transform.GetComponent<Car>();
        ShowValue();
        CurrentCar.HideColComponent();

        // Each case passes a category index to EnableComponentInfo and picks the stat icon; note
        // Blade and Forlift share index 2.
        switch (Type)
        {
            case TypeComponent.Car:
                foreach (GameObject e in Menu.Car)
                {
                    e.SetActive(false);
                }
                // Only the chosen car stays active, and its index is saved so later selections
                // resolve to it.
                Menu.Car[ID].SetActive(true);
                Menu.EnableComponentInfo(0, ID);
                PlayerPrefs.SetInt("Car", ID);
                CurrentCar = Menu.Car[ID].GetComponent<Car>();
                CurrentCar.IgnoreCollision();
                Menu.IDCurrentCar = ID;
                foreach (UISprite sprite in Menu.STT)
                {
                    sprite.spriteName = "Vongduoi";
                }
                Menu.STT[ID].spriteName = "Vongtren";

                Menu.Car[ID].GetComponent<Car>().TotalDame();
                Menu.SetactiveIcon(Menu.IconHealth.name);
                Menu.IconEnergy.SetActive(true);
                CurrentCar.ChangeMusic(CurrentCar.truck);
                CurrentCar.Audio.loop = true;
                break;

            case TypeComponent.Chainsaw:
                foreach (GameObject e in CurrentCar.SlotAtk)
                {
                    e.GetComponent<Collider>().enabled = true;
                    // Attack slots receive IDType, the same identifier that CheckValue compares
                    // against equipped weapons.
                    e.GetComponent<ChooseSlotComponent>().ID = IDType;
                }
                Menu.EnableComponentInfo(1, ID);
                Menu.SetactiveIcon(Menu.IconDame.name);
                Menu.IconEnergy.SetActive(true);
                break;
            case TypeComponent.Blade:
                foreach (GameObject e in CurrentCar.SlotAtk)
                {
                    e.GetComponent<Collider>().enabled = true;
                    e.GetComponent<ChooseSlotComponent>().ID = IDType;
                }
                Menu.EnableComponentInfo(2, ID);
                Menu.SetactiveIcon(Menu.IconDame.name);
                Menu.IconEnergy.SetActive(true);
                break;

            case TypeComponent.Forlift:
                foreach (GameObject e in CurrentCar.SlotAtk)
                {
                    e.GetComponent<Collider>().enabled = true;
                    e.GetComponent<ChooseSlotComponent>().ID = IDType;
                }
                Menu.EnableComponentInfo(2, ID);
                Menu.SetactiveIcon(Menu.IconHealth.name);
                Menu.IconEnergy.SetActive(true);
                break;

            case TypeComponent.Whell:
                foreach (GameObject e in CurrentCar.SlotWhell)
                {
                    e.GetComponent<Collider>().enabled = true;
                    // Wheel slots receive ID rather than IDType, unlike the attack slots.
                    e.GetComponent<ChooseSlotComponent>().ID = ID;
                    Menu.SetactiveIcon(Menu.IconHealth.name);
                    Menu.IconEnergy.SetActive(false);
                }
                Menu.EnableComponentInfo(3, ID);
                break;

            case TypeComponent.Canon:
                foreach (GameObject e in CurrentCar.SlotAtk)
                {
                    e.GetComponent<Collider>().enabled = true;
                    e.GetComponent<ChooseSlotComponent>().ID = IDType;
                }
                Menu.EnableComponentInfo(4, ID);
                Menu.SetactiveIcon(Menu.IconDame.name);
                Menu.IconEnergy.SetActive(true);
                break;

        }
        Menu.LblPriceUnlock.text = PriceUnlock.ToString();
       
        for (int i = 0; i < Parent.transform.childCount; i++)
        {
            Parent.transform.GetChild(i).GetComponent<ChooseWeapon>().Choosing.SetActive(false);
        }
        Choosing.SetActive(true);
        // CheckValue compares against this reference when it decides which slot to empty.
        Menu.CurrentChooseWeapon = this;
    }
    
    /// <summary>
    /// Entry point for picking a part: it sets the menu's weapon-mode flag, runs the shared
    /// selection, then highlights either the attack slots or the wheel slots.
    /// </summary>
    public void SelectWeapon()
    {
        Menu.choosingWeapon = Type != TypeComponent.Car;
        SelectWeapon1();
        if (Type != TypeComponent.Car)
        {
            if(Type != TypeComponent.Whell)
            {
                // For non-wheel parts the wheels are hidden and the equipped weapons and attack
                // slots are highlighted instead.
                CurrentCar.HideAllWheel();
                if (CurrentCar.CurrentWeapon1 != null)
                {
                    CurrentCar.CurrentWeapon1.GetComponent<Weapon>().ChangeOpaCity();
                }
                if (CurrentCar.CurrentWeapon2 != null)
                {
                    CurrentCar.CurrentWeapon2.GetComponent<Weapon>().ChangeOpaCity();
                }
                foreach (GameObject e in MenuControl.Menu.Car[MenuControl.Menu.IDCurrentCar].GetComponent<Car>().SlotAtk)
                {
                    e.GetComponent<ChooseSlotComponent>().ShowEfx();
                }
            }
            else
            {
                // Either wheel rig may be absent, so each one is checked before use.
                if(CurrentCar.RigBackWheel != null)
                {
                    CurrentCar.RigBackWheel.GetComponent<WheelControl>().ThaydoiAnhtraithanhphoBanhxe();
                }
                if (CurrentCar.RigFrontWheel != null)
                {
                    CurrentCar.RigFrontWheel.GetComponent<WheelControl>().ThaydoiAnhtraithanhphoBanhxe();
                }
                    
                CurrentCar.HideAllWeapon();
                foreach (GameObject e in MenuControl.Menu.Car[MenuControl.Menu.IDCurrentCar].GetComponent<Car>().SlotWhell)
                {
                    e.GetComponent<ChooseSlotComponent>().ShowEfx();
                }
            }
            
        }
           
       
    }

    /// <summary>
    /// Copies this entry's stats into the shared menu fields and labels; a car also pushes its
    /// health and energy onto its Car component.
    /// </summary>
    public void ShowValue()
    {
        Menu.LabelComponentName.text = WeaponName;
        if (Type == TypeComponent.Car)
        {
            Menu.HealthXe = Health;
            Menu.Car[ID].GetComponent<Car>().HealthXe = Health;
            Menu.EnergyXe = Energy;
            Menu.Car[ID].GetComponent<Car>().Energy = Energy;

        }
        Menu.LblHealth.text = Health.ToString();
        Menu.Health = Health;
        Menu.Dame = Dame;
        Menu.Level = Level;
        Menu.Energy = Energy;
        // Levels are stored from 0 but shown from 1.
        Menu.LblLevel.text = (Level + 1).ToString();
        Menu.LblDame.text = Dame.ToString();
        Menu.LblHealth.text = Health.ToString();
        Menu.LblEnergy.text = Energy.ToString();
        foreach(GameObject e in Menu.Starmenu)
        {
            e.SetActive(false);
        }
        for(int i = 0; i < StarCount; i++)
        {
            Menu.Starmenu[i].SetActive(true);
        }
       
    }
    

    /// <summary>
    /// The explicit values start at 1, but PlayerPrefs keys use the member names, so renaming a
    /// member orphans its saved data.
    /// </summary>
    public enum TypeComponent
    {
        Car = 1,
        Whell = 2,
        Canon = 3,
        Chainsaw = 4,
        Forlift = 5,
        Blade = 6
    }
}
