/*
 * A tab button in the menu switches the visible scroll view and the selection colours, then resets
 * the current car's preview for the new tab. Start finds the MenuControl and, for the tab whose id
 * is 0, runs ChooseTab at once, so that tab is open when the menu appears. ChooseTab first runs
 * Clickchoose, which swaps scroll views, selects a default entry and updates the info panel. It
 * then restores the car's weapons and wheels, calls SetupCar and refreshes every slot.
 */
using UnityEngine;

public class ChooseTabComponent : MonoBehaviour
{
	private MenuControl Menu;
	public int id;
	public GameObject Choosing;
	// Use this for initialization
	void Start () 
	{
		// Every other method reads Menu, so ChooseTab must not be called on a tab before that
		// tab's Start has run.
		Menu = FindObjectOfType<MenuControl>();
		if(id==0)
		{
			ChooseTab();
		}
	}
	private void Clickchoose()
	{
		Menu.choosingWeapon = false;
		Menu.CurrentChooseWeapon = null;
		// All scroll views are hidden before the one at this tab's id is shown, so id must be a
		// valid index into Menu.Scrollview.
		foreach (GameObject go in Menu.Scrollview) 
		{
			go.SetActive (false);
		}
		Menu. Scrollview[id].SetActive (true);
		Menu.IDtab = id;
		// Every tab in GameControl.gamecontrol.Alltab is set to the non-chosen colour first, so
		// exactly this tab ends up highlighted.
		foreach (ChooseTabComponent item in GameControl.gamecontrol.Alltab) 
		{
			item.Choosing.GetComponent<UISprite>().color = MenuControl.Menu.NonChooseColor;
		}
		Choosing.GetComponent<UISprite>().color = MenuControl.Menu.ChoosingColor;
		Menu.Car[Menu.IDCurrentCar].GetComponent<Car>().HideCancelComponent();
		Menu.Scrollview [id].transform.GetChild (0).transform.GetChild (0).GetComponent<ChooseWeapon>().ChangeTab();
		// Tab 0 selects the child whose index is the saved "Car" preference; every other tab
		// selects its first child.
		if (id == 0)
		{
			Menu.Scrollview [id].transform.GetChild (0).transform.GetChild (PlayerPrefs.GetInt ("Car")).GetComponent<ChooseWeapon> ().SelectWeapon1 ();
		}
		else
		{
			Menu.Scrollview [id].transform.GetChild (0).transform.GetChild (0).GetComponent<ChooseWeapon> ().SelectWeapon1 ();
		}
		// EnableComponentInfo gets the saved car index for tab 0, 0 for tab 3, and 1 for any other
		// id.
		if (id == 0)
		{
			Menu.EnableComponentInfo (id,PlayerPrefs.GetInt("Car"));
		}
		else if (id == 3)
		{
			Menu.EnableComponentInfo (id, 0);
		}
		else
		{
			Menu.EnableComponentInfo (id, 1);
		}
		foreach (GameObject slot in Menu.Car [Menu.IDCurrentCar].GetComponent<Car> ().SlotAtk)
		{
			slot.GetComponent<ChooseSlotComponent> ().ControlCollider ();
		}
		foreach (GameObject slot in Menu.Car [Menu.IDCurrentCar].GetComponent<Car> ().SlotWhell)
		{
			slot.GetComponent<ChooseSlotComponent> ().ControlCollider ();
		}
	}


	public void ChooseTab()
	{
		Clickchoose ();
        
		if(Menu.Car[Menu.IDCurrentCar].GetComponent<Car>().CurrentWeapon1!=null)
		{
			Menu.Car[Menu.IDCurrentCar].GetComponent<Car>().CurrentWeapon1.GetComponent<Weapon>().BeBackOpaCity();

		}
		if(Menu.Car[Menu.IDCurrentCar].GetComponent<Car>().CurrentWeapon2!=null)
		{
			Menu.Car[Menu.IDCurrentCar].GetComponent<Car>().CurrentWeapon2.GetComponent<Weapon>().BeBackOpaCity();

		} 
		if(Menu.Car[Menu.IDCurrentCar].GetComponent<Car>().RigBackWheel!=null)
		{
			Menu.Car[Menu.IDCurrentCar].GetComponent<Car>().RigBackWheel.GetComponent<WheelControl>().TraveAnhTraiThanhpho();
		}
		if(Menu.Car[Menu.IDCurrentCar].GetComponent<Car>().RigFrontWheel!=null)
		{
			Menu.Car[Menu.IDCurrentCar].GetComponent<Car>().RigFrontWheel.GetComponent<WheelControl>().TraveAnhTraiThanhpho();
		}
		// SetupCar runs only after the weapons and wheels that are present have been reset, and
		// the slot colliders are refreshed again after it.
		Menu.Car [Menu.IDCurrentCar].GetComponent<Car> ().SetupCar();
		foreach (GameObject slot in MenuControl.Menu.Car [MenuControl.Menu.IDCurrentCar].GetComponent<Car> ().SlotWhell) 
		{
			slot.GetComponent<ChooseSlotComponent> ().HideEfx();
			slot.GetComponent<ChooseSlotComponent> ().ControlCollider ();

		}
		foreach (GameObject slot in MenuControl.Menu.Car [MenuControl.Menu.IDCurrentCar].GetComponent<Car> ().SlotAtk) 
		{
			slot.GetComponent<ChooseSlotComponent> ().HideEfx();
			slot.GetComponent<ChooseSlotComponent> ().ControlCollider ();

		}
	}
}
