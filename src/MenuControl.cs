/*
 * Drives the garage menu, the start of a local match against a randomly picked AI car, the win,
 * lose and pause panels, the settings toggles, coin upgrades with a rewarded-ad fallback, and a
 * two-player online mode over Photon. Awake registers the instance in the static Menu field and
 * shows the car saved under the "Car" preference. Start restores sound and music state, connects
 * to Photon, and either shows the idle screen or the menu, replaying a match at once when the
 * persistent DontDestroy object asks for it. A local match runs BtnStartGame, then
 * ControlStartGame after 0.3 s and the panel swap after 0.7 s, then TaptoWatch, whose coroutine
 * frees the car bodies and sets isStart a second later. Ending a match reloads the GameLobby
 * scene, passing ReplayGame, Revival and HideIdleMenu through DontDestroy and the chosen opponent
 * through PlayerPrefs, while online the local car's parts go out as player custom properties and
 * the remote player's properties switch on the matching AI car and parts.
 */
using Photon.Pun;
using Photon.Realtime;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class MenuControl : MonoBehaviourPunCallbacks
{

    /// <summary>
    /// Static handle set in Awake so other scripts can reach this menu; the last MenuControl to
    /// wake overwrites it.
    /// </summary>
    public static MenuControl Menu;
    /// <summary>
    /// Player cars indexed by car ID 0 to 2, the same ID stored under the "Car" preference and used
    /// to index STT and the car entries under the first child of Scrollview[0].
    /// </summary>
    public GameObject[] Car;
    /// <summary>
    /// Opponent cars, picked by a random index 0 to 2 offline or by the remote player's "body"
    /// property online, so their order must line up with Car.
    /// </summary>
    public GameObject[] AI;
    #region Panel
    [Header("Panel")]
    public GameObject PanelIdleMenu;
    public GameObject PanelMenu;
    public GameObject PanelGameplay;
    public GameObject PanelNotEnoughCoin;
    public GameObject PanelWin;
    public GameObject Nutpanelwin;
    public GameObject PanelLose;
    public GameObject NutpanelLose;
    public GameObject PanelPause;
    public GameObject UIIngame;
    public GameObject PanelSetting;
    /// <summary>
    /// Static flag that makes Control ignore garage clicks once a match runs; Start clears it, and
    /// the Delay coroutine and StartgameOnline set it.
    /// </summary>
    public static bool isStart;
    public bool bupbupbup;
    #endregion
    #region Component
    [Header("InfoKhungChonWeapon")]
    public GameObject[] InfoCar;
    [Header("InfoKhungChonWeapon")]
    public GameObject[] InfoChainSaw;
    [Header("InfoKhungChonWeapon")]
    public GameObject[] InfoBlade;
    [Header("InfoKhungChonWeapon")]
    public GameObject[] InfoWheel;
    [Header("InfoKhungChonWeapon")]
    public GameObject[] InfoCanon;
    public GameObject[] Scrollview;
    public bool choosingWeapon;
    public ComponentTakeCoin[] ComponentTakeCoin;
    #endregion
    #region Music
    public GameObject[] ImgSoundOn;
    public GameObject[] ImgSoundOff;
    public GameObject[] ImgMusicOn;
    public GameObject[] ImgMusicOff;
    public GameObject BGMenu;
    #endregion
    /// <summary>
    /// Index of the shown car, kept in 0..2 by BtnNext and BtnBack and written back to the "Car"
    /// preference each time it changes.
    /// </summary>
    public int IDCurrentCar;
    public int IDtab;
    /// <summary>
    /// Garage entry that BtnUpgradeWeapon upgrades; that method does nothing while this is null.
    /// </summary>
    public ChooseWeapon CurrentChooseWeapon;
    public GameObject WeaponDrag;
    public Color ChoosingColor;
    public Color NonChooseColor;
    /// <summary>
    /// One sprite per car, set to "Vongtren" for the shown car and "Vongduoi" for all others.
    /// </summary>
    public UISprite[] STT;
    /// <summary>
    /// Colliders turned off when a local match starts so the raycast in Control can no longer reach
    /// them.
    /// </summary>
    public Collider[] Collider;
    #region Label
    [Header("Label")]
    public UILabel LabelComponentName;
    public UILabel LabelDame;
    public UILabel LabelHealth;
    #endregion
    #region Tween
    [Header("TweenPos")]
    public TweenPosition[] TweenPos;
    public TweenPosition[] TweenPosPanelMenu;
    public TweenAlpha[] TweenAlpha;
    public TweenScale[] TweenBtnMenu;
    public TweenScale TweenKhung;
    public TweenScale TweenKhungPause;
    public TweenScale KhungPanelNotEnough;
    public TweenLetters TweenLabelWinstreak;
    public TweenScale TweenCoinBonus;
    public TweenColor[] TweenEnergy;
    #endregion
    #region Value
    [Header("ValueCar")]
    public int TotalHealth;
    public int TotalDame;
    public int Level;
    public int Health;
    public int Dame;
    public int Energy;

    /// <summary>
    /// Health of the shown car's garage entry, copied whenever BtnNext or BtnBack changes the car.
    /// </summary>
    public int HealthXe;
    public int EnergyXe;
    #endregion
    #region Label
    public UILabel LblTotalHealth;
    public UILabel LblTotalDame;
    public UILabel LblTotalEnergy;
    public UILabel LblLevel;
    public UILabel LblHealth;
    public UILabel LblDame;
    public UILabel LblEnergy;
    public UILabel LblDameIngame;
    public UILabel LblHealthIngame;
    public UILabel LblDameEnemy;
    public UILabel LblHealthEnemy;
    public UILabel LblPriceUnlock;
    public GameObject IconHealth;
    public GameObject IconDame;
    public GameObject IconEnergy;
    public GameObject[] Starmenu;
    #endregion
    #region EFX
    [Header("EFX")]
    public GameObject EFXUpgrade;
    /// <summary>
    /// Offline opponent index, also saved as "IDCarAI" so a revival replays against the same car.
    /// </summary>
    private int rdAI;
    #endregion
    public GameObject PanelTaptoWatch;
    public GameObject KhungLanguage;
    public UILabel LabelCurrentLanguage;
    public ChooseTabComponent ChooseTabCar;
    /// <summary>
    /// Coin reward for watching an ad, computed by ControlCoinWatch just before the not-enough-coin
    /// panel opens.
    /// </summary>
    public int CoinWatchVideo;
    public UILabel LabelCoinWatchVideo;
    /// <summary>
    /// Handle of the running upgrade effect, so a new upgrade can stop the old one first.
    /// </summary>
    Coroutine CoroEFXUpgrade;

    /// <summary>
    /// Cached Car component of the shown car; several methods re-read it from the "Car" preference
    /// before using it.
    /// </summary>
    Car CurrentCar;

    #region Photon
    [Header("Photon")]
    public GameObject PanelQRoom;
    public GameObject PanelShowRoom;
    public GameObject PanelListroom;
    public GameObject TabOnline;
    public UILabel LabelRoomname;
    public UILabel ConnectionStatus;
    public GameObject PlayerPrefabs;
    public UIGrid GridPlayer;
    public UIGrid GridRoom;
    public GameObject RoomPrefabs;
    /// <summary>
    /// Open, visible rooms keyed by room name, updated piece by piece from each lobby room list
    /// update.
    /// </summary>
    Dictionary<string, RoomInfo> cachedRoomList;
    /// <summary>
    /// Opponent index taken from the remote "body" property; the part properties index this car's
    /// part arrays.
    /// </summary>
    int IDAI;
    #endregion
    /// <summary>
    /// Prefix for the connection label that Update refreshes each frame.
    /// </summary>
    private readonly string conectionStatus = "Connection Status : ";
    /// <summary>
    /// Runs before any Start, so Menu and the shown car are ready first; PlayerPrefs.GetInt returns
    /// 0 for a missing "Car" key, so a first run shows car 0.
    /// </summary>
    private void Awake()
    {
        Menu = this;
        IDCurrentCar = PlayerPrefs.GetInt("Car");
        STT[IDCurrentCar].spriteName = "Vongtren";
        Car[IDCurrentCar].SetActive(true);
        // With this set, Photon loads the master client's scene on the other clients in the room.
        PhotonNetwork.AutomaticallySyncScene = true;
        cachedRoomList = new Dictionary<string, RoomInfo>();
        // Shrinks the menu frame on screens wider than 16:9.
        ChangeSizeKhungInfo();

    }
    /// <summary>
    /// Restores settings, connects to Photon and picks which screen to show; CurrentCar is assigned
    /// before ShowPanelMenu and BtnStartGame, which both use it.
    /// </summary>
    void Start()
    {
        Music.music.ChangeMusicBG(Music.music.MusicBg);
        isStart = false;
        // Time.timeScale survives a scene reload, and BtnPause leaves it at 0, so it is reset
        // here.
        Time.timeScale = 1;
        // A stored 0, which is also the default, means sound on: the on images show and
        // Sound.soundOff stays false; music below follows the same rule.
        if (PlayerPrefs.GetInt("sound") == 0){
            ControlBtnSound(true, false);
        }
        else
        {
            ControlBtnSound(false, true);
        }
        Sound.soundOff = PlayerPrefs.GetInt("sound") != 0;

        if(PlayerPrefs.GetInt("music") == 0)
        {
            ControlBtnMusic(true, false);
        }
        else
        {
            ControlBtnMusic(false, true);
        }
        Music.musicOff = PlayerPrefs.GetInt("music") != 0;

        // Connect Online
        PhotonNetwork.ConnectUsingSettings();
        #region panel
        SetActivePanel(PanelQRoom.name);
        #endregion
        CurrentCar = Car[PlayerPrefs.GetInt("Car")].transform.GetComponent<Car>();

        Music.music.Audio.volume = 0.5f;
        // BackToIdleMenu, BtnNextIngame and BtnRevival clear HideIdleMenu so the idle screen
        // slides in; BtnHome and BtnHomeVictory set it so the menu opens directly.
        if (!DontDestroy.dontdestroy.HideIdleMenu)
        {
            PanelIdleMenu.SetActive(true);
            PanelMenu.SetActive(false);
            foreach(TweenPosition tween in TweenPos)
            {
                tween.ResetToBeginning();
                tween.PlayForward();
            }
        }
        else
        {
            ShowPanelMenu();
        }
        // Set by BtnNextIngame and by both revival outcomes before the reload, so the match starts
        // at once; it is cleared afterwards so later reloads do not replay by themselves.
        if (DontDestroy.dontdestroy.ReplayGame)
        {
            BtnStartGame();
            DontDestroy.dontdestroy.ReplayGame = false;
        }
    }
    /// <summary>
    /// Scales the first menu frame by the 16:9 reference aspect divided by the screen aspect, only
    /// when that ratio is below 1. For 2340x1080 the ratio is 1.778 / 2.167 ≈ 0.82, so the frame
    /// shrinks to 82%; a 1024x768 screen gives 1.33 and keeps its size. The z scale is set to 0.
    /// </summary>
    void ChangeSizeKhungInfo()
    {
        float scaleX = (1920f / 1080f) / ((float)Screen.width / (float)Screen.height);
        if(scaleX< 1f)
        {
            TweenPosPanelMenu[0].transform.localScale = new Vector3(scaleX, scaleX, 0);
        }
    }
    /// <summary>
    /// Shows whichever of the health and damage icons has the given name and hides the other; a
    /// name matching neither hides both, and IconEnergy is left alone.
    /// </summary>
    public void SetactiveIcon(string ActiveIcon)
    {
        IconHealth.SetActive(ActiveIcon.Equals(IconHealth.name));
        IconDame.SetActive(ActiveIcon.Equals(IconDame.name));
    }
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.A))
        {
            PlayerPrefs.DeleteAll();
        }
        // Only while the online tab is open, the label shows Photon's current client state each
        // frame.
        if (TabOnline.activeSelf)
        {
            ConnectionStatus.text = conectionStatus + PhotonNetwork.NetworkClientState;
        }
        if (Input.GetKeyDown(KeyCode.Q))
        {
            Application.LoadLevel("GameLobby");
        }
    }
    /// <summary>
    /// Wipes every saved preference, then reloads the lobby scene so everything starts from the
    /// defaults again.
    /// </summary>
    public void ClearData()
    {
        PlayerPrefs.DeleteAll();
        Application.LoadLevel("GameLobby");
    }
    /// <summary>
    /// Returns to the lobby scene, resets the win streak to 0 and saves it under "Wintreak", and
    /// sets HideIdleMenu so Start opens the garage menu rather than the idle screen.
    /// </summary>
    public void BtnHome()
    {
        Application.LoadLevel("GameLobby");
        PhotonNetwork.LeaveRoom();
        DontDestroy.dontdestroy.ReplayGame = false;
        GameControl.gamecontrol.indexWinstreak = 0;
        PlayerPrefs.SetInt("Wintreak", GameControl.gamecontrol.indexWinstreak);
        DontDestroy.dontdestroy.HideIdleMenu = true;
    }
    /// <summary>
    /// Same as BtnHome but keeps the win streak.
    /// </summary>
    public void BtnHomeVictory()
    {
        Application.LoadLevel("GameLobby");
        PhotonNetwork.LeaveRoom();
        DontDestroy.dontdestroy.ReplayGame = false;
        DontDestroy.dontdestroy.HideIdleMenu = true;
    }
    /// <summary>
    /// Freezes game time with a time scale of 0 and shows only the pause panel; BtnResume restores
    /// a scale of 1.
    /// </summary>
    public void BtnPause()
    {
        TweenKhungPause.ResetToBeginning();
        TweenKhungPause.PlayForward();
        Time.timeScale = 0;
        SetActivePanelIngame(PanelPause.name);
    }
    public void BtnResume()
    {
        Time.timeScale = 1;
        PanelPause.SetActive(false);
    }
    /// <summary>
    /// Starts a local match: shows an interstitial ad from the ad bridge, runs ControlStartGame
    /// after 0.3 s to place the cars, and swaps to the gameplay panels after 0.7 s. The cars do not
    /// move until TaptoWatch.
    /// </summary>
    public void BtnStartGame()
    {
        LormeTix.Bridge.BridgeController.instance.ShowIntersitialAd();

        // The mark tween is skipped on a replay.
        if (!DontDestroy.dontdestroy.ReplayGame)
        {
            DontDestroy.dontdestroy.PlayTweenMark(1);
        }
        StartCoroutine(DelayStartGame());
        Invoke("ControlStartGame", 0.3f);
        Car[IDCurrentCar].GetComponent<Car>().EFXSao.SetActive(false);
        // Physics.Raycast ignores disabled colliders, so garage slot clicks in Control stop
        // working for the match.
        foreach(Collider col in Collider)
        {
            col.enabled = false;
        }
    }
    /// <summary>
    /// The 0.7 s wait keeps the menu up while the cars are set; ControlStartGame has already run by
    /// the time the panels swap.
    /// </summary>
    private IEnumerator DelayStartGame()
    {
        yield return new WaitForSeconds(0.7f);
        PanelMenu.SetActive(false);
        PanelGameplay.SetActive(true);
        UIIngame.SetActive(true);
    }
    /// <summary>
    /// Sets up both cars for a local match without moving them: picks the opponent, adds both cars
    /// to listCar, places and mirrors the player car, and prepares its weapons, wheels and in-game
    /// labels.
    /// </summary>
    void ControlStartGame()
    {
        BGMenu.SetActive(false);
        // A fresh match draws the opponent with Random.Range(0, 3), giving 0, 1 or 2, and saves it
        // under "IDCarAI"; a revival reads that saved index so the player faces the same car
        // again. Either way listCar gets the player car first and the opponent second.
        if (!DontDestroy.dontdestroy.Revival)
        {
            int rd = UnityEngine.Random.Range(0, 3);
            AI[rd].SetActive(true);
            rdAI = rd;
            GameControl.gamecontrol.listCar.Add(Car[IDCurrentCar]);
            GameControl.gamecontrol.listCar.Add(AI[rd]);
            AI[rd].GetComponent<Car>().HideSlot();
            PlayerPrefs.SetInt("IDCarAI",rdAI);
        }
        else
        {
            rdAI = PlayerPrefs.GetInt("IDCarAI");
            AI[rdAI].SetActive(true);
            GameControl.gamecontrol.listCar.Add(Car[IDCurrentCar]);
            GameControl.gamecontrol.listCar.Add(AI[rdAI]);
            AI[rdAI].GetComponent<Car>().HideSlot();
        }
        // Calls BeBackOpaCity on each equipped weapon; empty slots are null and skipped.
        if (CurrentCar.CurrentWeapon1 !=null)
        {
            CurrentCar.CurrentWeapon1.GetComponent<Weapon>().BeBackOpaCity();
        }
        if (CurrentCar.CurrentWeapon2 != null)
        {
            CurrentCar.CurrentWeapon2.GetComponent<Weapon>().BeBackOpaCity();
        }

        GameControl.gamecontrol.AddtargetProCamera2D(1);
        Car[IDCurrentCar].GetComponent<Car>().HideSlot();
        // Moves the player car to x = -5 at its current height; the negative x scale mirrors it at
        // 0.4 size.
        Car[IDCurrentCar].transform.position = new Vector3(-5, Car[IDCurrentCar].transform.position.y, 0);
        Car[IDCurrentCar].transform.localScale = new Vector3(-0.4f, 0.4f, 1);

        // Only blade weapons get ChangeSizeTrailRenderer, and only in slots that hold a weapon.
        if (Car[IDCurrentCar].GetComponent<Car>().CurrentWeapon1 != null &&
            Car[IDCurrentCar].GetComponent<Car>().CurrentWeapon1.GetComponent<Weapon>().WeaponType ==
            Weapon.Type.Blade)
        {
            Car[IDCurrentCar].GetComponent<Car>().CurrentWeapon1.GetComponent<Weapon>().ChangeSizeTrailRenderer();
        }
        if (Car[IDCurrentCar].GetComponent<Car>().CurrentWeapon2 != null &&
            Car[IDCurrentCar].GetComponent<Car>().CurrentWeapon2.GetComponent<Weapon>().WeaponType ==
            Weapon.Type.Blade)
        {
            Car[IDCurrentCar].GetComponent<Car>().CurrentWeapon2.GetComponent<Weapon>().ChangeSizeTrailRenderer();
        }


        // Leaving the idle screen also lowers the music volume from 0.5 to 0.3, the level the menu
        // uses.
        if (PanelIdleMenu.activeSelf)
        {
            PanelIdleMenu.SetActive(false);
            Music.music.Audio.volume = 0.3f;
        }

        // Each wheel slot may be empty; for a filled one the rotation tween is turned off before
        // WheelControl.TraveAnhTraiThanhpho is called.
        if (Car[IDCurrentCar].GetComponent<Car>().RigBackWheel != null)
        {
            Car[IDCurrentCar].GetComponent<Car>().RigBackWheel.GetComponent<TweenRotation>().enabled = false;
            Car[IDCurrentCar].GetComponent<Car>().RigBackWheel.GetComponent<WheelControl>().TraveAnhTraiThanhpho();
        }
        if (Car[IDCurrentCar].GetComponent<Car>().RigFrontWheel != null)
        {
            Car[IDCurrentCar].GetComponent<Car>().RigFrontWheel.GetComponent<TweenRotation>().enabled = false;
            Car[IDCurrentCar].GetComponent<Car>().RigFrontWheel.GetComponent<WheelControl>().TraveAnhTraiThanhpho();
        }

        // The in-game labels show the player car's Dame and Health values as they stand at setup.
        LblDameIngame.text = Car[IDCurrentCar].GetComponent<Car>().Dame.ToString();
        LblHealthIngame.text = Car[IDCurrentCar].GetComponent<Car>().Health.ToString();
    }
    /// <summary>
    /// Begins the fight on tap: hides the prompt, calls the GameControl start routines and runs
    /// Delay.
    /// </summary>
    public void TaptoWatch()
    {
        PanelTaptoWatch.SetActive(false);
        GameControl.gamecontrol.Controlmaynghien();
        GameControl.gamecontrol.StartCoroMayNghien();
        StartCoroutine(Delay());
        GameControl.gamecontrol.ShowSmokeFallingDown();
    }

    /// <summary>
    /// Hands every car in listCar to physics at once, then after one second sets isStart and gives
    /// the player car and the opponent start speeds with opposite signs. Both cars must already be
    /// in listCar, which ControlStartGame ensures.
    /// </summary>
    IEnumerator Delay ()
    {
        foreach(GameObject car in GameControl.gamecontrol.listCar)
        {
            car.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
        }
        yield return new WaitForSeconds(1f);
        // đẩy xe
        isStart = true;
        Car[IDCurrentCar].GetComponent<AI>().ChangeSpeedStartGame(-200, -400,-600);
        AI[rdAI].GetComponent<AI>().ChangeSpeedStartGame(200, 400, 600);
        bupbupbup = true;
    }
    /// <summary>
    /// Shows at most one of the win, lose and pause panels; a name matching none hides all three.
    /// </summary>
    public void SetActivePanelIngame(string activePanel)
    {
        PanelWin.SetActive(activePanel.Equals(PanelWin.name));
        PanelLose.SetActive(activePanel.Equals(PanelLose.name));
        PanelPause.SetActive(activePanel.Equals(PanelPause.name));
    }
    /// <summary>
    /// The panel swap waits one second inside Chuyencanh, while the volume, the camera size of 5.4
    /// and the looping engine sound change at once; equipped chainsaws start their own weapon
    /// sound.
    /// </summary>
    public void ShowPanelMenu()
    {
        StartCoroutine(Chuyencanh(true, false));
        Music.music.Audio.volume = 0.3f;
        DontDestroy.dontdestroy.PlayTweenMark(1);
        GameControl.gamecontrol.Camera.orthographicSize = 5.4f;
        CurrentCar.ChangeMusic(CurrentCar.truck);
        CurrentCar.Audio.loop = true;
        if(CurrentCar.CurrentWeapon1!=null && CurrentCar.CurrentWeapon1.GetComponent<Weapon>().WeaponType == Weapon.Type.Chainsaw)
        {
            CurrentCar.CurrentWeapon1.GetComponent<Weapon>().Audio.clip = CurrentCar.CurrentWeapon1.GetComponent<Weapon>().AudioWeapon;
            CurrentCar.CurrentWeapon1.GetComponent<Weapon>().Audio.Play();
        }
        if (CurrentCar.CurrentWeapon2 != null && CurrentCar.CurrentWeapon2.GetComponent<Weapon>().WeaponType == Weapon.Type.Chainsaw)
        {
            CurrentCar.CurrentWeapon2.GetComponent<Weapon>().Audio.clip = CurrentCar.CurrentWeapon2.GetComponent<Weapon>().AudioWeapon;
            CurrentCar.CurrentWeapon2.GetComponent<Weapon>().Audio.Play();
        }
    }
    /// <summary>
    /// Waits one second, then sets both panels and replays the entrance tweens of the one shown;
    /// when both flags are true only the idle tweens play, and with both false nothing is tweened.
    /// </summary>
    IEnumerator Chuyencanh(bool showMenu, bool showIdleMenu)
    {
        yield return new WaitForSeconds(1f);
        PanelMenu.SetActive(showMenu);
        PanelIdleMenu.SetActive(showIdleMenu);
        if (showIdleMenu)
        {
            foreach (TweenPosition tween in TweenPos)
            {
                tween.ResetToBeginning();
                tween.PlayForward();
            }
        }
        else if (showMenu)
        {
            foreach(TweenPosition tweenpos in TweenPosPanelMenu)
            {
                tweenpos.ResetToBeginning();
                tweenpos.PlayForward();
            }
            foreach (TweenAlpha tweenalpha in TweenAlpha)
            {
                tweenalpha.ResetToBeginning();
                tweenalpha.PlayForward();
            }
        }
    }
    /// <summary>
    /// Reverse of ShowPanelMenu: reloads CurrentCar from the preference, slides back to the idle
    /// screen after a second, raises the volume to 0.5, and silences the engine and chainsaw sounds
    /// by clearing their clips and looping. Clearing HideIdleMenu keeps the idle screen on the next
    /// scene load.
    /// </summary>
    public void BackToIdleMenu()
    {
        CurrentCar = Car[PlayerPrefs.GetInt("Car")].transform.GetComponent<Car>();
        StartCoroutine(Chuyencanh(false, true));
        foreach(TweenScale tween in TweenBtnMenu)
        {
            tween.PlayForward();
        }
        DontDestroy.dontdestroy.PlayTweenMark(2);
        DontDestroy.dontdestroy.HideIdleMenu = false;
        Music.music.Audio.volume = 0.5f;
        CurrentCar.ChangeMusic(null);
        if (CurrentCar.CurrentWeapon1 != null && CurrentCar.CurrentWeapon1.GetComponent<Weapon>().WeaponType == Weapon.Type.Chainsaw)
        {
            CurrentCar.CurrentWeapon1.GetComponent<Weapon>().Audio.clip = null;
        }
        if (CurrentCar.CurrentWeapon2 != null && CurrentCar.CurrentWeapon2.GetComponent<Weapon>().WeaponType == Weapon.Type.Chainsaw)
        {
            CurrentCar.CurrentWeapon2.GetComponent<Weapon>().Audio.clip = null;
        }
        CurrentCar.Audio.loop = false;
    }
    public void BtnSetting()
    {
        PanelSetting.SetActive(true);
        TweenKhung.ResetToBeginning();
        TweenKhung.PlayForward();
    }
    /// <summary>
    /// The back button closes the language box first when it is open, so leaving from the language
    /// list takes two presses.
    /// </summary>
    public void BtnBackSetting()
    {
        if (KhungLanguage.activeSelf)
        {
            KhungLanguage.SetActive(false);
        }
        else
        {
            PanelSetting.SetActive(false);
        }
    
    }
    /// <summary>
    /// Sets every on image to showOn and every off image to showOff; callers pass opposite values.
    /// </summary>
    void ControlBtnSound(bool showOn, bool showOff)
    {
        foreach(GameObject img in ImgSoundOn)
        {
            img.SetActive(showOn);
        }
        foreach (GameObject img in ImgSoundOff)
        {
            img.SetActive(showOff);
        }
    }
    void ControlBtnMusic(bool showOn, bool showOff)
    {
        foreach (GameObject img in ImgMusicOn)
        {
            img.SetActive(showOn);
        }
        foreach (GameObject img in ImgMusicOff)
        {
            img.SetActive(showOff);
        }
    }
    /// <summary>
    /// Toggles sound: a stored 0 becomes 1 (off) and any other value becomes 0 (on), keeping
    /// Sound.soundOff and the button images in step with the preference.
    /// </summary>
    public void BtnSound()
    {
        if(PlayerPrefs.GetInt("sound") == 0)
        {
            ControlBtnSound(false, true);
            Sound.soundOff = true;
            PlayerPrefs.SetInt("sound", 1);
        }
        else
        {
            ControlBtnSound(true, false);
            Sound.soundOff = false;
            PlayerPrefs.SetInt("sound", 0);
        }
    }
    /// <summary>
    /// Same toggle for music, kept in step with Music.musicOff.
    /// </summary>
    public void BtnMusic()
    {
        if (PlayerPrefs.GetInt("music") == 0)
        {
            ControlBtnMusic(false, true);
            Music.musicOff = true;
            PlayerPrefs.SetInt("music", 1);
        }
        else
        {
            ControlBtnMusic(true, false);
            Music.musicOff = false;
            PlayerPrefs.SetInt("music", 0);
        }
    }
    public void BtnLanguage()
    {
        KhungLanguage.SetActive(true);

    }
    /// <summary>
    /// Shows the next car in the cycle 0 → 1 → 2 → 0; an ID outside 0..2 falls through the switch
    /// unchanged. After hiding all cars it activates the new one, saves it under "Car", reads its
    /// health, moves the STT highlight, selects its garage entry and rebuilds it with SetupCar.
    /// </summary>
    public void BtnNext()
    {
        foreach (GameObject car in Car)
        {
            car.SetActive(false);
        }
        switch (IDCurrentCar)
        {
            case 0:
                IDCurrentCar++;
                break;
            case 1:
                IDCurrentCar++;
                break;
            case 2:
                IDCurrentCar=0;
                break;             
        }
        CurrentCar = Car[IDCurrentCar].GetComponent<Car>();
        // IgnoreCollision and HideCancelComponent run before the car is activated.
        CurrentCar.IgnoreCollision();
        CurrentCar.HideCancelComponent();
        CurrentCar.gameObject.SetActive(true);
        PlayerPrefs.SetInt("Car", IDCurrentCar);
        // The car entries must sit under Scrollview[0]'s first child in car ID order for this
        // lookup and the SelectWeapon call below.
        HealthXe = Scrollview[0].transform.GetChild(0).transform.GetChild(IDCurrentCar).GetComponent<ChooseWeapon>().Health;
        foreach(UISprite sprite in STT)
        {
            sprite.spriteName = "Vongduoi";
        }
        STT[IDCurrentCar].spriteName = "Vongtren";
        ChooseTabCar.ChooseTab();
        Scrollview[0].transform.GetChild(0).transform.GetChild(IDCurrentCar).GetComponent<ChooseWeapon>().SelectWeapon();
        CurrentCar.SetupCar();
        CurrentCar.ChangeMusic(CurrentCar.truck);
        CurrentCar.Audio.loop = true;
    }
    /// <summary>
    /// Mirror of BtnNext cycling backward, 0 → 2, 2 → 1, 1 → 0, with the same refresh steps.
    /// </summary>
    public void BtnBack()
    {
        foreach (GameObject car in Car)
        {
            car.SetActive(false);
        }

        switch (IDCurrentCar)
        {
            case 0:
                IDCurrentCar = 2;
                break;
            case 1:
                IDCurrentCar--;
                break;
            case 2:
                IDCurrentCar--;
                break;
        }
        CurrentCar = Car[IDCurrentCar].GetComponent<Car>();
        CurrentCar.IgnoreCollision();
        CurrentCar.HideCancelComponent();
        CurrentCar.gameObject.SetActive(true);
        PlayerPrefs.SetInt("Car", IDCurrentCar);
        HealthXe = Scrollview[0].transform.GetChild(0).transform.GetChild(IDCurrentCar).GetComponent<ChooseWeapon>().Health;
        foreach (UISprite sprite in STT)
        {
            sprite.spriteName = "Vongduoi";
        }
        STT[IDCurrentCar].spriteName = "Vongtren";
        ChooseTabCar.ChooseTab();
        Scrollview[0].transform.GetChild(0).transform.GetChild(IDCurrentCar).GetComponent<ChooseWeapon>().SelectWeapon();
        CurrentCar.SetupCar();
        CurrentCar.ChangeMusic(CurrentCar.truck);
        CurrentCar.Audio.loop = true;
    }
    /// <summary>
    /// Moves to the next match by reloading the lobby scene with ReplayGame set, so Start calls
    /// BtnStartGame; this method does not touch Revival.
    /// </summary>
    public void BtnNextIngame()
    {
        LormeTix.Bridge.BridgeController.instance.ShowIntersitialAd();

        Application.LoadLevel("GameLobby");
        PhotonNetwork.LeaveRoom();
        DontDestroy.dontdestroy.ReplayGame = true;
        DontDestroy.dontdestroy.PlayTweenMark(1);
        DontDestroy.dontdestroy.HideIdleMenu = false;
    }
    /// <summary>
    /// Offers a rewarded ad; both outcomes reload into a replayed match, but only success sets
    /// Revival so ControlStartGame reuses the opponent saved under "IDCarAI".
    /// </summary>
    public void BtnRevival()
    {  
        UnityEvent success = new UnityEvent();
        success.AddListener(() => {
            Application.LoadLevel("GameLobby");
            PhotonNetwork.LeaveRoom();
            DontDestroy.dontdestroy.ReplayGame = true;
            DontDestroy.dontdestroy.PlayTweenMark(1);
            DontDestroy.dontdestroy.Revival = true;
        });
        UnityEvent fail = new UnityEvent();
        fail.AddListener(() => {
            Application.LoadLevel("GameLobby");
            PhotonNetwork.LeaveRoom();
            DontDestroy.dontdestroy.ReplayGame = true;
            DontDestroy.dontdestroy.PlayTweenMark(1);
        });

        LormeTix.Bridge.BridgeController.instance.ShowRewardedAd(success, fail);

        DontDestroy.dontdestroy.HideIdleMenu = false;
    }
    /// <summary>
    /// Resets each ComponentTakeCoin: loops the Spine animation "idle" on track 0 and hides its
    /// CommingSoon object.
    /// </summary>
    public void CancelChooseHouse ()
    {
        foreach (ComponentTakeCoin item in ComponentTakeCoin)
        {
            item.anim.state.SetAnimation(0, "idle", true);
            item.CommingSoon.SetActive(false);
        }
    }
    /// <summary>
    /// Plays the Spine "upgrade" animation once on track 0 and hides the effect 1.5 s later.
    /// </summary>
    IEnumerator ShowEfxUpgrade()
    {
        EFXUpgrade.SetActive(true);
        EFXUpgrade.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "upgrade", false);
        yield return new WaitForSeconds(1.5f);
        EFXUpgrade.SetActive(false);
    }
    /// <summary>
    /// The reward grows by 85 coins per indexGamePlay step from a base of 650; for indexGamePlay 3
    /// that is 3 × 85 + 650 = 905, shown as "905 coins".
    /// </summary>
    void ControlCoinWatch()
    {
        CoinWatchVideo = GameControl.gamecontrol.indexGamePlay * 85 + 650;
        LabelCoinWatchVideo.text = CoinWatchVideo.ToString() + " coins";
    }
    /// <summary>
    /// Upgrades the selected garage entry when coins suffice, then copies its new stats into the
    /// equipped part that matches it and rebuilds the car with SetupCar.
    /// </summary>
    public void BtnUpgradeWeapon()
    {
        CurrentCar = Car[PlayerPrefs.GetInt("Car")].transform.GetComponent<Car>();

        if (CurrentChooseWeapon == null)
        {
            return;
        }
        // With too few coins the ad reward is priced first and the not-enough panel pops in;
        // nothing is upgraded and SetupCar is not called.
        if(CoinControl.Coincontrol.Coin < CurrentChooseWeapon.PriceUnlock)
        {
            ControlCoinWatch();
            PanelNotEnoughCoin.SetActive(true);
            KhungPanelNotEnough.ResetToBeginning();
            KhungPanelNotEnough.PlayForward();
            return;
        }
        
        if (CurrentChooseWeapon != null)
        {
            CurrentChooseWeapon.Upgrade();

            // Stopping the earlier effect coroutine keeps its delayed SetActive(false) from hiding
            // the new effect early.
            if (CoroEFXUpgrade != null)
            {
                StopCoroutine(CoroEFXUpgrade);
            }
            CoroEFXUpgrade = StartCoroutine(ShowEfxUpgrade());

            // Wheels match by WheelControl.ID against the entry's ID and weapons by GameObject
            // name; a car entry sets the car's Health directly.
            if (CurrentChooseWeapon.Type == ChooseWeapon.TypeComponent.Whell)
            {
                if (CurrentCar.RigFrontWheel != null && CurrentCar.RigFrontWheel.GetComponent<WheelControl>().ID == CurrentChooseWeapon.ID)
                {
                    CurrentCar.RigFrontWheel.GetComponent<WheelControl>().Health = CurrentChooseWeapon.Health;
                }
                if (CurrentCar.RigBackWheel != null && CurrentCar.RigBackWheel.GetComponent<WheelControl>().ID == CurrentChooseWeapon.ID)
                {
                    CurrentCar.RigBackWheel.GetComponent<WheelControl>().Health = CurrentChooseWeapon.Health;
                }
            }
            else if (CurrentChooseWeapon.Type == ChooseWeapon.TypeComponent.Car)
            {
                CurrentCar.Health = CurrentChooseWeapon.Health;
            }
            else
            {

                if (CurrentCar.CurrentWeapon1 != null && CurrentCar.CurrentWeapon1.name == CurrentChooseWeapon.name)
                {
                    CurrentCar.CurrentWeapon1.GetComponent<Weapon>().Dame = CurrentChooseWeapon.Dame;
                    CurrentCar.CurrentWeapon1.GetComponent<Weapon>().Health = CurrentChooseWeapon.Health;
                }
                if (CurrentCar.CurrentWeapon2 != null && CurrentCar.CurrentWeapon2.name == CurrentChooseWeapon.name)
                {
                    CurrentCar.CurrentWeapon2.GetComponent<Weapon>().Dame = CurrentChooseWeapon.Dame;
                    CurrentCar.CurrentWeapon2.GetComponent<Weapon>().Health = CurrentChooseWeapon.Health;
                }
            }
        }

        CurrentCar.SetupCar();
    }
    public void HidePanelNotEnough()
    {
        PanelNotEnoughCoin.SetActive(false);
    }
    /// <summary>
    /// Success grants the amount ControlCoinWatch last computed, with 0.2 passed to AddCoin;
    /// success and failure both close the not-enough panel.
    /// </summary>
    public void WatchVideoForCoin()
    {
        UnityEvent success = new UnityEvent();
        success.AddListener(() => {
            CoinControl.Coincontrol.AddCoin(CoinWatchVideo, 0.2f);
            PanelNotEnoughCoin.SetActive(false);
        });
        UnityEvent fail = new UnityEvent();
        fail.AddListener(() => {
            PanelNotEnoughCoin.SetActive(false);
        });
        LormeTix.Bridge.BridgeController.instance.ShowRewardedAd(success, fail);
    }
    /// <summary>
    /// Hides every info box, then shows one: types 0 (InfoCar) and 3 (InfoWheel) use id as the
    /// index, while types 1, 2 and 4 subtract one, so type 2 with id 1 shows InfoBlade[0]. Any
    /// other type leaves the boxes as they were.
    /// </summary>
    public void EnableComponentInfo(int type, int id)
    {
        switch (type)
        {
            case 0:
                HideAllComponent();
                InfoCar[id].SetActive(true);
                break;
            case 1:
                HideAllComponent();
                InfoChainSaw[id-1].SetActive(true);
                break;
            case 2:
                HideAllComponent();
                InfoBlade[id-1].SetActive(true);
                break;
            case 3:
                HideAllComponent();
                InfoWheel[id].SetActive(true);
                break;
            case 4:
                HideAllComponent();
                InfoCanon[id-1].SetActive(true);
                break;
        }
    }
    void HideAllComponent()
    {
        foreach (GameObject item in InfoCar)
        {
            item.SetActive(false);
        }
        foreach (GameObject item in InfoChainSaw)
        {
            item.SetActive(false);
        }
        foreach (GameObject item in InfoBlade)
        {
            item.SetActive(false);
        }
        foreach (GameObject item in InfoWheel)
        {
            item.SetActive(false);
        }
        foreach (GameObject item in InfoCanon)
        {
            item.SetActive(false);
        }
    }
    /// <summary>
    /// Handles a garage click: a ray from the mouse through Camera.main hits the first 3D collider.
    /// Colliders without "Cancel" in their name must carry ChooseSlotComponent; the four cancel
    /// colliders empty their slot instead. Clicks are ignored once isStart is set.
    /// </summary>
    public void Control()
    {
        if (isStart)
        {
            return;
        }
        RaycastHit hitInfo;
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

        if (Physics.Raycast(ray, out hitInfo) && hitInfo.collider != null)
        {
            if (!hitInfo.collider.name.Contains("Cancel"))
            {
                hitInfo.collider.GetComponent<ChooseSlotComponent>().Choose();

            }
            else
            {
                // Re-reads the shown car from the preference so the slot arrays belong to the car
                // on screen.
                CurrentCar = Car[PlayerPrefs.GetInt("Car")].transform.GetComponent<Car>();
                if (hitInfo.collider.name.Equals("CancelWeapon1"))
                {
                    foreach (GameObject item in CurrentCar.Weapon1)
                    {
                        item.SetActive(false);
                    }
                    // Storing 10 marks the slot empty for this car, under the part name followed
                    // by car ID + 1; car 1 clearing weapon 1 writes "Weapon12" = 10.
                    PlayerPrefs.SetInt("Weapon1" + (IDCurrentCar + 1).ToString(), 10);
                    CurrentCar.CurrentWeapon1 = null;
                    hitInfo.collider.gameObject.SetActive(false);
                    // The parent slot is marked not full and ControlCollider is called so the slot
                    // can take a new part.
                    hitInfo.collider.transform.parent.GetComponent<ChooseSlotComponent>().Full = false;
                    hitInfo.collider.transform.parent.GetComponent<ChooseSlotComponent>().ControlCollider();
                }
                else if (hitInfo.collider.name.Equals("CancelWeapon2"))
                {
                    foreach (GameObject item in CurrentCar.Weapon2)
                    {
                        item.SetActive(false);
                    }
                    PlayerPrefs.SetInt("Weapon2" + (IDCurrentCar + 1).ToString(), 10);
                    CurrentCar.CurrentWeapon2 = null;
                    hitInfo.collider.gameObject.SetActive(false);
                    hitInfo.collider.transform.parent.GetComponent<ChooseSlotComponent>().Full = false;
                    hitInfo.collider.transform.parent.GetComponent<ChooseSlotComponent>().ControlCollider();

                }
                else if (hitInfo.collider.name.Equals("CancelWheel1"))
                {
                    foreach (GameObject item in CurrentCar.FrontWheel)
                    {
                        item.SetActive(false);
                    }
                    PlayerPrefs.SetInt("FrontWheel" + (IDCurrentCar + 1).ToString(), 10);
                    CurrentCar.RigFrontWheel = null;
                    hitInfo.collider.gameObject.SetActive(false);
                    hitInfo.collider.transform.parent.GetComponent<ChooseSlotComponent>().Full = false;
                    hitInfo.collider.transform.parent.GetComponent<ChooseSlotComponent>().ControlCollider();

                }
                else if (hitInfo.collider.name.Equals("CancelWheel2"))
                {
                    foreach (GameObject item in CurrentCar.BackWheel)
                    {
                        item.SetActive(false);
                    }
                    PlayerPrefs.SetInt("BackWheel" + (IDCurrentCar + 1).ToString(), 10);
                    CurrentCar.RigBackWheel = null;
                    hitInfo.collider.gameObject.SetActive(false);
                    hitInfo.collider.transform.parent.GetComponent<ChooseSlotComponent>().Full = false;
                    hitInfo.collider.transform.parent.GetComponent<ChooseSlotComponent>().ControlCollider();
                }
                // Rebuilds the car after any cancel; a collider whose name contains "Cancel" but
                // matches none of the four names only triggers this rebuild.
                CurrentCar.SetupCar();
            }
        }
    }
    /// <summary>
    /// Replays every energy color tween from the start.
    /// </summary>
    public void ScaleEnergy()
    {
        foreach(TweenColor tween in TweenEnergy)
        {
            tween.ResetToBeginning();
            tween.PlayForward();
        }
    }
    #region Photon_ready
    /// <summary>
    /// Shows the online panel whose name matches and hides the other two.
    /// </summary>
    private new void SetActivePanel (string activePanel)
    {
        PanelQRoom.SetActive(activePanel.Equals(PanelQRoom.name));
        PanelShowRoom.SetActive(activePanel.Equals(PanelShowRoom.name));
        PanelListroom.SetActive(activePanel.Equals(PanelListroom.name));
    }
    /// <summary>
    /// Creates a two-player room named "Room " plus a number from 1 to 9999 (the int form of
    /// Random.Range excludes 10000) and shows the room panel at once, before Photon confirms the
    /// room.
    /// </summary>
    public void PhotonCreateRoom()
    {
        string roomname = "Room " + UnityEngine.Random.Range(1, 10000);

        roomname = roomname.Equals(string.Empty) ? "Room " + UnityEngine.Random.Range(1000, 10000) : roomname;

        RoomOptions options = new RoomOptions { MaxPlayers = 2 };

        PhotonNetwork.CreateRoom(roomname, options);
        SetActivePanel(PanelShowRoom.name);
    }
    /// <summary>
    /// A failed random join falls back to creating a room, so the searching player ends up in a new
    /// room others can join.
    /// </summary>
    public override void OnJoinRandomFailed(short returnCode, string message)
    {
        PhotonCreateRoom();
    }
    /// <summary>
    /// Rebuilds the room grid: each existing entry is destroyed, one entry per cached room is
    /// created with its name, player count and maximum, and the grid then lays them out.
    /// </summary>
    void UpdateRoomListView()
    {
        foreach (Transform child in GridRoom.transform)
        {
            Destroy(child.gameObject);
        }
        foreach (RoomInfo info in cachedRoomList.Values)
        {
            GameObject entry = Instantiate(RoomPrefabs);
            entry.transform.SetParent(GridRoom.transform);
            entry.transform.localScale = Vector3.one;
            entry.transform.localPosition = Vector3.zero;

            entry.GetComponent<RoomListEntry>().Init(info.Name, (byte)info.PlayerCount, info.MaxPlayers);
        }
        GridRoom.Reposition();
    }
    /// <summary>
    /// Applies a partial room list: a closed, hidden or removed room is dropped from the cache if
    /// present, and any other room is added or replaces the entry of the same name.
    /// </summary>
    private void UpdateCachedRoomList(List<RoomInfo> roomList)
    {
        foreach (RoomInfo info in roomList)
        {
            if (!info.IsOpen || !info.IsVisible || info.RemovedFromList)
            {
                if (cachedRoomList.ContainsKey(info.Name))
                {
                    cachedRoomList.Remove(info.Name);
                }

                continue;
            }

            if (cachedRoomList.ContainsKey(info.Name))
            {
                cachedRoomList[info.Name] = info;
            }
            else
            {
                cachedRoomList.Add(info.Name, info);
            }
        }
    }
    /// <summary>
    /// Joins the lobby first when needed, then tries a random room, whose failure reaches
    /// OnJoinRandomFailed; opening TabOnline lets Update show the connection state.
    /// </summary>
    public void QRandomRoom()
    {
        if (!PhotonNetwork.InLobby)
        {
            PhotonNetwork.JoinLobby();
        }

        PhotonNetwork.JoinRandomRoom();
        TabOnline.SetActive(true);
    }
    /// <summary>
    /// An empty update also creates a room; the cache and the grid are refreshed either way.
    /// </summary>
    public override void OnRoomListUpdate(List<RoomInfo> roomList)
    {
        Debug.Log(roomList.Count);
        if (roomList.Count == 0)
        {
            PhotonCreateRoom();
        }

        UpdateCachedRoomList(roomList);
        UpdateRoomListView();
    }

    /// <summary>
    /// On entering a room, publishes the local car as custom properties, one SetCustomProperties
    /// call per key: "damage1" = 10, "body" = car ID, then each filled part slot under its
    /// lowercased name.
    /// </summary>
    public override void OnJoinedRoom()
    {
        Hashtable damePhotonPlayer1 = new Hashtable() { { "damage1", 10 } };
        PhotonNetwork.LocalPlayer.SetCustomProperties(damePhotonPlayer1);
        Hashtable properties = new Hashtable() { { "body", IDCurrentCar} };
        PhotonNetwork.LocalPlayer.SetCustomProperties(properties);
        // The garage saves each part per car as its index + 1, with 0 and 10 for an empty slot,
        // which is not sent; the receiving side indexes the part arrays with what it gets.
        foreach (string part in new string[] { "Weapon1", "Weapon2", "FrontWheel", "BackWheel" })
        {
            int saved = PlayerPrefs.GetInt(part + (IDCurrentCar + 1));
            if (saved != 0 && saved != 10)
            {
                // For example, a saved Weapon1 value of 3 is sent as "weapon1" = 2.
                properties = new Hashtable() { { part.ToLower(), saved - 1 } };
                PhotonNetwork.LocalPlayer.SetCustomProperties(properties);
            }
        }
    }
    #endregion
    /// <summary>
    /// Reacts only when the room holds two players and the change came from the other one; it runs
    /// once per property call, so the start steps repeat for each key received. "body" must arrive
    /// before the part keys, since those index the parts of AI[IDAI].
    /// </summary>
    public override void OnPlayerPropertiesUpdate(Player target, Hashtable changedProps)
    {
        if (PhotonNetwork.PlayerList.Length == 2 && target != PhotonNetwork.LocalPlayer)
        {
            StartgameOnline();
            TabOnline.SetActive(false);
            if (changedProps.ContainsKey("body") && changedProps.TryGetValue("body", out object index))
            {
                AI[(int)index].SetActive(true);
                IDAI = (int)index;
                AI[(int)index].GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
                AI[(int)index].GetComponent<AI>().ChangeSpeedStartGame(-400, 500,500);
                // StartgameOnline has just set isStart, so this branch runs for each "body"
                // update, adding both cars to listCar and giving the local car its start speed.
                if (isStart)
                {
                    GameControl.gamecontrol.listCar.Add(Car[IDCurrentCar]);
                    GameControl.gamecontrol.listCar.Add(AI[(int)index]);
                    ControlStartGamePhoton();
                }
            }
            if (changedProps.ContainsKey("weapon1") && changedProps.TryGetValue("weapon1", out object weapon1))
            {
                AI[IDAI].GetComponent<Car>().Weapon1[(int)weapon1].SetActive(true);
            }
            if (changedProps.ContainsKey("weapon2") && changedProps.TryGetValue("weapon2", out object weapon2))
            {
                AI[IDAI].GetComponent<Car>().Weapon2[(int)weapon2].SetActive(true);
            }
            if (changedProps.ContainsKey("frontwheel") && changedProps.TryGetValue("frontwheel", out object frontwheel))
            {
                AI[IDAI].GetComponent<Car>().FrontWheel[(int)frontwheel].SetActive(true);
                // The car's first WheelJoint2D takes the front wheel and the second the back
                // wheel, so the component order on the car object decides which joint each wheel
                // drives.
                WheelJoint2D[] joints = AI[IDAI].GetComponent<Car>().transform.GetComponents<WheelJoint2D>();
                joints[0].connectedBody = AI[IDAI].GetComponent<Car>().FrontWheel[(int)frontwheel].GetComponent<Rigidbody2D>();
            }
            if (changedProps.ContainsKey("backwheel") && changedProps.TryGetValue("backwheel", out object backwheel))
            {
                AI[IDAI].GetComponent<Car>().BackWheel[(int)backwheel].SetActive(true);
                WheelJoint2D[] joints = AI[IDAI].GetComponent<Car>().transform.GetComponents<WheelJoint2D>();
                joints[1].connectedBody = AI[IDAI].GetComponent<Car>().BackWheel[(int)backwheel].GetComponent<Rigidbody2D>();
            }
        }
    }
    /// <summary>
    /// Switches to gameplay at once, without the offline delays, marks the match started, calls
    /// Controlmaynghien and hands the local car to physics.
    /// </summary>
    public void StartgameOnline()
    {
        PanelMenu.SetActive(false);
        PanelGameplay.SetActive(true);
        UIIngame.SetActive(true);
        isStart = true;
        GameControl.gamecontrol.Controlmaynghien();
        Car[IDCurrentCar].GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
        BGMenu.SetActive(false);
        Music.music.ChangeMusicBG(Music.music.MusicBg);
        
    }
    /// <summary>
    /// Gives the local car start speeds mirroring those given to the remote car, then adds the
    /// camera target and starts the GameControl coroutine.
    /// </summary>
    void ControlStartGamePhoton()
    {
        Car[IDCurrentCar].GetComponent<AI>().ChangeSpeedStartGame(400, -500,-500);
        GameControl.gamecontrol.AddtargetProCamera2D(1);
        GameControl.gamecontrol.StartCoroMayNghien();
    }
    /// <summary>
    /// Only shows the room list panel; its entries appear as OnRoomListUpdate arrives from the
    /// lobby.
    /// </summary>
    public void FindRoom()
    {
        if (!PhotonNetwork.InLobby)
        {
            PhotonNetwork.JoinLobby();
        }
        SetActivePanel(PanelListroom.name);
    }
    /// <summary>
    /// Adds a row for the local player, with its actor number and nickname, each time the lobby is
    /// joined.
    /// </summary>
    public override void OnJoinedLobby()
    {
        Debug.Log("blablabla");
        GameObject entry = Instantiate(PlayerPrefabs);
        entry.transform.SetParent(GridPlayer.transform);
        entry.transform.localScale = Vector3.one;
        entry.GetComponent<PlayerListEntry>().Init(PhotonNetwork.LocalPlayer.ActorNumber, PhotonNetwork.LocalPlayer.NickName);
        GridPlayer.Reposition();
    }
    /// <summary>
    /// Shows the quick room panel and gives the local player a nickname "xxx" plus a number from
    /// 100 to 99999.
    /// </summary>
    public override void OnConnectedToMaster()
    {
        SetActivePanel(PanelQRoom.name);
        PhotonNetwork.LocalPlayer.NickName = "xxx" + UnityEngine.Random.Range(100, 100000);
    }
    private void OnFailedToConnectToMasterServer(NetworkConnectionError error)
    {
        Debug.Log(error);
    }
    public void HideTabOnline()
    {
        TabOnline.SetActive(false);
    }
    public void ShowTabOnline()
    {
        TabOnline.SetActive(true);
    }
    /// <summary>
    /// Picks a random opponent 0 to 2 and gives both cars mirrored start speeds along with the
    /// camera and coroutine setup, without adding them to listCar or saving the choice.
    /// </summary>
    void ControlStartGame1()
    {
        int rd = UnityEngine.Random.Range(0, 3);
        AI[rd].SetActive(true);
        Car[PlayerPrefs.GetInt("Car")].GetComponent<AI>().ChangeSpeedStartGame(400, -500,-500);
        AI[rd].GetComponent<AI>().ChangeSpeedStartGame(-400, 500,500);
        GameControl.gamecontrol.AddtargetProCamera2D(1);
        GameControl.gamecontrol.StartCoroMayNghien();

    }
}
