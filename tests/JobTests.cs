/*
 * Drives the game end to end and checks what each player-facing job leaves behind. Tests feed
 * command strings through Program.Run, call MenuManager and VehicleController members directly, or
 * press UI objects through Host.Pointer and Host.Step. They then read menu fields, vehicle state,
 * PlayerPrefs, scene objects and the AdWaterfall flags. Every test starts from the state
 * GameTest's constructor builds: network reachable, empty PlayerPrefs and a fresh scene. A test
 * that needs other prefs or another network state sets them and calls Load again.
 */
using System;
using System.IO;
using System.Reflection;
using Common.Crosspromo;
using Common.Managers;
using Common.Waterfall;
using UnityEngine;
using Xunit;

/// <summary>
/// One test a job, played from the start as a player would.
/// </summary>
public class JobTests : GameTest
{
    [Fact]
    public void LaunchOwnsVehicle0AndRestoresTheSavedSettings()
    {
        // The prefs file holds one key and value per line, separated by a tab; it feeds the second
        // Load, which replaces the scene the constructor already loaded.
        string file = Path.GetTempFileName();
        File.WriteAllText(file, "Coins\t42\nSoundVolume\t0\nMusicVolume\t0\nSteering\t1\n");
        // Set before Load, so the game starts offline; with no network the test expects the first
        // ad object hidden and MoreGamesButton1 shown.
        Application.internetReachability = NetworkReachability.NotReachable;
        Load(file);
        // Vehicle0 is owned even though the file never names it, so launch grants it on its own.
        Assert.Equal(1, PlayerPrefs.GetInt("Vehicle0"));
        Assert.Equal(42, Menu._Coins);
        Assert.Equal(0, AudioListener.volume);
        Assert.True(Menu._MusicAudioSource.mute);
        // Steering 1 in the file selects tilt steering, which shows the accelerometer icon.
        Assert.True(Menu._AccelSteringIco.activeSelf);
        Assert.False(Menu._AddsGameobjects[0].activeSelf);
        Assert.True(Menu._MoreGamesButton1.activeSelf);
    }

    [Fact]
    public void PlayShowsTheCharacterScreenWithOneVehicle()
    {
        Run("PlayGame");
        Assert.False(Menu._MainMenu.activeSelf);
        Assert.True(Menu._CharacterSelectScreen.activeSelf);
        Assert.Single(GameObject.FindGameObjectsWithTag("Player"));
        // The one Player-tagged object is the vehicle shown on the character screen, placed at the
        // origin.
        Assert.Equal(Vector3.zero, Vehicle._Transform.position);
    }

    [Fact]
    public void VehicleChoiceWrapsAndShowsPriceAndStats()
    {
        // Stepping back from the first vehicle wraps to the last one, Vehicle2. It is unowned, so
        // the buy button shows in place of the start button, with the price label at 400.
        Run("PlayGame", "ChangeCharacter -1");
        Assert.Equal("Vehicle2(Clone)", Vehicle.name);
        Assert.Equal("400", Menu._RiderCostLabel.text);
        Assert.True(Menu._BuyRiderButton.activeSelf);
        Assert.False(Menu._StartLevelButton.activeSelf);
        Assert.Equal(1f, Menu._SliderHP.value);
        Run("ChangeCharacter 1");
        // Stepping forward from Vehicle2 wraps back to index 0, and the old vehicle is replaced
        // rather than kept.
        Assert.Equal(0, Menu._VehiclePrefabIndex);
        Assert.True(Menu._StartLevelButton.activeSelf);
        Assert.Single(GameObject.FindGameObjectsWithTag("Player"));
    }

    [Fact]
    public void BuyingAVehicleSpendsCoinsAndOwnsIt()
    {
        // Coins start at 0 with empty prefs, so 200 here leaves 50 after the purchase; Vehicle1
        // therefore costs 150.
        Menu.AddCoin(200);
        Run("PlayGame", "ChangeCharacter 1", "BuyCharacter");
        Assert.Equal(50, Menu._Coins);
        Assert.Equal(1, PlayerPrefs.GetInt("Vehicle1"));
        Assert.True(Menu._StartLevelButton.activeSelf);
    }

