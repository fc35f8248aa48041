/*
 * Keeps a single DontDestroy instance across scene loads; a later copy destroys its own
 * GameObject. It also forwards mask tweens and hides the loading panel.
 */
using UnityEngine;
			
public class DontDestroy : MonoBehaviour
{
	public static DontDestroy dontdestroy;
	public bool HideIdleMenu;
	public bool ReplayGame;
	public bool Revival;
	public Mask[] Mask;
	public TweenRotation BanhRang;
	public GameObject PanelLoading;
	void Awake()
	{
		if (dontdestroy != null) 
		{
			GameObject.Destroy (this.gameObject);
		} 
		else 
		{
			dontdestroy = this;
			DontDestroyOnLoad (this);
		}
	}

	public void PlayTweenMark (int i)
	{
		foreach (Mask mask in Mask) 
		{
			mask.PlayTween(i);
		}
	}
	public void BtnTaptoPlay ()
	{
		PanelLoading.SetActive (false);
	}
}
