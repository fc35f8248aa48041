/*
 * Slides a masking panel in, drives the shared gear tween from DontDestroy and slides the panel
 * back. The tween is fetched in Start, so PlayTween needs Start to have run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Mask : MonoBehaviour
{
	TweenPosition tween;
	// Use this for initialization
	void Start () 
	{
		tween = GetComponent<TweenPosition>();
	}

	public void PlayTween(int i)
	{
		StartCoroutine (CoroTween (i));
	}
	IEnumerator CoroTween(int i)
	{
		tween.PlayForward ();
		yield return new WaitForSeconds (0.3f);
		// For 1, the gear restarts and plays forward; any other value plays it in reverse. The
		// mask retracts one second later.
		if(i==1)
		{
			DontDestroy.dontdestroy.BanhRang.ResetToBeginning();
			DontDestroy.dontdestroy.BanhRang.PlayForward();
		}
		else
			DontDestroy.dontdestroy.BanhRang.PlayReverse();
		
		yield return new WaitForSeconds (1);

		tween.PlayReverse ();
	}
}
