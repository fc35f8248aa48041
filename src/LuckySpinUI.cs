/*
 * A prize wheel: StartSpin sets the draw weights, picks a prize by weight and starts coroSpin.
 * coroSpin turns the wheel several full turns at base speed, then eases it to a stop on the chosen
 * slot. The prize is chosen before the wheel moves, and the rotation only animates towards it.
 * Reward fills the reward panel from the stored prize. BtnReward adds the prize's num as coins and
 * re-enables the free-spin collider. HideLuckySpin grants the stored prize at once if it
 * interrupts a spin.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

[Serializable]
public class SpinSlot
{
    public SLOT_TYPE sType;
    public int num;
    public float winrate;
    public Transform transfrom;
    public GameObject lightUp;
    /// <summary>
    /// tempWinRate is the weight the draw actually uses; PrepareReward writes it from winrate
    /// before each spin.
    /// </summary>
    public float tempWinRate;
    

    public override string ToString()
    {
        return sType.ToString() + ":" + num + ":" + tempWinRate;
    }
}

public class LuckySpinUI : MonoBehaviour
{
    public SpinSlot[] slots;

    private bool spinning;
    public Transform wheel;
    public GameObject panel;

    private float baseSpeed = 500;

    private Vector3 toPointerDirection = Vector3.up;

    public GameObject groupFreeSpin;

    private Coroutine spinningcoro;

    private SpinSlot savePrize;
    private SpinSlot prizeTrathuong;

    public static LuckySpinUI luckyspin;
    public UILabel lbName;
    public UISprite sprIcon;
    public static int IDtrathuong;
    public GameObject PanelTrathuong;
    public TweenPosition Tween;
    private int phase;
    void Awake()
    {
        luckyspin = this;
    }
    // Use this for initialization
    void Start()
    {

    }
    float spinSpeed = 0;
    // Update is called once per frame
    void Update()
    {
        // The L key starts a spin, but not while one is already running.
        if (Input.GetKeyDown(KeyCode.L) && !spinning)
        {
            StartSpin();
        }


    }
    public void ShowLuckySpin()
    {
        panel.SetActive(true);
        Tween.PlayForward();
        // The free-spin collider is enabled half a second after the panel opens; Invoke finds the
        // method by name, so renaming it breaks the call.
        Invoke("ShowGroupFreeSpin",0.5f);
    }
    void ShowGroupFreeSpin()
    {
        groupFreeSpin.GetComponent<Collider>().enabled = true;
    }
    void HideGroupFreeSpin()
    {
        groupFreeSpin.GetComponent<Collider>().enabled = false;
    }
    public void HideLuckySpin()
    {
        Tween.PlayReverse();
        Invoke("DelayHideLuckySpin",0.3f);
        HideGroupFreeSpin();
        if (spinningcoro != null)
        {
            StopCoroutine(spinningcoro);
        }
        // An interrupted spin still pays out the prize picked in StartSpin, so closing the panel
        // cannot skip a reward.
        if (spinning)
        {
            Reward(savePrize);
            prizeTrathuong = savePrize;
            spinning = false;
        }
    }
    void DelayHideLuckySpin()
    {
        panel.SetActive(false);
    }

    public void SpinWithCoin()
    {
        if (spinning)
        {
            return;
        }
    }

    private float minus = 0;
    private int minuscount = 0;
   
    public void StartSpin()
    {
        HideGroupFreeSpin();
        PrepareReward();

        SpinSlot prize = getRandomPrize();
        savePrize = prize;
        spinning = true;
        spinSpeed = baseSpeed;
        spinningcoro  = StartCoroutine(coroSpin(prize));
    }
    private IEnumerator coroSpin(SpinSlot prize)
    {
        foreach (var slot in slots)
        {
            slot.lightUp.SetActive(false);
        }

        // The int overload of Random.Range excludes the upper bound, so phase one is 720, 1080 or
        // 1440 degrees at base speed.
        float totalAngle = UnityEngine.Random.Range(2,5)*360; // first phase
        float maxTotalAnglePhase2 = 2;  // second phase

        phase = 0;
        while (phase < 2 && spinning)
        {
            float newAngle = spinSpeed * Time.deltaTime;

            wheel.Rotate(new Vector3(0, 0, newAngle));

            totalAngle -= newAngle;

            if (phase == 0)
            {
                if (totalAngle <= 0)
                {
                    // change to phase 2

                    phase = 1;

                    Vector3 wheelPos = wheel.position;
                    Vector3 prizePos = prize.transfrom.position;
                    Vector3 vtoPrize = prizePos - wheelPos;

                    // Vector3.Angle gives 0 to 180 degrees; the cross product's z sign turns it
                    // into a 0 to 360 angle. Anything under 180 gets another full turn, so the
                    // slowdown always covers at least 180 degrees.
                    float angleToPrize = Mathf.Abs(Vector3.Angle(vtoPrize, toPointerDirection));
                    float sign = Vector3.Cross(vtoPrize, toPointerDirection).z;
                    if (angleToPrize < 0) angleToPrize += 360;
                    if (sign < 0) angleToPrize = 360 - angleToPrize;

                    if (angleToPrize < 180) angleToPrize += 360;
                    // The jitter of -5 to 4 degrees keeps the stop from always landing on the
                    // slot's centre.
                    totalAngle = angleToPrize+(UnityEngine.Random.Range(-5, 5));
                    maxTotalAnglePhase2 = totalAngle;
                }

            }
            else
            {
                // Speed falls in line with the angle left. With 300 of 400 degrees remaining it is
                // 500*300/400 = 375 degrees per second, and the wheel stops once it drops below 2
                // or the angle is used up.
                spinSpeed = baseSpeed * totalAngle / maxTotalAnglePhase2;

                if (spinSpeed < 2 || totalAngle <= 0)
                {
                    // stop spin
                    phase = 2;
                }
            }

            // Each later step resumes in the physics step, so the rotation advances per fixed
            // step.
            yield return new WaitForFixedUpdate();
        }

        // show light
        prize.lightUp.SetActive(true);

        Reward(prize);
		prizeTrathuong = prize;
        spinning = false;
    }

    private void Reward(SpinSlot prize)
    {
        string sName = string.Empty;
        string sIcon = string.Empty;
        List<int> hats = new List<int>();
		Debug.Log (prize.num);
        switch (prize.sType)
        {
            case SLOT_TYPE.COIN:
                
                // The icon sprite is picked by threshold: 1200 coins shows "1000", and anything
                // under 500 shows "250".
                if (prize.num >= 1500)
                {
                    sIcon = "1500";
                }
                else if (prize.num >= 1000)
                {
                    sIcon = "1000";
                }
                else if (prize.num >= 500)
                {
                    sIcon = "500";
                }
                else
                {
                    sIcon = "250";
                }



                sName = prize.num +" COINS";
                break;

            // Slots that are not COIN leave the name and icon as empty strings.
            case SLOT_TYPE.WEAPON:
				break;
            case SLOT_TYPE.HAT:
				hats.Add (prize.num);
                break;
        }


        lbName.text = sName;
        sprIcon.spriteName = sIcon;
        sprIcon.MakePixelPerfect();
        ShowTraThuong();

    }
    void ShowTraThuong()
    {
        PanelTrathuong.SetActive(true);
        // The scale tween is reset before playing, so the panel pops in again on every reward.
        PanelTrathuong.GetComponent<TweenScale>().ResetToBeginning();
        PanelTrathuong.GetComponent<TweenScale>().PlayForward();

    }
    private void PrepareReward()
    {
        minuscount = 0;
        minus = 0;       
        foreach (var slot in slots)
        {
            // Only COIN slots have their weight copied from winrate; HAT and PROTECTCHARM slots
            // keep whatever tempWinRate they already hold.
            switch (slot.sType)
            {
                case SLOT_TYPE.COIN:
                    slot.tempWinRate = slot.winrate;
                    break;
                case SLOT_TYPE.HAT:
                    break;
                case SLOT_TYPE.PROTECTCHARM:
                    break;
            }
        }

        // add bonus all others
        float bonus = minus / 5;
        foreach (var slot in slots)
        {
			if (slot.sType == SLOT_TYPE.COIN || slot.sType == SLOT_TYPE.PROTECTCHARM)
                slot.tempWinRate += bonus;
        }
    }

    private SpinSlot getRandomPrize()
    {
        // With int arguments, rand is a whole number from 0 to 99. With weights 50, 30 and 20, a
        // rand of 65 passes the running sum 50 and stops at 80, so the second slot wins. If the
        // weights total no more than rand, the first slot is returned.
        float rand = UnityEngine.Random.Range(0, 100);

        float sum = 0;
        for (int i = 0; i < slots.Length; i++)
        {
            sum += slots[i].tempWinRate;
            if (rand < sum)
            {
                return slots[i];
            }

        }

        // else
        return slots[0];
    }

	public void BtnReward()
	{
		PanelTrathuong.SetActive (false);
		// The payout is the stored prize's num, added as coins over 0.2 seconds.
		CoinControl.Coincontrol.AddCoin(prizeTrathuong.num,0.2f);
		ShowGroupFreeSpin();
	}
}
