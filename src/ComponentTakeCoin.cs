/*
 * A collectable component whose fill sprite counts up to a target value. When the count completes,
 * it restarts from zero over ten seconds and adds that many coins. ChoosingComponent sets every
 * component in the menu's list back to idle, then plays the touch animation on this one and shows
 * its CommingSoon object.
 */
using Spine.Unity;
using System.Collections;
using UnityEngine;

public class ComponentTakeCoin : MonoBehaviour
{
	public UISprite SpriteCurrentvalue;
	public int TargetValue;
	public int CurrentValue;
	public int Level;
	public UILabel LabelLevel;
	public UILabel LabelCurrentValuePerSec;
	public GameObject CommingSoon;
	public SkeletonAnimation anim;
	void Start ()
	{
		if(anim!=null)
		{
			anim.state.SetAnimation (0, "idle", true);
		}
	}
	float i;
	void Update ()
	{
	}
	IEnumerator CountValue(float from,float to, float time)
	{
		float timeStart = Time.time;
		float value = 0;

		// There is one pass per unit of the target, and each waits time/to, so the fill rises in
		// about `to` steps.
		for (int t=0; t < to; t++) 
		{
			if((Time.time - timeStart) < time) {
				yield return new WaitForSeconds(time/to);
				value = Mathf.Lerp(from, to,(Time.time - timeStart) / time);
			}
			SpriteCurrentvalue.fillAmount=value / to;
		}
		// The exact-equality test holds only after the time has run out, because Lerp clamps its
		// fraction to 1.
		if (value == to) {
			CurrentValue = 0;
			StartCoroutine (CountValue (CurrentValue, TargetValue, 10f));

			CoinControl.Coincontrol.AddCoin((int)to,0.2f);
		}
	}
	public void ChoosingComponent()
	{
		// All entries are reset first, so at most one shows its touch state.
		foreach (var item in MenuControl.Menu.ComponentTakeCoin) 
		{
			item.anim.state.SetAnimation (0, "idle", true);
			item.CommingSoon.SetActive (false);

		}
		if(anim!=null)
		{
			anim.state.SetAnimation (0, "touch", false);
			anim.state.AddAnimation (0, "touch_idle", false,1.1f);

			CommingSoon.SetActive (true);
		}
	}
}
