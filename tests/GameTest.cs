using System.Linq;
using Common.Waterfall;
using UnityEngine;
using Xunit;
using ZombieDriveGame;

// The game's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test loads the start's scene afresh, with empty PlayerPrefs and fresh static state, and
/// plays it with the start's commands.
/// </summary>
public abstract class GameTest
{
    protected static MenuManager Menu => Program.Menu;
    protected static VehicleController Vehicle => VehicleController.Instance;

    protected GameTest()
    {
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Load(null);
    }

    protected static void Load(string prefsFile)
    {
        MenuManager.firstGame = true;
        AdWaterfall.get._Requests.Clear();
        AdWaterfall.get._BannerShown = false;
        AdWaterfall.get._RewardedWatched = false;
        Program.Load(prefsFile);
    }

    protected static void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            Program.Run(command);
        }
    }

    /// <summary>
    /// Plays up to the start of a round: the vehicle has control and the load screen is gone.
    /// </summary>
    protected static void Round() => Run("PlayGame", "StartLevel", "wait 3.6");

    protected static void Crash()
    {
        Vehicle.ChangeHP(-100);
        Run("wait 4");
    }

    /// <summary>
    /// The first active roadside object of that name.
    /// </summary>
    protected static ZDGTouchable Item(string name) => GameObject.FindGameObjectWithTag("Level").GetComponentsInChildren<ZDGTouchable>().First(item => item.name == name);

    /// <summary>
    /// Puts the vehicle on the object and runs two frames.
    /// </summary>
    protected static void Touch(string name)
    {
        Vehicle._Transform.position = Item(name).transform.position;
        Program.Wait(0.04f);
    }

    protected static GameObject[] InScene(string name) => Host._Scene.Where(go => go.name == name).ToArray();
}
