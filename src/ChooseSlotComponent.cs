/*
 * Handles a tap on one car slot in the menu, either fitting a wheel or weapon or showing the
 * slot's cancel control. Choose reads the selected car from the "Car" preference. It hides the EFX
 * highlight and resyncs the collider on every wheel and attack slot of the menu's IDCurrentCar
 * car. It then acts by slot type, using the part stats held by the menu (Health, Dame, Energy) and
 * its choosingWeapon flag. A fitted part's index is saved to PlayerPrefs as ID + 1 under a key
 * built from the car ID, and Full with ControlCollider keeps the slot's collider on only while a
 * part is fitted. Whichever branch runs, the car is set up again and its fitted parts return to
 * full opacity.
 */
using System;
using System.Collections;
using UnityEngine;

public class ChooseSlotComponent : MonoBehaviour
{
    /// <summary>
    /// Caches the menu singleton, then sets the collider to match whatever Full holds at startup.
    /// </summary>
    private void Start()
    {
        this.menu = MenuControl.Menu;
        this.ControlCollider();
    }

    /// <summary>
    /// The collider is on only while the slot is Full, so an empty slot's collider stays off;
    /// ShowCancelComponent also switches it off directly.
    /// </summary>
    public void ControlCollider()
    {
        if (this.Full)
        {
            base.GetComponent<Collider>().enabled = true;
        }
        else
        {
            base.GetComponent<Collider>().enabled = false;
        }
    }

    public void ShowEfx()
    {
        this.EFX.SetActive(true);
    }

    public void HideEfx()
    {
        this.EFX.SetActive(false);
    }

