/*
 * Checks the narrower rules behind the jobs in JobTests, one rule per test: steering stops and
 * tilt, the coin pay per 200 of distance, when pausing and crashing are allowed, the best score,
 * prices, chain explosions, shot damage, ammo limits, sink places and the shield. Most tests start
 * a round through Round, then change a field or call a game method directly before checking the
 * result.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The rules and branches that the jobs rest on.
/// </summary>
public class RuleTests : GameTest
{
    [Fact]
    public void EachSteeringStopClearsOnlyItsSideAndTiltHasADeadZone()
    {
        Round();
        // Each stop clears only its own side, so a held left stays at 1 after a right stop and the
        // reverse gives -1. In tilt mode a tilt of -0.5 steers left, 0.5 steers right, and 0.05
        // falls inside the dead zone and gives 0.
        Run("LeftStart", "RightStop");
        Assert.Equal(1, Vehicle._SteerValue);
        Run("RightStart", "LeftStop");
        Assert.Equal(-1, Vehicle._SteerValue);
        Run("RightStop", "SteeringModeChange", "tilt -0.5");
        Assert.Equal(1, Vehicle._SteerValue);
        Run("tilt 0.05");
        Assert.Equal(0, Vehicle._SteerValue);
        Run("tilt 0.5");
        Assert.Equal(-1, Vehicle._SteerValue);
    }

    [Fact]
    public void ACoinIsPaidAtEachMultipleOf200ReachedOrPassed()
    {
        Round();
        // Control is taken away so the vehicle stays where the loop puts it. 199 pays nothing, 201
        // passes 200, and exactly 400 counts as reaching it, for 2 coins in total.
        Vehicle._CanControl = false;
        int coins = Menu._Coins;
        foreach (float x in new[] { 199f, 201f, 400f })
        {
            Vehicle._Transform.position = new Vector3(x, 0, 5);
            Program.Wait(0.04f);
        }
        Assert.Equal(coins + 2, Menu._Coins);
    }

    [Fact]
    public void PauseOnlyAtFullSpeedAndOneCrashARoundNotWhilePaused()
    {
        Round();
        Run("PausePressed");
        // A crash while paused is ignored, so no crash screen appears after unpausing.
        Menu.Crashed();
        Run("wait 1", "PausePressed");
        Assert.False(Menu._CrashedScreen.activeSelf);
        Menu.Crashed();
        // During the slow motion after a crash, PausePressed does nothing.
        Run("wait 0.3", "PausePressed");
        Assert.False(Menu._PausedScreen.activeSelf);
        Run("wait 4");
        // Once the crash screen is up, a further Crashed call does not start the sequence again,
        // so sub-screen 2 is still showing a tenth of a second later.
        Menu.Crashed();
        Run("wait 0.1");
        Assert.True(Menu._CrashedSubScreen2.activeSelf);
    }

    [Fact]
    public void TheBestScoreIsKeptOnlyWhenBeaten()
    {
        // A preset best of 1000 is higher than a short round's score, so it is kept and shown.
        // After resetting it to 1, the next crash records the new score.
        PlayerPrefs.SetInt("Level", 1000);
        Round();
        Crash();
        Assert.Equal(1000, PlayerPrefs.GetInt("Level"));
        Assert.EndsWith("Best: 1000", Menu._CrashedDistanceLabel.text);
        PlayerPrefs.SetInt("Level", 1);
        Run("Regame", "wait 6");
        Crash();
        Assert.Equal(Menu._Distance, PlayerPrefs.GetInt("Level"));
    }

    [Fact]
    public void NotEnoughMoneyForAVehicleOrALevel()
    {
        Run("PlayGame", "ChangeCharacter 1", "BuyCharacter");
        Assert.Equal("Not Enough Money", Menu._PopLabel.text);
        // A failed purchase shows the popup and does not even create the Vehicle1 key.
        Assert.False(PlayerPrefs.HasKey("Vehicle1"));
        Menu._Popup.SetActive(false);
        Run("LoadMainMenu", "ChangeLevel 1", "LevelButton");
        Assert.True(Menu._Popup.activeSelf);
        // Buying a locked level with 0 coins opens the shortage popup instead of the buy popup.
        Assert.False(Menu._BuyLevelPopup.activeSelf);
        Assert.Equal(0, Menu._Coins);
    }

    [Fact]
    public void BarrelsExplodeInChainsButNotBioOrInstaObjects()
    {
        Round();
        GameObject insta = Item("InstaSpikes").gameObject, chained = Item("FireBarrel").gameObject, farZombie = Item("Zombie").gameObject;
        // The zombie is moved to x 385, a spot the test expects the chain of explosions to reach.
        // Insta objects survive a barrel, and a bio barrel leaves a wall at x 510 standing.
        farZombie.transform.position = new Vector3(385, 0, 0);
        Touch("Barrel");
        Assert.True(insta.activeSelf);
        Assert.False(chained.activeSelf);
        Assert.False(farZombie.activeSelf);
        Assert.Contains(InScene("Explosion(Clone)"), effect => effect.GetComponent<ParticleSystem>().shapeRadius == 15);
        GameObject wall = Item("Wall").gameObject;
        wall.transform.position = new Vector3(510, 0, 0);
        Touch("BioBarrel");
        Assert.True(wall.activeSelf);
    }

    [Fact]
    public void ShotZombiesLoseHPStepByStepAndShotCoinsPayTwoMore()
    {
        Round();
        var zombie = Item("Zombie");
        zombie.GetAmmoDamage(1);
        Assert.True(zombie.gameObject.activeSelf);
        // A zombie takes two hits of 1. When reactivated, it needs two hits again.
        zombie.GetAmmoDamage(1);
        Assert.False(zombie.gameObject.activeSelf);
        zombie.gameObject.SetActive(true);
        zombie.GetAmmoDamage(1);
        Assert.True(zombie.gameObject.activeSelf);
        int coins = Menu._Coins;
        var coin = Item("Coin");
        coin.GetAmmoDamage(1);
        coin.gameObject.SetActive(true);
        coin.GetAmmoDamage(1);
        // Each shot coin pays 5 plus 2, so two coins give 14.
        Assert.Equal(coins + 14, Menu._Coins);
    }

    [Fact]
    public void AmmoStopsAtZero()
    {
        Round();
        // Four launches against 3 rockets leave 0; ammo never goes below 0.
        Run("LaunchRocketButton", "LaunchRocketButton", "LaunchRocketButton", "LaunchRocketButton");
        Assert.Equal("0", Menu._RocketAmmoText.text);
    }

    [Fact]
    public void ASinkPlaceSkipsThePayloadAndSinks()
    {
        Round();
        var lake = Item("Lake");
        // The coins and HP set on the lake are not applied. HP stays at 10, and the vehicle sinks
        // and crashes.
        lake._CoinsToAdd = 5;
        lake._HPChange = -1;
        int coins = Menu._Coins;
        Touch("Lake");
        Assert.Equal(coins, Menu._Coins);
        Assert.Equal(10, Vehicle._HP);
        Assert.True(Menu._Crashed);
    }

    [Fact]
    public void TheShieldBlocksDamageForItsTime()
    {
        Round();
        Touch("Shield");
        // While the shield lasts, a zombie costs nothing. After 2 seconds the shield has run out,
        // so the same hit takes HP from 10 to 8.
        Touch("Zombie");
        Assert.Equal(10, Vehicle._HP);
        Run("wait 2");
        Touch("Zombie");
        Assert.Equal(8, Vehicle._HP);
    }
}