    [Fact]
    public void RoundStartsAfterTheCountdownWithFullAmmo()
    {
        Run("PlayGame", "StartLevel");
        // StartLevel shows a countdown that changes once a second. Control is handed over only
        // when the label reads GO, which is why Round waits 3.6 seconds.
        Assert.Equal("3", Menu._LoadingLabel.text);
        Run("wait 1");
        Assert.Equal("2", Menu._LoadingLabel.text);
        Run("wait 1");
        Assert.Equal("1", Menu._LoadingLabel.text);
        Assert.False(Vehicle._CanControl);
        Run("wait 1");
        Assert.Equal("GO", Menu._LoadingLabel.text);
        Assert.True(Vehicle._CanControl);
        Assert.Equal("50", Menu._RifleAmmoText.text);
        Assert.Equal("3", Menu._RocketAmmoText.text);
        Assert.Same(Vehicle._Transform, CameraController.Instance.target);
        // By GO the vehicle has already moved forward along +x and the camera follows it.
        Assert.True(Vehicle._Transform.position.x > 0);
    }

    [Fact]
    public void KeysSteerLeftAndRight()
    {
        Round();
        float z = Vehicle._Transform.position.z;
        // A and RightArrow steer in opposite directions along z: left raises z and right lowers
        // it. Releasing a key returns the steer value to 0.
        Run("key A 0.5");
        Assert.True(Vehicle._Transform.position.z > z);
        Assert.Equal(0, Vehicle._SteerValue);
        z = Vehicle._Transform.position.z;
        Run("key RightArrow 0.5");
        Assert.True(Vehicle._Transform.position.z < z);
    }

    [Fact]
    public void DistanceScoresAndPaysACoinAt200()
    {
        Round();
        int coins = Menu._Coins;
        // Putting the vehicle at x 190, z 5 lets it cross 200 within half a second, which pays
        // exactly one coin. The score label mirrors _Distance.
        Vehicle._Transform.position = new Vector3(190, 0, 5);
        Run("wait 0.5");
        Assert.Equal(coins + 1, Menu._Coins);
        Assert.True(Menu._Distance > 200);
        Assert.Equal("Score: " + Menu._Distance, Menu._DistanceLabel.text);
        // HP starts at 10, so losing 3 leaves 7, and the boost slider shows that value after the
        // next frames.
        Vehicle.ChangeHP(-3);
        Run("wait 0.1");
        Assert.Equal(7, Menu._BoostSlider.value);
    }

    [Fact]
    public void RoadsideObjectsPaySlowBurnAndHurt()
    {
        Round();
        int coins = Menu._Coins;
        // The coin's RandomPick variant is read before the touch so it can be compared with the
        // collect effect's SelectPick, which must show the same variant.
        int variant = Item("Coin").GetComponent<ZombieDriveGame.RandomPick>()._SelectedIndex;
        Touch("Coin");
        // Touching a coin pays 5.
        Assert.Equal(coins + 5, Menu._Coins);
        Assert.Equal(variant, InScene("CoinCollect(Clone)")[0].GetComponent<ZombieDriveGame.SelectPick>()._SelectedIndex);
        float mud = Item("Mud").transform.position.x;
        Touch("Mud");
        // After two frames on the mud, the vehicle is expected to sit behind the mud's x.
        Assert.True(Vehicle._Transform.position.x < mud);
        Touch("Fire");
        // Fire keeps hurting for a second after the touch.
        Run("wait 1");
        Assert.True(Vehicle._HP < 10);
        Touch("Water");
        float hp = Vehicle._HP;
        Run("wait 1");
        // Water stops the burning, so HP stays level over the next second.
        Assert.Equal(hp, Vehicle._HP);
        Touch("Zombie");
        // A zombie costs 2 HP and leaves one blood effect.
        Assert.Equal(hp - 2, Vehicle._HP);
        Assert.Single(InScene("Blood(Clone)"));
    }

