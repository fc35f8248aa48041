/*
 * Loops the Spine "idle" animation and, every 4 or 5 seconds, plays "idle2" once before returning
 * to the looping idle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class CatControl : MonoBehaviour
{
    public SkeletonAnimation anim;
    Coroutine Coro;
    // Start is called before the first frame update
    void Start()
    {
        anim = GetComponent<SkeletonAnimation>();
        anim.state.SetAnimation(0, "idle", true);
        ChangeAnim();
    }

    public void ChangeAnim()
    {
        if (Coro != null)
        {
            StopCoroutine(Coro);
        }
        Coro = StartCoroutine(Changeanim());        
    }    

    /// <summary>
    /// Restarts itself after each cycle and stores the new coroutine in Coro, so ChangeAnim can
    /// stop the running chain before it starts a new one.
    /// </summary>
    IEnumerator Changeanim()
    {
        yield return new WaitForSeconds(Random.Range(4, 6));
        anim.state.SetAnimation(0, "idle2", false);
        // Queues idle to loop again 1.5 seconds after idle2 begins.
        anim.state.AddAnimation(0, "idle", true, 1.5f);
        Coro = StartCoroutine(Changeanim());
    }
}
