using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Common.Behaviours;
using Common.Crosspromo;
using Common.Managers;
using Common.Waterfall;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: loads the scene, then plays it from one command a line on standard input and prints
/// what a player would see after each.
/// </summary>
public static class Program
{
    public const float FrameTime = 0.02f;
    public const string PrefsFile = "PlayerPrefs.txt";

    // Public MenuManager methods that no button calls: the store's answer to a purchase, and
    // the vehicle's crash report.
    static readonly string[] _NotButtons = { "UnlockGameAndRemoveAds", "Crashed" };

    public static MenuManager Menu;

    public static void Main(string[] args)
    {
        if (args.Contains("--offline"))
        {
            Application.internetReachability = NetworkReachability.NotReachable;
        }
        Load(PrefsFile);
        Console.Write(Describe());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length > 0)
            {
                Console.WriteLine("> " + line);
                Run(line);
                Console.Write(Describe());
            }
        }
        // As Unity does on quit.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Builds and loads the scene, and runs its first frames.
    /// </summary>
    public static void Load(string prefsFile)
    {
        Menu = GameScene.Load(prefsFile);
        Wait(0.1f);
    }

    /// <summary>
    /// Runs frames for the given seconds of frame time.
    /// </summary>
    public static void Wait(float seconds)
    {
        for (float time = 0; time < seconds - FrameTime / 2; time += FrameTime)
        {
            Host.Step(FrameTime);
        }
    }

    /// <summary>
    /// A button's name (a MenuManager handler, with an int argument where it takes one,
    /// LevelButton, DeveloperButton), press or release with Rifle or Launcher,
    /// key KEYCODE SECONDS, tilt X or wait SECONDS; then a few frames run.
    /// </summary>
    public static void Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string command = words[0];
        float Number(int index) => float.Parse(words[index], CultureInfo.InvariantCulture);
        MethodInfo handler = typeof(MenuManager).GetMethod(command, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
        try
        {
            if (command == "wait" && words.Length == 2)
            {
                Wait(Number(1));
            }
            else if (command == "tilt" && words.Length == 2)
            {
                Host.Tilt(Number(1));
            }
            else if (command == "key" && words.Length == 3 && Enum.TryParse(words[1], out KeyCode key))
            {
                Host.Key(key, true);
                Wait(Number(2));
                Host.Key(key, false);
            }
            else if ((command == "press" || command == "release") && words.Length == 2 && (words[1] == "Rifle" || words[1] == "Launcher"))
            {
                Host.Pointer(words[1] == "Rifle" ? Menu._RifleButton : Menu._LauncherButton, command == "press");
            }
            else if (command == "LevelButton")
            {
                Menu._Levels[Menu._LevelIndex].GetComponent<LevelButtonScript>().LevelButton();
            }
            else if (command == "DeveloperButton")
            {
                DeveloperModeBehaviour.get.DeveloperButton();
            }
            else if (handler != null && !_NotButtons.Contains(command) && handler.GetParameters().Length == words.Length - 1
                && handler.GetParameters().All(parameter => parameter.ParameterType == typeof(int)))
            {
                handler.Invoke(Menu, words.Skip(1).Select(word => (object)int.Parse(word)).ToArray());
            }
            else
            {
                Console.WriteLine("Unknown command: " + line);
                return;
            }
        }
        catch (Exception e) when (e is FormatException || e is TargetInvocationException)
        {
            Console.WriteLine("Failed: " + (e.InnerException ?? e).Message);
        }
        Wait(5 * FrameTime);
    }

    /// <summary>
    /// The active screens and buttons, the labels, the coins, the vehicle, the sound, ads and
    /// cross-promotion.
    /// </summary>
    public static string Describe()
    {
        var text = new StringBuilder();
        var screens = typeof(MenuManager).GetFields().Select(field => field.GetValue(Menu))
            .SelectMany(value => value as GameObject[] ?? new[] { value as GameObject })
            .Where(go => go && go.activeInHierarchy && go.transform.root.GetComponent<Canvas>() != null);
        text.AppendLine("Screens: " + string.Join(", ", screens.Distinct().Select(go => go.name)));
        var labels = typeof(MenuManager).GetFields().Where(field => field.FieldType == typeof(Text)).Select(field => (Text)field.GetValue(Menu))
            .Where(label => label.gameObject.activeInHierarchy && label.text.Length > 0);
        text.AppendLine("Labels: " + string.Join(" | ", labels.Select(label => label.name + ": " + label.text.Replace("\n", " / "))));
        text.AppendLine($"Coins: {Menu._Coins}   Time scale: {Time.timeScale:0.##}   Coins animation: {Menu._RewardedCoinsAnimator.lastRequest}");
        text.AppendLine($"Sound: {AudioListener.volume}, last {Menu._SFXSource.lastOneShot?.name}   Music muted: {Menu._MusicAudioSource.mute}, volume {Menu._MusicAudioSource.volume:0.##}");
        VehicleController vehicle = VehicleController.Instance;
        if (vehicle)
        {
            text.AppendLine($"Vehicle: {vehicle.name} at {vehicle._Transform.position}, HP {vehicle._HP:0.#}/{vehicle._HPMax}, steer {vehicle._SteerValue}");
        }
        GameObject icon = Manager.Get<CrosspromoManager>()._Icon;
        text.AppendLine($"Ads: banner {(AdWaterfall.get._BannerShown ? "up" : "hidden")}, requests [{string.Join(", ", AdWaterfall.get._Requests)}]   Cross-promotion: "
            + (icon ? "icon at " + ((RectTransform)icon.transform).anchorMin : "none"));
        return text.ToString();
    }
}