    [Fact]
    public void WeaponsShootFromAlternatingPointsAndDamageObjects()
    {
        Round();
        int coins = Menu._Coins;
        // The rifle button is held through the pointer rather than a command, so firing keeps
        // going until release. The first frame fires from the first flash point, on the +z side.
        Host.Pointer(Menu._RifleButton, true);
        Host.Step(Program.FrameTime);
        Assert.Equal("49", Menu._RifleAmmoText.text);
        Assert.True(Vehicle.RifleControllerInstance.FlashEffects[0].activeSelf);
        Assert.True(InScene("Bullet(Clone)")[0].transform.position.z > 0);
        Run("wait 0.2");
        // Within 0.2 seconds a bullet appears on the -z side, which shows the shots alternate
        // between points.
        Assert.Contains(InScene("Bullet(Clone)"), bullet => bullet.transform.position.z < 0);
        Host.Pointer(Menu._RifleButton, false);
        Run("wait 0.5");
        Assert.Equal("48", Menu._RifleAmmoText.text);
        // Two shots used 2 ammo. The expected +7 matches what a coin destroyed by a shot pays in
        // RuleTests.
        Assert.Equal(coins + 7, Menu._Coins);
        Run("press Launcher", "release Launcher");
        // A press and release on the launcher uses one of the 3 rockets.
        Assert.Equal("2", Menu._RocketAmmoText.text);
    }

    [Fact]
    public void CrashShowsScoreSavesBestAndShowsAds()
    {
        Round();
        Vehicle.ChangeHP(-100);
        Run("wait 0.3");
        // A crash first slows time and swaps in the destroyed version of the vehicle. The score
        // screen only appears after the 4-second wait.
        Assert.True(Time.timeScale < 1);
        Assert.True(Vehicle._DestroyedVersionTransform.gameObject.activeInHierarchy);
        Run("wait 4");
        int score = Menu._Distance;
        Assert.True(score > 0);
        Assert.True(Menu._CrashedSubScreen2.activeSelf);
        Assert.Equal($"Score: {score}\nBest: {score}", Menu._CrashedDistanceLabel.text);
        // The PlayerPrefs key Level holds the best score; on a first crash the score and the best
        // are equal.
        Assert.Equal(score, PlayerPrefs.GetInt("Level"));
        // A crash asks for an interstitial and shows the banner, unless ads are removed or turned
        // off in settings.
        Assert.True(AdWaterfall.get._BannerShown);
        Assert.Contains(AdWaterfallType.INTERSTITIAL, AdWaterfall.get._Requests);
    }

