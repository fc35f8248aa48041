/*
 * Holds the player's coin balance, stored under the "Coin" preference, and shows it on every label
 * in TextCoin. AddCoin and ReduceCoin save the new balance at once and start a coroutine that
 * counts the labels from the previously shown value to the new one.
 */
using System.Collections;
using UnityEngine;
public class CoinControl : MonoBehaviour 
{
	public static CoinControl Coincontrol;
	public UILabel[] TextCoin;
	public int Coin;
	public int CoinBandau;
	void Awake()
	{
		Coincontrol = this;
		Coin=PlayerPrefs.GetInt ("Coin");
		// CoinBandau is the starting point for the next animation, so each change counts up or
		// down from the previous total.
		CoinBandau = Coin;
		foreach (UILabel coin in TextCoin) 
		{
			coin.text =Coin .ToString();
		}


	}
	public void AddCoin(int intcoin,float duration)
	{
		Coin += intcoin;
		PlayerPrefs.SetInt ("Coin", Coin);
		StartCoroutine (CountdownCoin (CoinBandau,Coin,duration));

		CoinBandau = Coin;
	
	}

	public void ReduceCoin(int intcoin,float duration)
	{
		Coin -= intcoin;
		PlayerPrefs.SetInt ("Coin", Coin);
		StartCoroutine (CountdownCoin (CoinBandau,Coin,duration));

		CoinBandau = Coin;
	}
	IEnumerator CountdownCoin(int from,int to, float time)
	{
		float timeStart = Time.time;
		int value = to;

		// The wait is a hundredth of the duration, and Mathf.Lerp clamps its fraction. For 100 to
		// 150 over 0.2s, the labels step through values in between, and once the time has passed
		// they show 150 for the remaining passes.
		for (int t=0; t < 100; t++) 
		{
			// A newer change has moved the balance on, and its own count shows it.
			if (to != Coin)
			{
				yield break;
			}
			if((Time.time - timeStart) < time) {
				yield return new WaitForSeconds(time/100);
				value = (int)Mathf.Lerp(from, to,(Time.time - timeStart) / time);
			}


			foreach (UILabel coin in TextCoin) 
			{
				coin.text = value.ToString();
			}
		}


	}
}