    public void Choose()
    {
        // CurrentCar and the joints come from the "Car" preference, while the two highlight loops
        // below walk the slots of the menu's IDCurrentCar car.
        this.CurrentCar = this.menu.Car[PlayerPrefs.GetInt("Car")].transform.GetComponent<Car>();
        this.idCar = this.CurrentCar.IDCar;
        WheelJoint2D[] joints = this.menu.Car[PlayerPrefs.GetInt("Car")].transform.GetComponents<WheelJoint2D>();
        // Every slot loses its highlight and resyncs its collider before this slot acts, so no
        // slot keeps its effect after the tap.
        foreach (GameObject slot in MenuControl.Menu.Car[MenuControl.Menu.IDCurrentCar].GetComponent<Car>().SlotWhell)
        {
            slot.GetComponent<ChooseSlotComponent>().HideEfx();
            slot.GetComponent<ChooseSlotComponent>().ControlCollider();
        }
        foreach (GameObject slot in MenuControl.Menu.Car[MenuControl.Menu.IDCurrentCar].GetComponent<Car>().SlotAtk)
        {
            slot.GetComponent<ChooseSlotComponent>().HideEfx();
            slot.GetComponent<ChooseSlotComponent>().ControlCollider();
        }
        switch (this.type)
        {
            case ChooseSlotComponent.Type.FrontWheel:
                // A wheel slot is fitted when it is empty, or when a part is being chosen even if
                // it is full; a tap on a full slot outside choosing shows its cancel control
                // instead.
                if (!this.Full || MenuControl.Menu.choosingWeapon)
                {
                    Sound.sound.ChangeSound(Sound.sound.Lapdo);
                    // Only one front wheel object stays active: all are hidden, then the one at
                    // this slot's ID is shown and given the menu's Health.
                    foreach (GameObject wheel in this.CurrentCar.FrontWheel)
                    {
                        wheel.SetActive(false);
                    }
                    this.CurrentCar.FrontWheel[this.ID].SetActive(true);
                    this.CurrentCar.FrontWheel[this.ID].GetComponent<WheelControl>().Health = this.menu.Health;
                    this.CurrentCar.IgnoreCollision();
                    // Both coroutines start together: every WheelJoint2D on the car is turned off
                    // after a zero-second wait and back on after 0.01 seconds, around the wheel
                    // swap.
                    base.StartCoroutine(this.ActiveWheel(0f, false));
                    base.StartCoroutine(this.ActiveWheel(0.01f, true));
                    this.CurrentCar.HideColComponent();
                    this.Full = true;
                    // The first WheelJoint2D on the car is connected to the new front wheel's body
                    // whenever the car has any joints; the back wheel path uses the second joint,
                    // so it needs at least two.
                    for (int j = 0; j < joints.Length; j++)
                    {
                        joints[0].connectedBody = this.CurrentCar.FrontWheel[this.ID].GetComponent<Rigidbody2D>();
                    }
                    // Stored as ID + 1, so with slot ID 0 on car 3 the key "FrontWheel3" is set to
                    // 1.
                    PlayerPrefs.SetInt("FrontWheel" + this.idCar.ToString(), this.ID + 1);
                    this.ControlCollider();
                    MenuControl.Menu.choosingWeapon = false;
                }
                else
                {
                    this.ShowCancelComponent();
                }
                break;
            case ChooseSlotComponent.Type.BackWheel:
                // Same steps as the front wheel, applied to the BackWheel objects and the second
                // joint, and saved under "BackWheel" plus the car ID.
                if (!this.Full || MenuControl.Menu.choosingWeapon)
                {
                    Sound.sound.ChangeSound(Sound.sound.Lapdo);
                    foreach (GameObject wheel in this.CurrentCar.BackWheel)
                    {
                        wheel.SetActive(false);
                    }
                    this.CurrentCar.BackWheel[this.ID].SetActive(true);
                    this.CurrentCar.BackWheel[this.ID].GetComponent<WheelControl>().Health = this.menu.Health;
                    this.CurrentCar.IgnoreCollision();
                    base.StartCoroutine(this.ActiveWheel(0f, false));
                    base.StartCoroutine(this.ActiveWheel(0.01f, true));
                    this.CurrentCar.HideColComponent();
                    this.Full = true;
                    for (int k = 0; k < joints.Length; k++)
                    {
                        joints[1].connectedBody = this.CurrentCar.BackWheel[this.ID].GetComponent<Rigidbody2D>();
                    }
                    PlayerPrefs.SetInt("BackWheel" + this.idCar.ToString(), this.ID + 1);
                    this.ControlCollider();
                    MenuControl.Menu.choosingWeapon = false;
                }
                else
                {
                    this.ShowCancelComponent();
                }
                break;
            case ChooseSlotComponent.Type.Weapon1:
                // A weapon slot acts only while a weapon is being chosen; otherwise a full slot
                // shows its cancel control and an empty one does nothing.
                if (MenuControl.Menu.choosingWeapon)
                {
                    // Refitting a full slot first gives the old weapon's Energy1 back to the
                    // budget. With Energy 10, TotalEnergy 7 and Energy1 3, TotalEnergy drops to 4
                    // and RemainedEnergy becomes 6 before the new cost is checked.
                    if (this.Full)
                    {
                        this.CurrentCar.TotalEnergy -= this.CurrentCar.Energy1;
                        this.CurrentCar.RemainedEnergy = this.CurrentCar.Energy - this.CurrentCar.TotalEnergy;
                    }
                    // The new weapon fits only if the remaining budget covers the menu's Energy
                    // cost; otherwise the menu's ScaleEnergy runs and nothing is fitted, though
                    // choosingWeapon is still cleared below.
                    if (this.CurrentCar.RemainedEnergy >= this.menu.Energy)
                    {
                        Sound.sound.ChangeSound(Sound.sound.Lapdo);
                        this.CurrentCar.HideColComponent();
                        this.Full = true;
                        foreach (GameObject weapon in this.CurrentCar.Weapon1)
                        {
                            weapon.SetActive(false);
                        }
                        // The chosen weapon object takes the menu's Dame, Energy and Health, its
                        // index + 1 is saved under "Weapon1" plus the car ID, and it becomes
                        // CurrentWeapon1.
                        this.CurrentCar.Weapon1[this.ID].SetActive(true);
                        this.CurrentCar.Weapon1[this.ID].GetComponent<Weapon>().Dame = this.menu.Dame;
                        this.CurrentCar.Weapon1[this.ID].GetComponent<Weapon>().Energy = this.menu.Energy;
                        this.CurrentCar.Weapon1[this.ID].GetComponent<Weapon>().Health = this.menu.Health;
                        PlayerPrefs.SetInt("Weapon1" + this.idCar.ToString(), this.ID + 1);
                        this.CurrentCar.CurrentWeapon1 = this.CurrentCar.Weapon1[this.ID];
                        this.ControlCollider();
                    }
                    else
                    {
                        this.menu.ScaleEnergy();
                    }
                    MenuControl.Menu.choosingWeapon = false;
                }
                else if (this.Full)
                {
                    this.ShowCancelComponent();
                }
                break;
            case ChooseSlotComponent.Type.Weapon2:
                // Mirrors Weapon1 using Energy2, Weapon2 and CurrentWeapon2, except that a tap
                // outside weapon choosing shows the cancel control even on an empty slot.
                if (MenuControl.Menu.choosingWeapon)
                {
                    if (this.Full)
                    {
                        this.CurrentCar.TotalEnergy -= this.CurrentCar.Energy2;
                        this.CurrentCar.RemainedEnergy = this.CurrentCar.Energy - this.CurrentCar.TotalEnergy;
                    }
                    if (this.CurrentCar.RemainedEnergy >= this.menu.Energy)
                    {
                        Sound.sound.ChangeSound(Sound.sound.Lapdo);
                        this.CurrentCar.HideColComponent();
                        this.Full = true;
                        foreach (GameObject weapon in this.CurrentCar.Weapon2)
                        {
                            weapon.SetActive(false);
                        }
                        this.CurrentCar.Weapon2[this.ID].SetActive(true);
                        this.CurrentCar.Weapon2[this.ID].GetComponent<Weapon>().Dame = this.menu.Dame;
                        this.CurrentCar.Weapon2[this.ID].GetComponent<Weapon>().Energy = this.menu.Energy;
                        this.CurrentCar.Weapon2[this.ID].GetComponent<Weapon>().Health = this.menu.Health;
                        PlayerPrefs.SetInt("Weapon2" + this.idCar.ToString(), this.ID + 1);
                        this.CurrentCar.CurrentWeapon2 = this.CurrentCar.Weapon2[this.ID];
                        this.ControlCollider();
                    }
                    else
                    {
                        this.menu.ScaleEnergy();
                    }
                    MenuControl.Menu.choosingWeapon = false;
                }
                else
                {
                    this.ShowCancelComponent();
                }
                break;
        }

        // SetupCar runs after every tap, whichever branch ran; each fitted weapon and wheel body
        // that exists is then set back to alpha 1.
        this.CurrentCar.SetupCar();
        if (this.CurrentCar.CurrentWeapon1 != null)
        {
            this.CurrentCar.CurrentWeapon1.GetComponent<Weapon>().BeBackOpaCity();
        }
        if (this.CurrentCar.CurrentWeapon2 != null)
        {
            this.CurrentCar.CurrentWeapon2.GetComponent<Weapon>().BeBackOpaCity();
        }
        if (this.CurrentCar.RigBackWheel != null)
        {
            this.CurrentCar.RigBackWheel.GetComponent<WheelControl>().TraveAnhTraiThanhpho();
        }
        if (this.CurrentCar.RigFrontWheel != null)
        {
            this.CurrentCar.RigFrontWheel.GetComponent<WheelControl>().TraveAnhTraiThanhpho();
        }
        // Ends by calling AllChoosingSetactiveFalse on the ChooseWeapon two children deep under
        // the scroll view of the current tab.
        MenuControl.Menu.Scrollview[MenuControl.Menu.IDtab].transform.GetChild(0).transform.GetChild(0).GetComponent<ChooseWeapon>().AllChoosingSetactiveFalse();
    }
    /// <summary>
    /// Hides the cancel control on every attack and wheel slot of CurrentCar, so only this slot's
    /// stays visible. It then turns this slot's collider off until ControlCollider runs again,
    /// which the next Choose on a slot of the current car does.
    /// </summary>
    private void ShowCancelComponent()
    {
        foreach (GameObject slot in this.CurrentCar.SlotAtk)
        {
            slot.GetComponent<ChooseSlotComponent>().CancelComponent.SetActive(false);
        }
        foreach (GameObject slot in this.CurrentCar.SlotWhell)
        {
            slot.GetComponent<ChooseSlotComponent>().CancelComponent.SetActive(false);
        }
        base.GetComponent<Collider>().enabled = false;
        this.CancelComponent.SetActive(true);
    }
    /// <summary>
    /// Looks the joints up again after the wait, from whichever car the "Car" preference names at
    /// that moment, and sets every one to enable.
    /// </summary>
    private IEnumerator ActiveWheel(float time, bool enable)
    {
        yield return new WaitForSeconds(time);
        WheelJoint2D[] joints = MenuControl.Menu.Car[PlayerPrefs.GetInt("Car")].transform.GetComponents<WheelJoint2D>();
        for (int i = 0; i < joints.Length; i++)
        {
            joints[i].enabled = enable;
        }
        yield break;
    }

    /// <summary>
    /// Index into the car's FrontWheel, BackWheel, Weapon1 or Weapon2 array, depending on type.
    /// </summary>
    public int ID;

    public ChooseSlotComponent.Type type;

    private MenuControl menu;

    public GameObject CancelComponent;

    /// <summary>
    /// True while a part is fitted; it drives ControlCollider and decides whether a tap fits a part
    /// or shows the cancel control.
    /// </summary>
    public bool Full;

    public GameObject EFX;

    private Car CurrentCar;

    private int idCar;

    private string Car = "Car";

    /// <summary>
    /// Starts at 1, so a slot left at 0 matches no case in Choose and only the final refresh runs.
    /// </summary>
    public enum Type
    {
        FrontWheel = 1,
        BackWheel,
        Weapon1,
        Weapon2
    }
}