    [Fact]
    public void PauseAndResumeWithTheButtonAndEscape()
    {
        Round();
        Run("PausePressed");
        float x = Vehicle._Transform.position.x;
        Run("wait 1");
        Assert.True(Menu._PausedScreen.activeSelf);
        // While paused the vehicle does not move, even over a full second of waiting.
        Assert.Equal(x, Vehicle._Transform.position.x);
        // Escape toggles pause both ways. PausePressed unpauses as well, and time scale returns to
        // 1.
        Run("key Escape 0.1");
        Assert.False(Menu._PausedScreen.activeSelf);
        Assert.True(Vehicle._Transform.position.x > x);
        Run("key Escape 0.1");
        Assert.True(Menu._PausedScreen.activeSelf);
        Run("PausePressed");
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void ReplayKeepsTheVehicleAndRestartAndMenuLeaveTheRound()
    {
        Menu.AddCoin(200);
        // Buying Vehicle1 first shows that Regame keeps the chosen vehicle rather than falling
        // back to Vehicle0.
        Run("PlayGame", "ChangeCharacter 1", "BuyCharacter", "StartLevel", "wait 3.6");
        Crash();
        // Regame needs 6 seconds before control returns, longer than the 3.6 after StartLevel. The
        // level is rebuilt as the default Level(Clone).
        Run("Regame", "wait 6");
        Assert.Equal("Vehicle1(Clone)", Vehicle.name);
        Assert.True(Vehicle._CanControl);
        Assert.Equal("Level(Clone)", GameObject.FindGameObjectWithTag("Level").name);
        // The R key restarts to the character screen. LoadMainMenu then removes the vehicle
        // entirely.
        Run("key R 0.1", "wait 3");
        Assert.True(Menu._CharacterSelectScreen.activeSelf);
        Run("LoadMainMenu");
        Assert.True(Menu._MainMenu.activeSelf);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Player"));
    }

    [Fact]
    public void LevelChoiceWrapsAndALockedLevelIsBought()
    {
        // Stepping back from the first level wraps to index 1, so the menu holds two levels.
        Run("ChangeLevel -1");
        Assert.True(Menu._Levels[1].activeSelf);
        Assert.False(Menu._Levels[0].activeSelf);
        Run("ChangeLevel 1");
        Assert.Equal(0, Menu._LevelIndex);
        Menu.AddCoin(300);
        Run("ChangeLevel 1", "LevelButton");
        // Level2 is locked, so LevelButton opens the buy popup showing its name and price of 200.
        // With 300 coins, 100 remain after buying.
        Assert.Equal("Level2\n200", Menu._BuyLevelPopupLabel.text);
        // LevelButton is pressed again after the purchase; once owned, it goes on to the character
        // screen with Level2 chosen.
        Run("BuyLevelButton", "LevelButton");
        Assert.Equal(100, Menu._Coins);
        Assert.Equal("Level2", Menu._LevelName);
        Assert.True(Menu._CharacterSelectScreen.activeSelf);
    }

    [Fact]
    public void SettingsAreSavedAndShown()
    {
        // The steering buttons live in a private array, so reflection reads it; entry 0 is the
        // left button.
        var left = ((MenuManager.SteeringButton[])typeof(MenuManager).GetField("_SteringButtons", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Menu))[0];
        // In tap mode the button uses its tap anchor. SteeringModeChange moves it to the
        // accelerometer anchor and position.
        Assert.Equal(left.AnchorTap, left.Rect.anchorMin);
        // Each of these commands flips its setting once from the default, which stores 0 for music
        // and sound volume and 1 for steering.
        Run("MusicButton", "SoundButton", "SteeringModeChange");
        Assert.Equal(0, PlayerPrefs.GetInt("MusicVolume"));
        Assert.True(Menu._MusicIconOff[0].activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("SoundVolume"));
        Assert.True(Menu._SoundIconOff[0].activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("Steering"));
        Assert.True(Menu._AccelSteringIco.activeSelf);
        Assert.Equal(left.AnchorAccel, left.Rect.anchorMin);
        Assert.Equal((Vector2)left.PositionAccel, left.Rect.anchoredPosition);
    }

    [Fact]
    public void RewardedAdPaysCoinsOnTheCrashScreen()
    {
        Round();
        Crash();
        int coins = Menu._Coins, collected = Menu._CoinsCollected;
        // Without a watched rewarded ad the command pays nothing.
        Run("ShowRewardAd");
        Assert.Equal(coins, Menu._Coins);
        AdWaterfall.get._RewardedWatched = true;
        Run("ShowRewardAd");
        // A watched ad pays 50, plays the Show animation, and adds the 50 to the crash screen's
        // collected-coins label.
        Assert.Equal(coins + 50, Menu._Coins);
        Assert.Equal("Show", Menu._RewardedCoinsAnimator.lastRequest);
        Assert.Equal((collected + 50).ToString(), Menu._CrashedCoinsLabel.text);
    }

    [Fact]
    public void DeveloperModeGives3000Coins()
    {
        Run("DeveloperButton");
        Assert.Equal(3000, Menu._Coins);
        // Developer mode sets the coins both in the menu and in PlayerPrefs.
        Assert.Equal(3000, PlayerPrefs.GetInt("Coins"));
    }

    [Fact]
    public void ShopOpensAndTheFullVersionUnlocksAllAndStopsAds()
    {
        Run("ShowShop");
        Assert.True(Menu._ShopPopup.activeSelf);
        Run("HideShop");
        Assert.False(Menu._ShopPopup.activeSelf);
        // With coins still 0, unlocking owns Vehicle2 and lets Level2 start without the buy popup.
        Menu.UnlockGameAndRemoveAds();
        Assert.Equal(1, PlayerPrefs.GetInt("Vehicle2"));
        Run("ChangeLevel 1", "LevelButton", "StartLevel", "wait 3.6");
        Assert.Equal("Level2", Menu._LevelName);
        Crash();
        Assert.False(AdWaterfall.get._BannerShown);
        // After removing ads, a crash neither shows the banner nor queues any request.
        Assert.Empty(AdWaterfall.get._Requests);
    }

    [Fact]
    public void AdsFollowTheirSettingsAndHideAtStart()
    {
        Round();
        Crash();
        // The banner shown at the crash is hidden again once the next round begins.
        Run("Regame", "wait 6");
        Assert.False(AdWaterfall.get._BannerShown);
        // With the global banner off and no ad contexts required, a crash asks for no ads at all.
        Manager.Get<ModelManager>().globalBanner._Show = false;
        Manager.Get<ModelManager>().adRequirements._Contexts = new string[0];
        AdWaterfall.get._Requests.Clear();
        Crash();
        Assert.False(AdWaterfall.get._BannerShown);
        Assert.Empty(AdWaterfall.get._Requests);
    }

    [Fact]
    public void CrosspromoIconShowsAtLoadAndGoesAtStart()
    {
        Run("PlayGame");
        var icon = (RectTransform)Manager.Get<CrosspromoManager>()._Icon.transform;
        Assert.Same(Manager.Get<CanvasManager>().canvas.transform, icon.parent);
        // The icon sits on the canvas, anchored to the left edge at half height, and StartLevel
        // removes it from the scene.
        Assert.Equal(new Vector2(0, 0.5f), icon.anchorMin);
        Run("StartLevel");
        Assert.Empty(InScene("CrosspromoIcon"));
    }

    [Fact]
    public void MoreGamesAndAppStoreOpenTheSogURL()
    {
        var output = new StringWriter();
        TextWriter console = Console.Out;
        // Output is captured, and the real writer restored before asserting. The test expects each
        // of the two commands to write the URL to standard output, so Split yields three parts and
        // two occurrences.
        Console.SetOut(output);
        Run("SOG", "AppStoreButton");
        Console.SetOut(console);
        Assert.Equal(2, output.ToString().Split(GameScene.MoreGamesURL).Length - 1);
    }

    [Fact]
    public void SoundsPlayAndMusicFades()
    {
        // _SFXSource records only its last one-shot clip, so each check follows its own command. A
        // skid sound is any one of the skid clips.
        Run("PlayBoostSound");
        Assert.Same(Menu._BoostClip, Menu._SFXSource.lastOneShot);
        Run("PlaySkidSound");
        Assert.Contains(Menu._SFXSource.lastOneShot, Menu._SkidClips);
        Run("PlayButtonSound");
        Assert.Same(Menu._ButtonClip, Menu._SFXSource.lastOneShot);
        Menu.PlayOneShot(Menu._CoinClip);
        Assert.Same(Menu._CoinClip, Menu._SFXSource.lastOneShot);
        Round();
        // Music is kept down to 0.2 or less during a round. A second after returning to the menu
        // it has faded back up to at least 0.5.
        Assert.True(Menu._MusicAudioSource.volume <= 0.2f);
        Run("LoadMainMenu", "wait 1");
        Assert.True(Menu._MusicAudioSource.volume >= 0.5f);
    }
}
