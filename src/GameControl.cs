/*
 * Runs a match between two cars: listCar[0], which ShadowPlayer follows, and listCar[1], which
 * ShadowEnemy follows. It also drives camera zoom, pan and shake, times the crushers and smoke,
 * and works out the end-of-match coin reward and win-streak bonus. Other scripts reach it through
 * the static gamecontrol field, which Awake sets. The coin methods depend on call order:
 * ShowCoinRecieve sets the base reward, ControlIndexGameplay (via ControlWintreakCount) derives
 * the bonus from that base, and then ShowCoinBonus or the rewarded-ad button credits the coins.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Com.LuisPedroFonseca.ProCamera2D;
using Spine.Unity;
using UnityEngine.Events;

public class GameControl : MonoBehaviour
{
    public static GameControl gamecontrol;
    public MayNghienRacControl[] maynghien;
    public Camera Camera;
    public ChooseTabComponent[] Alltab;
    ProCamera2DShake ShakeCamera;
    public GameObject[] SmokeFallingDown;
    public GameObject[] Wall;
    public int indexWinstreak;
    public UILabel[] LabelWinstreak;
    public UILabel[] LabelBestWinstreak;

    public UILabel LabelCoinRecieve;
    public GameObject BtnX2Coin;
    int CoinReceive;
    int CoinBonus;
    int Coinhientai;
    public GameObject Break;


    [Header("Partical")]
    public GameObject exploreBullet;
    public GameObject exploreGattlingGun;
    public GameObject exploreWall;
    public GameObject EfxChuy;
    public List<GameObject> listCar = new List<GameObject>();



    public GameObject ShadowPlayer;
    public GameObject ShadowEnemy;

    // level
    public int indexGamePlay;
    private void Awake()
    {
        // Only the first instance registers; a later instance stays alive but can't be reached
        // through gamecontrol.
        if (gamecontrol == null)
        {
            gamecontrol = this;
        }
    }

    void Start()
    {
        ShakeCamera = Camera.GetComponent<ProCamera2DShake>();
        // PlayerPrefs returns 0 for a missing key, so a fresh install starts at streak 0 and level
        // 0.
        indexWinstreak = PlayerPrefs.GetInt("Wintreak");
        indexGamePlay = PlayerPrefs.GetInt("indexGamePlay");
        
    }

    private void Update()
    {

        // The shadows copy only the x position of the first two cars and keep a fixed height of
        // -2.68, so listCar needs at least two entries while the match runs.
        if (MenuControl.isStart)
        {
            ShadowPlayer.transform.position = new Vector3(listCar[0].transform.position.x, -2.68f, 0);
            ShadowEnemy.transform.position = new Vector3(listCar[1].transform.position.x, -2.68f, 0);
        }
    }
    /// <summary>
    /// Each crusher starts its own timer; nothing here waits for them.
    /// </summary>
    public void Controlmaynghien()
    {
        foreach (MayNghienRacControl control in maynghien)
        {
            control.StartCoroMayNghien();
        }
    }

    public void StartCoroMayNghien()
    {
        StartCoroutine(EnableMayNghienrac());
    }

    /// <summary>
    /// Thirteen seconds in, if the match is still running, this shakes the camera with preset 3. It
    /// then disables ProCamera2D before moving the camera by hand, and over 0.5 seconds zooms to
    /// size 5.4 and pans to x 0, y 0.
    /// </summary>
    IEnumerator EnableMayNghienrac()
    {
        yield return new WaitForSeconds(13);
        if (MenuControl.isStart)
        {
            ShakeCam(3);
            EnableProcamera(false);
            ScaleCamera(Camera.orthographicSize, 5.4f, 0.5f);
            ChangePosCamera(Camera.transform.position.x, 0f, 0.5f, Camera.transform.position.y, 0);
        }
    }

    /// <summary>
    /// On success the label counts up from the base reward to twice CoinReceive, CoinReceive is
    /// credited once more, and the button hides. On failure the button only hides.
    /// </summary>
    public void BtnWatchVideoToX2Coin()
    {
        UnityEvent success = new UnityEvent();
        success.AddListener(() =>
        {
            StartCoroutine(CountdownCoin(Coinhientai, CoinReceive * 2, 0.2f));
            CoinControl.Coincontrol.AddCoin(CoinReceive, 0.2f);
            BtnX2Coin.SetActive(false);
        });
        UnityEvent fail = new UnityEvent();
        fail.AddListener(() =>
        {
            BtnX2Coin.SetActive(false);
        });
        LormeTix.Bridge.BridgeController.instance.ShowRewardedAd(success, fail);
    }

    

    /// <summary>
    /// Base reward by level: levels 0 and 1 give 1050, and levels 2 to 50 add 50 per level, so
    /// level 10 gives 1550. Above 50 the reward is 5950 plus 100 for each level past 49, so level
    /// 51 gives 6150.
    /// </summary>
    public void ShowCoinRecieve()
    {
        if (indexGamePlay == 0)
        {
            CoinReceive = 1050;
        }
        else if (indexGamePlay == 1)
        {
            CoinReceive = 1050;
        }
        else if (indexGamePlay > 1 && indexGamePlay <= 50)
        {
            CoinReceive = (indexGamePlay * 50) + 1050;
        }
        else
        {
            CoinReceive = 5950 + ((indexGamePlay - 49) * 100);
        }
        LabelCoinRecieve.text = "[b]" + CoinReceive;
        // Coinhientai keeps the base amount so that later count-up animations start from it.
        Coinhientai = CoinReceive;
    }

    /// <summary>
    /// Bonus as a share of CoinReceive by win streak: a streak of 2 gives 20%, 3 gives 40%, 4 gives
    /// 60%, 5 gives 80%, above 5 gives 100%, and anything else gives 0. For example, a streak of 3
    /// on 1550 gives 620. ShowCoinRecieve must run first, otherwise the share is taken from
    /// whatever CoinReceive last held.
    /// </summary>
    public void ControlIndexGameplay()
    {
        if (indexWinstreak == 2)
        {
            CoinBonus = Mathf.RoundToInt(CoinReceive * 0.2f);
        }
        else if (indexWinstreak == 3)
        {
            CoinBonus = Mathf.RoundToInt(CoinReceive * 0.4f);
        }
        else if (indexWinstreak == 4)
        {
            CoinBonus = Mathf.RoundToInt(CoinReceive * 0.6f);
        }
        else if (indexWinstreak == 5)
        {
            CoinBonus = Mathf.RoundToInt(CoinReceive * 0.8f);
        }
        else if (indexWinstreak > 5)
        {
            CoinBonus = CoinReceive;
        }
        else
        {
            CoinBonus = 0;
        }
        MenuControl.Menu.TweenCoinBonus.GetComponent<UILabel>().text = "[b]+ " + CoinBonus;
    }

    /// <summary>
    /// Adds the bonus into CoinReceive and animates the label only when the total now exceeds the
    /// base. The full total is credited either way.
    /// </summary>
    public void ShowCoinBonus()
    {
        CoinReceive = CoinReceive + CoinBonus;
        if (CoinReceive > Coinhientai)
        {
            StartCoroutine(CountdownCoin(Coinhientai, CoinReceive, 0.2f));
        }
        CoinControl.Coincontrol.AddCoin(CoinReceive, 0.2f);
    }

    /// <summary>
    /// Counts the label from from to to in up to 100 steps, waiting time/100 between steps and
    /// lerping by the elapsed fraction. Once time has passed, the remaining steps no longer wait
    /// and repeat the last value.
    /// </summary>
    IEnumerator CountdownCoin(int from, int to, float time)
    {
        float timeStart = Time.time;
        int value = 0;
        for (int i = 0; i < 100; i++)
        {
            if (Time.time - timeStart < time)
            {
                yield return new WaitForSeconds(time / 100);
                value = (int)Mathf.Lerp(from, to, (Time.time - timeStart) / time);
            }
            LabelCoinRecieve.text = "[b]" + value;
            LabelCoinRecieve.gameObject.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
            // The label pops to 1.2 scale at every step and needs a TweenScale component on its
            // object.
            LabelCoinRecieve.gameObject.GetComponent<TweenScale>().PlayForward();
        }
    }

    /// <summary>
    /// Refreshes the bonus label, saves the current streak under "BestWintreak" when it beats the
    /// stored best, then writes both numbers to every linked label. It neither changes nor saves
    /// indexWinstreak itself.
    /// </summary>
    public void ControlWintreakCount()
    {
        ControlIndexGameplay();
        if (indexWinstreak > PlayerPrefs.GetInt("BestWintreak"))
        {
            PlayerPrefs.SetInt("BestWintreak", indexWinstreak);
        }
        foreach (UILabel label in LabelWinstreak)
        {
            label.text = indexWinstreak.ToString();
        }
        foreach (UILabel label in LabelBestWinstreak)
        {
            label.text = "Best Win Streak : " + PlayerPrefs.GetInt("BestWintreak");
        }
    }


    public void EnableProcamera(bool check)
    {
        Camera.GetComponent<ProCamera2D>().enabled = check;
    }

    /// <summary>
    /// Re-enables ProCamera2D, targets the first car and listCar[i], and turns on zoom-to-fit for
    /// those targets.
    /// </summary>
    public void AddtargetProCamera2D(int i)
    {
        EnableProcamera(true);
        Camera.GetComponent<ProCamera2D>().AddCameraTarget(listCar[0].transform);
        Camera.GetComponent<ProCamera2D>().AddCameraTarget(listCar[i].transform);
        Camera.GetComponent<ProCamera2DZoomToFitTargets>().enabled = true;

    }

    public void ScaleCamera(float from, float to, float time)
    {
        StartCoroutine(CoroCameraFollow(from, to, time));
    }

    public void ChangePosCamera(float from, float to, float time, float fromy, float toy)
    {
        // from and to are x positions, fromy and toy are y positions; z is fixed at -10.
        StartCoroutine(CoroPosCameraFollow(from, to, time, fromy, toy));
    }

    /// <summary>
    /// Same stepped lerp as CountdownCoin. value starts at 0, so when time is 0 or less the loop
    /// never waits and sets the orthographic size to 0.
    /// </summary>
    IEnumerator CoroCameraFollow(float from, float to, float time)
    {
        float timeStart = Time.time;
        float value = 0;
        for (int i = 0; i < 100; i++)
        {
            if (Time.time - timeStart < time)
            {
                yield return new WaitForSeconds(time / 100);
                value = Mathf.Lerp(from, to, (Time.time - timeStart) / time);
            }
            Camera.orthographicSize = value;
        }
    }
    IEnumerator CoroPosCameraFollow(float from, float to, float time, float fromy, float toy)
    {
        float timeStart = Time.time;
        float value = 0;
        float value2 = 0;

        for (int i = 0; i < 100; i++)
        {
            if (Time.time - timeStart < time)
            {
                yield return new WaitForSeconds(time / 100);
                value = Mathf.Lerp(from, to, (Time.time - timeStart) / time);
                value2 = Mathf.Lerp(fromy, toy, (Time.time - timeStart) / time);
            }
            Camera.transform.position = new Vector3(value, value2, -10);
        }
    }
    public void ShakeCam(int i)
    {
        ShakeCamera.ShakeUsingPreset(i);
    }

    /// <summary>
    /// Sequence: shadows appear after 0.3 s and smoke 0.2 s later. After another 0.2 s, every car
    /// gets ChangeMusic with the first car's truck value and has its audio set to loop. The smoke
    /// hides 1 s after that.
    /// </summary>
    IEnumerator CoroShowSmoke()
    {
        yield return new WaitForSeconds(0.3f);
        gamecontrol.ShadowPlayer.SetActive(true);
        gamecontrol.ShadowEnemy.SetActive(true);
        yield return new WaitForSeconds(0.2f);
        foreach (GameObject objectsmoke in SmokeFallingDown)
        {
            objectsmoke.SetActive(true);
        }
        yield return new WaitForSeconds(0.2f);
        foreach (GameObject objectcontrol in listCar)
        {
            objectcontrol.GetComponent<Car>().ChangeMusic(listCar[0].GetComponent<Car>().truck);
            objectcontrol.GetComponent<Car>().Audio.loop = true;
        }
        yield return new WaitForSeconds(1);
        foreach (GameObject objectsmoke in SmokeFallingDown)
        {
            objectsmoke.SetActive(false);
        }
    }

    public void ShowSmokeFallingDown()
    {
        StartCoroutine(CoroShowSmoke());
    }

    /// <summary>
    /// Spawns the effect at position with the prefab's rotation, parents it, and destroys it after
    /// time seconds.
    /// </summary>
    public void CreatPartical(GameObject partical, Vector2 position, float time, Transform parent)
    {
        GameObject explore = Instantiate(partical, position, partical.transform.rotation);
        explore.transform.SetParent(parent);
        // Copies the world rotation into the local rotation, so any rotation of the parent now
        // adds on top of it.
        explore.transform.localRotation = explore.transform.rotation;
        Destroy(explore, time);
    }
}
