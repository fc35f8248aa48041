/*
 * Plays the loading animation once and queues a looping idle, then shows the tap-to-play object
 * after eight seconds.
 */
using Spine.Unity;
using UnityEngine;
using System.Collections;

public class Loading : MonoBehaviour 
{
	public SkeletonAnimation anim;
	public GameObject Taptoplay;
	// Use this for initialization
	void Start ()
	{
		anim.state.SetAnimation (0, "loading_screen", false);
		// Idle is queued 8.5 seconds in, so Taptoplay appears half a second before it starts.
		anim.state.AddAnimation (0, "idle", true, 8.5f);
		StartCoroutine (CoroShowTaptoPlay ());
	}
	IEnumerator CoroShowTaptoPlay()
	{
		yield return new WaitForSeconds (8);
		Taptoplay.SetActive (true);
	}
}
