/*
 * Moves a crusher right at speed once its timer has run, and later opens the level's walls. After
 * StartCoroMayNghien is called, movement turns on after 15 seconds. 5.2 seconds after that, if the
 * match is still running, every wall in GameControl loses its collider and plays its animation
 * once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using UnityEngine.Events;

public class MayNghienRacControl : MonoBehaviour
{

    public float speed;
    private bool Enable;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (Enable && MenuControl.isStart)
        {
            // Translate works in local space, so right follows the object's own rotation.
            transform.Translate(Vector3.right * speed * Time.deltaTime);
        }
    }

    IEnumerator Controltime()
    {
        yield return new WaitForSeconds(15);
        Enable = true;
        yield return new WaitForSeconds(5.2f);
        if (MenuControl.isStart)
        {
            foreach (GameObject value in GameControl.gamecontrol.Wall)
            {
                value.GetComponent<Collider2D>().enabled = false;
                value.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "animation", false);
            }
        }
    }

    public void StartCoroMayNghien()
    {
        StartCoroutine(Controltime());
    }
}
