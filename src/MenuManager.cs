/*
 * Drives the whole game flow from one scene object: menus, level loading, the countdown, the crash
 * slow-motion and score, pausing, steering input, sounds, coins, purchases and ads. A static
 * Instance is set in Awake so other scripts can call back here, for example Crashed, AddCoin or
 * the steering starts and stops. A run goes LoadLevel, then the character select screen, then
 * StartLevel with its countdown, then play read in Update, then Crashed, then Regame or the menus.
 * Coins, unlocked vehicles, best scores per level name, the full-version flag and the sound, music
 * and steering choices are kept in PlayerPrefs and written as soon as they change.
 */
using Common;
using Common.Behaviours;
using Common.Crosspromo;
using Common.Managers;
using Common.Waterfall;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class MenuManager : MonoBehaviour
{
    //Singleton
    public static MenuManager Instance;

    /// <summary>
    /// Dead zone for tilt steering: Update steers only when Input.acceleration.x is beyond plus or
    /// minus this value.
    /// </summary>
    [SerializeField, Range(0.01f, 0.5f)]
    private float _AccelometerSensitivity;

    //Public Members
    public GameObject _MainMenu,
                        _LoadScreen,
                        _PausedScreen,
                        _CrashedScreen,
                        _GameScreen1,
                        _GameScreen2,
                        _CrashedSubScreen1,
                        _CrashedSubScreen2,
                        _LoadingImage,
                        _SocialPanel1,
                        _SocialPanel2,
                        _MoreGamesButton1,
                        _MoreGamesButton2,
                        _CharacterSelectScreen,
                        _RewardButton,
                        _Popup,
                        _BuyRiderButton,
                        _StartLevelButton,
                        _ShopPopup,
                        _BuyLevelPopup,
                        _HighScoreButton1,
                        _HighScoreButton2,
                        _ShopButton1,
                        _ShopButton2,
                        _LauncherButton,
                        _RifleButton;

    /// <summary>
    /// Each on/off pair is switched together by SetSound and SetMusic, so exactly one icon of each
    /// pair shows.
    /// </summary>
    public GameObject[] _SoundIconOn,
                        _SoundIconOff,
                        _MusicIconOn,
                        _MusicIconOff;
    public GameObject _LoadingLogo;
    /// <summary>
    /// Also the PlayerPrefs key under which the best distance of this level is stored.
    /// </summary>
    public string _LevelName = string.Empty;
    public bool _IsOnGround = true;
    public int _LevelNumber,
                _LevelMax;

    public GameObject _VehiclePrefab;
    public GameObject[] _VehiclePrefabs;
    public int _VehiclePrefabIndex;
    public GameObject[] _Levels;
    public int _LevelIndex;
    /// <summary>
    /// Read-only reference holders for the game screens; which of them is active tells Update what
    /// input to handle.
    /// </summary>
    private string _WorldBestTime = string.Empty;

    private int _DeathCount,
                _DeathCountMax = 3;
    private static bool _HasAutoLoggedIn;
    private bool _MusicOn = true;
    //Player
    public bool _Crashed;
    public float _TimeSinceBoost;
    //UI

    public UnityEngine.UI.Text _SubTitleText,
                    _TimeLabel,
                    _DistanceLabel,
                    _LevelLabel,
                    _WinLabel,
                    _TapToStartLabel,
                    _PauseInfoLabel,
                    _UserText,
                    _UserText2,
                    _RiderSelectCoinsText;

    public UnityEngine.UI.Text _CrashedDistanceLabel,
                    _CrashedBestLabel,
                    _CrashedCoinsLabel;
    public UnityEngine.UI.Text _PopLabel,
                    _RiderCostLabel,
                    _ShopPriceLabel,
                    _BuyLevelPopupLabel,
                    _PausedCoinsCount,
                    _RifleAmmoText,
                    _RocketAmmoText;
    public UnityEngine.UI.Image _Overlay;
    public UnityEngine.UI.Text _LoadingLabel;
    public UnityEngine.UI.ScrollRect _ScrollRect;
    public CameraShake _CameraShake;
    public AudioSource _SFXSource,
                        _MusicAudioSource;
    public AudioClip _CountDownClip,
                        _CrashedClip,
                        _ButtonClip,
                        _BoostClip,
                        _CoinClip;
    public AudioClip[] _SkidClips;

    private bool _FirstLoad = true;
    /// <summary>
    /// _Distance is the best x position reached in the current run, rounded; _Coins is the saved
    /// total, _CoinsCollected the count shown for this run.
    /// </summary>
    public int _Distance,
                _BestDistance,
                _Coins,
                _CoinsFromAd = 50,
                _CoinsCollected;
    /// <summary>
    /// Price of the vehicle spawned by the last ChangeCharacter, read from its VehicleController.
    /// </summary>
    private int _Cost;
    public UnityEngine.UI.Slider _BoostSlider,
                    _SliderHP,
                    _SliderSpeed,
                    _SliderHandling;

    public float _TimeToPause = 3;
    /// <summary>
    /// Set from the "Full" key in Awake or by UnlockGameAndRemoveAds; when true, banners and
    /// interstitials are not shown.
    /// </summary>
    private bool _FullGame = false;
    /// <summary>
    /// Set by ShowLevelBuyPopup and used by BuyLevelButton, so the popup must come first.
    /// </summary>
    private LevelButtonScript _LevelToBuy;
    public RectTransform _RiderSelectSubpanel;
    public GameObject _Blood, _Explosion, _CoinCollect;
    public PhysicMaterial _BouncyMaterial;

    /// <summary>
    /// Static, so it stays false across later level loads once StartLevel has run; until then no
    /// banner or interstitial is requested.
    /// </summary>
    public static bool firstGame = true;

    public GameObject[] _SOGButtons;


    public Animator _RewardedCoinsAnimator;
    public GameObject _AccelSteringIco;
    public GameObject _TapSteeringIco;

    [Space(2)]
    [Header("Steering buttons setup")]
    [SerializeField]
    SteeringButton[] _SteringButtons;
    /// <summary>
    /// True means tilt steering; loaded from the "Steering" key in Awake, where a missing key gives
    /// 0 and so tap steering.
    /// </summary>
    bool accelStering = true;


    /// <summary>
    /// One on-screen steering control with its anchor and position for each steering mode, applied
    /// by SetSteering.
    /// </summary>
    [Serializable]
    public struct SteeringButton
    {
        public RectTransform Rect;

        public Vector2 AnchorTap;
        public Vector2 AnchorAccel;
        public Vector3 PositionTap;
        public Vector3 PositionAccel;
    }

    float standbyTimer = 0;

    #region Developer Mode

    public void ShowRewardAd()
    {
        WatchCoinsAd();
    }

    #endregion



    public GameObject[] _AddsGameobjects;
    #region Unity methods
    /// <summary>
    /// Runs before Start, so Instance and the saved settings are ready before other scripts start.
    /// </summary>
    void Awake()
    {
        Instance = this;
        // The first vehicle is marked as owned on first launch, so ChangeCharacter shows it
        // unlocked with no purchase.
        if (!PlayerPrefs.HasKey("Vehicle0")) //First Time Player
        {
            PlayerPrefs.SetInt("Vehicle0", 1);
            PlayerPrefs.Save();
        }
        if (PlayerPrefs.HasKey("Full"))
        {
            //FullVersion
            _FullGame = true;
        }

        accelStering = PlayerPrefs.GetInt("Steering", 0) == 0 ? false : true;
        SetSteering();

        // Spawns a random vehicle with the same rotation ChangeCharacter uses; it is replaced when
        // the character select screen spawns the chosen one.
        Instantiate(_VehiclePrefabs[UnityEngine.Random.Range(0, _VehiclePrefabs.Length)],
                    Vector3.zero,
                    Quaternion.Euler(0, 90, 0));

        //SetSound
        SetSound(PlayerPrefs.GetInt("SoundVolume", 1) == 1);
        //SetMusic
        SetMusic(PlayerPrefs.GetInt("MusicVolume", 1) == 1);
    }

    /// <summary>
    /// Ad objects are shown or hidden by network reachability checked at enable time only, not
    /// rechecked later.
    /// </summary>
    private void OnEnable()
    {
        

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            foreach (var go in _AddsGameobjects)
            {
                go.SetActive(false);
            }
        }
        else
        {
            foreach (var go in _AddsGameobjects)
            {
                go.SetActive(true);
            }
        }
    }


    void OnDisable()
    {

    }

    void Start()
    {
        // When developer mode is activated, 3000 coins are added and saved through AddCoin.
        DeveloperModeBehaviour.get.AddOnActivatedCallback(() => AddCoin(3000));

        StartCoroutine(FadeMusic(true));
        //Coins
        if (PlayerPrefs.HasKey("Coins"))
        {
            _Coins = PlayerPrefs.GetInt("Coins");
        }
        else
        {
            PlayerPrefs.SetInt("Coins", 0);
            PlayerPrefs.Save();
            _Coins = 0;
        }

        foreach (var item in _SOGButtons)
        {
            item.SetActive(Manager.Get<ModelManager>().sog.IsSOGEnabled());
        }
    }

    /// <summary>
    /// Input is read only on the in-game screens; the menus are driven by UI button callbacks
    /// instead.
    /// </summary>
    void Update()
    {
        if (_MainMenu.activeSelf)
        {
            if (Input.GetMouseButtonDown(0))
            {

            }
        }
        else
        {
            if (_Popup.activeSelf)
            {
                // Escape on an open popup plays its disappear animation rather than deactivating
                // it directly.
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    _Popup.GetComponent<Animator>().Play("Popup Disappear");
                }
            }
            if (_PausedScreen.activeSelf)
            {
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    PausePressed();
                    // Resumed: the game screen's Escape below must not pause again this frame.
                    return;
                }
            }
            // While the loading screen is up, which includes the countdown, neither distance,
            // steering nor keys are handled.
            if (!_LoadScreen.activeSelf)
            {
                if (_GameScreen2.activeSelf)
                {
                    if (_TimeSinceBoost > 0)
                    {
                        _TimeSinceBoost -= Time.deltaTime;
                    }
                    if (VehicleController.Instance != null)
                    {
                        // The score is the vehicle's x position rounded; it only ever grows, so
                        // driving back does not lower it.
                        int dist = Mathf.RoundToInt(VehicleController.Instance._Transform.position.x);
                        if (dist > _Distance)
                        {
                            // Integer division buckets the distance by 200: going from 399 to 401
                            // gives 2 > 1, so one coin; going from 401 to 599 stays in bucket 2
                            // and pays nothing.
                            bool passed200 = dist / 200 > _Distance / 200;
                            _Distance = dist;
                            // A coin is paid when a new best distance reaches or passes a multiple
                            // of 200, so going from 199 to 201 in one frame pays one coin too.
                            if (passed200)
                            {
                                AddCoin();
                            }
                        }
                        _DistanceLabel.text = "Score: " + _Distance;
                        _BoostSlider.value = VehicleController.Instance._HP;
                        


                        // Tilt x of 0.3 with a sensitivity of 0.1 steers right; inside the dead
                        // zone both directions are released. Keys below run later in the frame and
                        // so win over tilt.
                        if (accelStering)
                        {
                            Vector3 acceleration = Input.acceleration;
                            if (acceleration.x > _AccelometerSensitivity)
                            {
                                RightStart();
                            }
                            else if (acceleration.x < -_AccelometerSensitivity)
                            {
                                LeftStart();
                            }
                            else
                            {
                                LeftStop();
                                RightStop();
                            }
                        }
                    }



                    // Left is handled before right, so holding both ends with RightStart last and
                    // the vehicle steering right.
                    if (Input.GetKeyUp(KeyCode.LeftArrow) || Input.GetKeyUp(KeyCode.A))
                    {
                        LeftStop();
                    }
                    else
                    {
                        if (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A))
                        {
                            LeftStart();
                        }
                    }


                    // Releasing a touch or mouse button clears steering in both directions.
                    if (Input.GetMouseButtonUp(0))
                    {

                        LeftStop();
                        RightStop();
                    }
                    else
                    {
                        if (Input.GetMouseButton(0))
                        {
                        }
                    }

                    if (Input.GetKeyUp(KeyCode.RightArrow) || Input.GetKeyUp(KeyCode.D))
                    {
                        RightStop();
                    }
                    else
                    {
                        if (Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D))
                        {
                            RightStart();
                        }
                    }


                    if (Input.GetKeyDown(KeyCode.R))
                    {
                        Restart();
                    }

                    if (Input.GetKeyDown(KeyCode.Escape))
                    {
                        PausePressed();
                    }
                }
            }
        }
    }
    #endregion


    #region Load(Screen)s
    /// <summary>
    /// Setting alpha to 0.01 and cross-fading to 1 over zero seconds makes the overlay opaque at
    /// once.
    /// </summary>
    public void LoadMainMenu()
    {
        _CrashedScreen.SetActive(false);
        _MainMenu.SetActive(true);
        _PausedScreen.SetActive(false);
        _Overlay.gameObject.SetActive(true);
        _Overlay.canvasRenderer.SetAlpha(0.01f);
        _Overlay.CrossFadeAlpha(1.0f, 0.00f, false);
        GameObject oldPlayer = GameObject.FindGameObjectWithTag("Player");
        if (oldPlayer)
        {
            Destroy(oldPlayer);
        }
        // Resets the time scale, which a crash leaves slowed and a pause leaves at zero.
        Time.timeScale = 1.0f;
        StartCoroutine(FadeMusic(true));


    }
    public void LoadLevelSelect()
    {
        StartCoroutine(LoadLevelSelectCoroutine());
    }
    /// <summary>
    /// Clears the player and hides every game and menu screen, leaving only what other screens
    /// show.
    /// </summary>
    IEnumerator LoadLevelSelectCoroutine()
    {
        Time.timeScale = 1.0f;
        StartCoroutine(FadeMusic(true));
        GameObject oldPlayer = GameObject.FindGameObjectWithTag("Player");
        if (oldPlayer)
        {
            Destroy(oldPlayer);
        }
        _PausedScreen.SetActive(false);
        _GameScreen1.SetActive(false);
        _GameScreen2.SetActive(false);
        _CrashedScreen.SetActive(false);
        _MainMenu.SetActive(false);
        yield return null;
    }

    /// <summary>
    /// Cycles through the level objects with wraparound: with 3 levels, index 0 and dir -1 gives 2,
    /// and index 2 with dir 1 gives 0.
    /// </summary>
    public void ChangeLevel(int dir)
    {
        _Levels[_LevelIndex].SetActive(false);
        _LevelIndex += dir;
        if (_LevelIndex < 0)
        {
            _LevelIndex = _Levels.Length - 1;
        }
        if (_LevelIndex >= _Levels.Length)
        {
            _LevelIndex = 0;
        }
        _Levels[_LevelIndex].SetActive(true);
    }

    public void Restart()
    {
        LoadLevel(_LevelName);
    }
    #endregion
    #region Level
    /// <summary>
    /// Starts the load and shows the cross-promotion icon at once, while the load goes on over
    /// several frames.
    /// </summary>
    public void LoadLevel(string levelName)
    {
        StartCoroutine(LoadLevelCoroutine(levelName));
        ShowCrosspromo();
    }
    IEnumerator LoadLevelCoroutine(string levelName)
    {
        AdWaterfall.get.HideBanner();
        // Stopping by name works because Crashed starts that coroutine by its string name; this
        // stops a crash sequence still slowing time.
        StopCoroutine("CrashedCoroutine");
        yield return new WaitForEndOfFrame();

        //Load level
        StartCoroutine(FadeMusic(true));
        Time.timeScale = 1.0f;

        // On the first call the scene is left as it is and only the loading screen is shown; later
        // calls swap the level.
        if (!_FirstLoad)
        {
            _Overlay.gameObject.SetActive(true);
            _Overlay.canvasRenderer.SetAlpha(0.01f);
            _Overlay.CrossFadeAlpha(1.0f, 0.00f, false);
            _PausedScreen.SetActive(false);
            _CrashedScreen.SetActive(false);
            _GameScreen1.SetActive(false);
            _GameScreen2.SetActive(false);
        }
        _LoadingImage.SetActive(true);
        _LoadingLogo.SetActive(true);
        _LoadingLabel.text = "LOADING";
        _LoadScreen.SetActive(true);
        _LevelName = levelName;

        if (!_FirstLoad)
        {
            //Destroy Old player
            GameObject oldPlayer = GameObject.FindGameObjectWithTag("Player");
            if (oldPlayer)
            {
                Destroy(oldPlayer);
            }


            // The waits use scaled time, which was just reset to 1, so each lasts one real second.
            yield return new WaitForSeconds(1);


            // Every object tagged "Level" is destroyed before the new level prefab is loaded from
            // Resources by its name.
            GameObject[] oldLevels = GameObject.FindGameObjectsWithTag("Level");
            foreach (GameObject oldLevel in oldLevels)
            {
                Destroy(oldLevel);
            }

            GameObject level = Resources.Load(levelName) as GameObject;

            yield return new WaitForSeconds(1);
            Instantiate(level,
                        Vector3.zero,
                        Quaternion.identity);
            _Overlay.CrossFadeAlpha(0.01f, 1.0f, false);

        }
        // Must come after both first-load checks so later loads take the full swap path.
        _FirstLoad = false;

        // A dir of 0 respawns the currently selected vehicle and refreshes its price, lock state
        // and stat sliders.
        ChangeCharacter(0);

        _CharacterSelectScreen.SetActive(true);

        if (!firstGame)
        {
            ShowBanner();
        }

        _LoadingLabel.text = string.Empty;
        _LoadingImage.SetActive(false);
        _LoadingLogo.SetActive(false);

        CameraController.Instance.SetCharacterScreenCamera();

    }
    #endregion

    #region Crashed
    /// <summary>
    /// Ignored while paused, and the _Crashed flag lets only one crash sequence start per run;
    /// StartLevelCoroutine clears it.
    /// </summary>
    public void Crashed()
    {
        if (_PausedScreen.activeSelf)
        {
            return;
        }
        if (!_Crashed)
        {
            _Crashed = true;
            StartCoroutine("CrashedCoroutine");
        }
    }
    #endregion

    #region Character Select
    /// <summary>
    /// Uses the price of the vehicle now on screen; after saving the "Vehicle" key,
    /// ChangeCharacter(0) respawns it and swaps the buy button for start.
    /// </summary>
    public void BuyCharacter()
    {
        if (_Coins >= _Cost)
        {
            PlayerPrefs.SetInt("Vehicle" + _VehiclePrefabIndex, 1);
            PlayerPrefs.Save();
            AddCoin(-_Cost);
            ChangeCharacter(0);

        }
        else
        {
            _Popup.SetActive(true);
            _PopLabel.text = "Not Enough Money";
        }
    }
    /// <summary>
    /// Destroys every "Player" object, moves the index by dir with wraparound, spawns that vehicle
    /// and updates the shop UI from it.
    /// </summary>
    public void ChangeCharacter(int dir)
    {
        _RiderSelectCoinsText.text = "" + _Coins;
        // Destroy Old player
        GameObject[] oldPlayers = GameObject.FindGameObjectsWithTag("Player");
        foreach (GameObject oldPlayer in oldPlayers)
        {
            Destroy(oldPlayer);
        }


        _VehiclePrefabIndex += dir;

        if (_VehiclePrefabIndex < 0)
        {
            _VehiclePrefabIndex = _VehiclePrefabs.Length - 1;
        }
        if (_VehiclePrefabIndex >= _VehiclePrefabs.Length)
        {
            _VehiclePrefabIndex = 0;
        }
        GameObject go = Instantiate(_VehiclePrefabs[_VehiclePrefabIndex],
                                    Vector3.zero,
                                    Quaternion.Euler(0, 90, 0));
        _Cost = go.GetComponent<VehicleController>()._Cost;
        // Only the key's presence counts as owned; its stored value is not checked.
        if (PlayerPrefs.HasKey("Vehicle" + _VehiclePrefabIndex))
        {
            //UnLocked
            _BuyRiderButton.SetActive(false);
            _StartLevelButton.SetActive(true);

        }
        else
        {
            _BuyRiderButton.SetActive(true);
            _StartLevelButton.SetActive(false);
            _RiderCostLabel.text = "" + _Cost;
        }

        // Stats are scaled to the sliders by fixed divisors: a _HPMax of 10 gives 0.5, a _Speed of
        // 35000 gives 0.5, a _TurnSpeed of 5 gives 0.5.
        _SliderHP.value = VehicleController.Instance._HPMax / 20f;
        _SliderSpeed.value = VehicleController.Instance._Speed / 70000f;
        _SliderHandling.value = VehicleController.Instance._TurnSpeed / 10f;

    }
    /// <summary>
    /// Leaves character select and begins the countdown; after this, firstGame is false and ads may
    /// be shown on crash and load.
    /// </summary>
    public void StartLevel()
    {
        _CharacterSelectScreen.SetActive(false);
        AdWaterfall.get.HideBanner();
        HideCrosspromo();

        // Display character
        if (VehicleController.Instance._Transform == null)
        {
            ChangeCharacter(0);
        }

        firstGame = false;

        StartCoroutine(StartLevelCoroutine());

        HideCrosspromo();
    }
    /// <summary>
    /// Resets the run's score, best distance and coins, then counts 3, 2, 1 one second apart before
    /// giving control to the vehicle.
    /// </summary>
    IEnumerator StartLevelCoroutine()
    {
        _BoostSlider.maxValue = VehicleController.Instance._HPMax;
        _BoostSlider.value = VehicleController.Instance._HPMax;
        Camera.main.GetComponent<CameraController>().ResetCamera(VehicleController.Instance._Transform);
        _Distance = 0;
        _BestDistance = 0;
        // The best distance of this level is read from PlayerPrefs under the level name; it stays
        // 0 if none is saved.
        if (PlayerPrefs.HasKey(_LevelName))
        {
            _BestDistance = PlayerPrefs.GetInt(_LevelName);
        }
        _DistanceLabel.text = "Score: " + Mathf.RoundToInt(VehicleController.Instance._Transform.position.x);
        _CoinsCollected = 0;
        _LevelLabel.text = "" + _CoinsCollected;
        _Crashed = false;

        CanvasGroup cG = _GameScreen1.GetComponent<CanvasGroup>();
        cG.alpha = 1.0f;
        StartCoroutine(FadeMusic(false));
        _LoadingImage.SetActive(false);
        _LoadingLogo.SetActive(false);
        yield return new WaitForEndOfFrame();

        _LoadingLabel.text = "3";
        yield return new WaitForEndOfFrame();
        _SFXSource.PlayOneShot(_ButtonClip);
        yield return new WaitForSeconds(1);
        _LoadingLabel.text = "2";
        _SFXSource.PlayOneShot(_ButtonClip);
        yield return new WaitForSeconds(1);
        _LoadingLabel.text = "1";
        _SFXSource.PlayOneShot(_ButtonClip);
        yield return new WaitForSeconds(1);

        _GameScreen1.SetActive(true);

        _SFXSource.PlayOneShot(_CountDownClip);
        if (VehicleController.Instance != null)
        {
            VehicleController.Instance._CanControl = true;
        }
        _LoadingLabel.text = "GO";
        _LoadingLabel.fontSize = 80;
        _Overlay.gameObject.SetActive(false);

        if (VehicleController.Instance != null)
        {
            // Starts the vehicle moving forward and sets the run's ammo: 50 for the rifle, 3 for
            // the launcher.
            VehicleController.Instance._MovePosition.x = 1f;
            VehicleController.Instance.RifleControllerInstance.AmmoCount = 50;
            VehicleController.Instance.LauncherControllerInstance.AmmoCount = 3;
        }
        _GameScreen2.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        // Hiding the loading screen is what lets Update start reading input and distance.
        _LoadScreen.SetActive(false);

        float alpha = 1.0f;
        // With tilt steering, the first game screen fades out over about one second (alpha drops
        // by deltaTime each frame); with tap steering it stays visible.
        if (accelStering)
        {
            while (alpha > 0)
            {
                cG.alpha = alpha;
                alpha -= Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            cG.alpha = 0.0f;
        }

    }
    /// <summary>
    /// Shows the crash screen, runs a slow-motion, saves the best distance, fills the crash labels
    /// and may show ads.
    /// </summary>
    IEnumerator CrashedCoroutine()
    {
        _DeathCount += 1;
        _CrashedScreen.SetActive(true);
        _CrashedSubScreen1.SetActive(false);
        _CrashedSubScreen2.SetActive(false);
        _CameraShake.DoShake(0.1f);
        // With the game screens off, Update stops reading steering, restart and pause keys.
        _GameScreen1.SetActive(false);
        _GameScreen2.SetActive(false);
        CameraController.Instance.target = VehicleController.Instance._DestroyedVersionTransform;

        // Slow-motion starts at 0.8; the 0.2 second wait is in scaled time, about 0.25 real
        // seconds. Then the scale drops by half of the scaled deltaTime each frame until it is 0.3
        // or less, and stays there until a load or the main menu resets it.
        Time.timeScale = 0.8f;
        yield return new WaitForSeconds(0.2f);
        while (Time.timeScale > 0.3f)
        {
            Time.timeScale -= Time.deltaTime * 0.5f;
            yield return new WaitForEndOfFrame();
        }


        CameraController.Instance.target = null;
        _CrashedSubScreen1.SetActive(true);

        _DistanceLabel.text = string.Empty;
        _CrashedCoinsLabel.text = string.Empty;
        //Save Score
        if (PlayerPrefs.HasKey(_LevelName))
        {
            if (_Distance > PlayerPrefs.GetInt(_LevelName))
            {
                PlayerPrefs.SetInt(_LevelName, _Distance);
                PlayerPrefs.Save();
                _BestDistance = _Distance;
            }
        }
        else
        {
            PlayerPrefs.SetInt(_LevelName, _Distance);
            PlayerPrefs.Save();
            _BestDistance = _Distance;
        }
        _DistanceLabel.text = "Score: " + _Distance;
        _CrashedDistanceLabel.text = _DistanceLabel.text;


        // The Best line is left out while the best is 0.
        if (_BestDistance > 0)
        {
            _CrashedDistanceLabel.text += "\nBest: " + _BestDistance;
        }
        _CrashedCoinsLabel.text = "" + _CoinsCollected;


        _CrashedSubScreen2.SetActive(true);



        //Show Ads

        if (!firstGame)
        {
            ShowBanner();
            ShowAd();
        }

        yield return null;
    }

    /// <summary>
    /// Toggles on the exact time scale: at 1 it pauses by setting it to 0, and any other value
    /// resumes to 1.
    /// </summary>
    public void PausePressed()
    {
        if (Time.timeScale == 1.0f)
        {
            _PausedScreen.SetActive(true);
            _GameScreen1.SetActive(false);
            _GameScreen2.SetActive(false);

            _PauseInfoLabel.text = "Score: " + _Distance.ToString();
            _PausedCoinsCount.text = _CoinsCollected.ToString();
            Time.timeScale = 0.0f;
        }
        else
        {
            _PausedScreen.SetActive(false);
            _GameScreen2.SetActive(true);

            Time.timeScale = 1.0f;

            _GameScreen1.SetActive(true);
        }
    }
    public void OnGround()
    {
        _IsOnGround = true;
    }
    public void OffGround()
    {
        _IsOnGround = false;
    }
    /// <summary>
    /// Left is +1 and right is -1 in _SteerValue; each start overrides the other direction.
    /// </summary>
    public void LeftStart()
    {
        if (VehicleController.Instance != null)
        {
            standbyTimer = 0;
            VehicleController.Instance._SteerValue = 1;
        }

    }
    /// <summary>
    /// Clears steering only if it is still to the left, so releasing left while right is held keeps
    /// steering right.
    /// </summary>
    public void LeftStop()
    {
        if (VehicleController.Instance != null)
        {
            if (VehicleController.Instance._SteerValue > 0)
            {
                standbyTimer = 0;
                VehicleController.Instance._SteerValue = 0;

            }
        }

    }
    public void RightStart()
    {
        if (VehicleController.Instance != null)
        {
            standbyTimer = 0;
            VehicleController.Instance._SteerValue = -1;
        }

    }

    /// <summary>
    /// Clears steering only if it is still to the right, mirroring LeftStop.
    /// </summary>
    public void RightStop()
    {
        if (VehicleController.Instance != null)
        {
            if (VehicleController.Instance._SteerValue < 0)
            {
                standbyTimer = 0;
                VehicleController.Instance._SteerValue = 0;
            }
        }

    }
    /// <summary>
    /// Fading in adds deltaTime per frame until the volume reaches 0.5 (from 0.2, about 0.3 seconds
    /// at normal time); fading out stops at 0.2. Nothing happens while _MusicOn is false.
    /// </summary>
    IEnumerator FadeMusic(bool fadeIn)
    {
        if (_MusicOn)
        {
            if (fadeIn)
            {
                while (_MusicAudioSource.volume < 0.5f)
                {
                    _MusicAudioSource.volume += Time.deltaTime;
                    yield return new WaitForEndOfFrame();
                }
            }
            else
            {
                while (_MusicAudioSource.volume > 0.2f)
                {
                    _MusicAudioSource.volume -= Time.deltaTime;
                    yield return new WaitForEndOfFrame();
                }
            }

        }
        yield return null;
    }
    #endregion
    #region Button Methods
    /// <summary>
    /// Toggles the global listener volume: any value other than 1 turns sound on, 1 turns it off;
    /// the result is stored as 1 or 0.
    /// </summary>
    public void SoundButton()
    {
        bool setOn = AudioListener.volume != 1;
        SetSound(setOn);
        PlayerPrefs.SetInt("SoundVolume", AudioListener.volume > 0.5f ? 1 : 0);
    }

    /// <summary>
    /// A muted music source means music is off, so the toggle turns it on, and the reverse.
    /// </summary>
    public void MusicButton()
    {
        bool setOn = _MusicAudioSource.mute;
        SetMusic(setOn);

        PlayerPrefs.SetInt("MusicVolume", setOn ? 1 : 0);

    }
    public void PlayButtonSound()
    {
        _SFXSource.PlayOneShot(_ButtonClip);
    }
    public void PlayBoostSound()
    {
        _SFXSource.PlayOneShot(_BoostClip);
    }
    public void PlaySkidSound()
    {
        _SFXSource.PlayOneShot(_SkidClips[UnityEngine.Random.Range(0, _SkidClips.Length)]);
    }
    public void PlayOneShot(AudioClip clip)
    {
        _SFXSource.PlayOneShot(clip);
    }
    public void HighscoresButton()
    {
    }
    #endregion

    #region Coins
    /// <summary>
    /// Negative amounts are used for purchases; the total is written to PlayerPrefs and saved on
    /// every call, and the run count and both labels are updated when present.
    /// </summary>
    public void AddCoin(int amount = 1, bool playSound = false)
    {
        _Coins += amount;
        _CoinsCollected += amount;
        if (_LevelLabel != null)
            _LevelLabel.text = "" + _CoinsCollected;
        if (_RiderSelectCoinsText != null)
        {
            _RiderSelectCoinsText.text = _Coins.ToString();
        }
        PlayerPrefs.SetInt("Coins", _Coins);
        PlayerPrefs.Save();
        if (playSound)
        {
            _SFXSource.PlayOneShot(_CoinClip);
        }
    }
    #endregion
    #region Ads

    #region Shop Methods
    public void ShowShop()
    {
        _ShopPopup.SetActive(true);
    }
    public void HideShop()
    {
        _ShopPopup.SetActive(false);
    }
    #endregion

    /// <summary>
    /// Marks every vehicle as owned, unlocks each level button and sets the "Full" key that Awake
    /// reads on the next launch.
    /// </summary>
    public void UnlockGameAndRemoveAds()
    {
        for (int i = 0; i < _VehiclePrefabs.Length; i++)
        {
            PlayerPrefs.SetInt("Vehicle" + i, 1);
            PlayerPrefs.Save();
        }
        foreach (GameObject level in _Levels)
        {
            level.GetComponent<LevelButtonScript>().UnlockLevel();
        }
        PlayerPrefs.SetInt("Full", 1);
        PlayerPrefs.Save();
        _FullGame = true;
    }

    /// <summary>
    /// Shows the confirm popup only when the coins cover the level's cost; otherwise a "Not Enough
    /// Money" popup is shown and nothing is remembered.
    /// </summary>
    public void ShowLevelBuyPopup(LevelButtonScript level)
    {
        if (_Coins >= level._LevelCost)
        {
            _BuyLevelPopup.SetActive(true);
            _BuyLevelPopupLabel.text = level._LevelName + "\n" + level._LevelCost;
            _LevelToBuy = level;
        }
        else
        {
            _Popup.SetActive(true);
            _PopLabel.text = "Not Enough Money";
        }
    }
    /// <summary>
    /// Pays the cost of the level remembered by ShowLevelBuyPopup and unlocks it.
    /// </summary>
    public void BuyLevelButton()
    {
        AddCoin(-_LevelToBuy._LevelCost);
        _LevelToBuy.UnlockLevel();
        _BuyLevelPopup.SetActive(false);
    }
    #endregion

    public void AppStoreButton()
    {
        Application.OpenURL(Manager.Get<ModelManager>().sog.GetSOGURL());
    }

    /// <summary>
    /// Closes the popup at once; coins are added later from the ad callback. If the crash screen is
    /// showing, its coin label is refreshed to include the reward.
    /// </summary>
    public void WatchCoinsAd() 
    {
        
        AdWaterfall.get.ShowRewardedAd("Rewarded", success => 
        {
            // The coins are paid only for an ad watched to the end.
            if (success)
            {
                AddCoin(_CoinsFromAd);
                _RewardedCoinsAnimator.SetTrigger("Show");
                if (_CrashedScreen.activeSelf)
                {
                    _CrashedCoinsLabel.text = "" + _CoinsCollected;
                }
            }
        });
        _Popup.SetActive(false);
    }

    #region Sound Settings
    /// <summary>
    /// AudioListener.volume is global, so this mutes or unmutes all sound, music included.
    /// </summary>
    private void SetSound(bool setOn)
    {
        AudioListener.volume = setOn ? 1f : 0f;
        foreach (var item in _SoundIconOn)
        {
            item.SetActive(setOn);
        }
        foreach (var item in _SoundIconOff)
        {
            item.SetActive(!setOn);
        }
    }
    private void SetMusic(bool setOn)
    {
        _MusicAudioSource.mute = !setOn;
        foreach (var item in _MusicIconOn)
        {
            item.SetActive(setOn);
        }
        foreach (var item in _MusicIconOff)
        {
            item.SetActive(!setOn);
        }
    }
    #endregion

    #region Advertisement
    /// <summary>
    /// Any current banner is hidden before a new one is requested; with the full version or no
    /// global banner required, the banner is only hidden.
    /// </summary>
    void ShowBanner()
    {
        if (!_FullGame && Manager.Get<ModelManager>().globalBanner.HasToShowGlobalBanner())
        {
            AdWaterfall.get.HideBanner();
            AdWaterfall.get.ShowBanner(string.Empty);
        }
        else
        {
            AdWaterfall.get.HideBanner();
        }
    }
    public void ShowAd()
    {
        // Interstitials are shown only to players without the full version, and only when the ad
        // rules allow them for the "common" context.
        if (!_FullGame && Manager.Get<ModelManager>().adRequirements.HasToShowAdForContext("common"))
        {
            AdWaterfall.get.ShowInterstitialAd("Common");
        }
    }
    #endregion

    /// <summary>
    /// Passes the main canvas from the CanvasManager to the cross-promotion manager to show its
    /// icon.
    /// </summary>
    private void ShowCrosspromo()
    {
        Canvas mainCanvas = Manager.Get<CanvasManager>().canvas;

        Manager.Get<CrosspromoManager>().TryToShowIconAt(mainCanvas, null, new Vector2(0, 0.5f));
    }

    private void HideCrosspromo()
    {
        Manager.Get<CrosspromoManager>().DisposeRunningInstance();
    }

    #region Level Selection Methods
    public void LaunchRocketButton()
    {
        VehicleController.Instance.LauncherControllerInstance.Shot();
    }
    public void RifleShotButton()
    {
        VehicleController.Instance.RifleControllerInstance.Shot();
    }
    public void ShowLauncherButton()
    {
        _LauncherButton.SetActive(true);
    }
    public void HideLauncherButton()
    {
        _LauncherButton.SetActive(false);
    }
    #endregion

    /// <summary>
    /// Clears the screens and player, loads the level named "Level", and makes the overlay fully
    /// transparent.
    /// </summary>
    public void PlayGame()
    {
        LoadLevelSelect();
        LoadLevel("Level");
        _Overlay.canvasRenderer.SetAlpha(0);
    }

    public void SOG()
    {
        Application.OpenURL(Manager.Get<ModelManager>().sog.GetSOGURL());
    }

    public void Regame()
    {
        StartCoroutine(RegameCoroutine());
        HideCrosspromo();
    }

    /// <summary>
    /// Waits for the whole level load to finish, since it ends on the character select screen, then
    /// restores the vehicle index, respawns that vehicle and starts the run at once.
    /// </summary>
    IEnumerator RegameCoroutine()
    {
        var vehicleIndex = _VehiclePrefabIndex;
        yield return StartCoroutine(LoadLevelCoroutine(_LevelName));
        _VehiclePrefabIndex = vehicleIndex;

        ChangeCharacter(0);
        StartLevel();
    }

    /// <summary>
    /// Flips the steering mode, saves it under "Steering" as 1 for tilt and 0 for tap, and moves
    /// the buttons to match.
    /// </summary>
    public void SteeringModeChange()
    {
        accelStering = !accelStering;
        PlayerPrefs.SetInt("Steering", accelStering ? 1 : 0);
        PlayerPrefs.Save();

        SetSteering();
    }

    /// <summary>
    /// Setting anchorMin and anchorMax to the same point pins each button to one anchor. The
    /// foreach gets struct copies, but Rect is a reference, so the changes reach the real buttons.
    /// </summary>
    void SetSteering()
    {
        _AccelSteringIco.SetActive(accelStering);
        _TapSteeringIco.SetActive(!accelStering);

        if (accelStering)
        {
            foreach (var item in _SteringButtons)
            {
                item.Rect.anchorMax = item.AnchorAccel;
                item.Rect.anchorMin = item.AnchorAccel;
                item.Rect.anchoredPosition = item.PositionAccel;
            }
        }
        else
        {
            foreach (var item in _SteringButtons)
            {
                item.Rect.anchorMax = item.AnchorTap;
                item.Rect.anchorMin = item.AnchorTap;
                item.Rect.anchoredPosition = item.PositionTap;
            }
        }
    }


}
