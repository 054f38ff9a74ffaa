/*
 * Builds the whole game scene from code and hands it to Host. Load resets Host with the prefs
 * file, then makes the canvas and a MenuManager whose public fields FillMenu fills by reflection.
 * It then adds the camera, the managers, the prefab objects and three vehicles, and finally loads
 * one level instance beside the scene roots. Level reads menu._Blood, _Explosion and _CoinCollect,
 * so those prefabs must be set before any Level call. Every object is an empty GameObject named
 * after its role, carrying only the components the game code reads; two further level instances
 * are registered with Host under the names the level entries carry.
 */
using System;
using System.Reflection;
using Common.Behaviours;
using Common.Crosspromo;
using Common.Managers;
using UnityEngine;
using UnityEngine.EventSystems;
using ZombieDriveGame;

/// <summary>
/// Builds in code what the game's scene holds (menus, vehicles, camera, managers and the level),
/// and loads it. Blank objects stand for the art.
/// </summary>
public static class GameScene
{
    // Objects that the screens hold; the others sit on the canvas.
    static readonly (string Parent, string[] Children)[] _Layout =
    {
        ("_MainMenu", new[] { "_MoreGamesButton1", "_SocialPanel1", "_HighScoreButton1", "_ShopButton1", "_RewardButton" }),
        ("_CrashedScreen", new[] { "_CrashedSubScreen1", "_CrashedSubScreen2", "_MoreGamesButton2", "_SocialPanel2", "_HighScoreButton2", "_ShopButton2" }),
        ("_CrashedSubScreen2", new[] { "_CrashedDistanceLabel", "_CrashedCoinsLabel", "_CrashedBestLabel" }),
        ("_CharacterSelectScreen", new[] { "_BuyRiderButton", "_StartLevelButton", "_RiderSelectCoinsText", "_RiderCostLabel" }),
        ("_GameScreen2", new[] { "_RifleButton", "_LauncherButton", "_RifleAmmoText", "_RocketAmmoText", "_DistanceLabel", "_LevelLabel" }),
        ("_PausedScreen", new[] { "_PauseInfoLabel", "_PausedCoinsCount" }),
        ("_LoadScreen", new[] { "_LoadingLabel" }),
        ("_Popup", new[] { "_PopLabel" }),
        ("_BuyLevelPopup", new[] { "_BuyLevelPopupLabel" }),
    };
    /// <summary>
    /// Each name here and in _Layout is a public MenuManager field name that Field looks up; a name
    /// with no such field makes Field throw. Hiding a parent such as _PausedScreen leaves its
    /// _Layout children active themselves but inactive in the hierarchy.
    /// </summary>
    static readonly string[] _HiddenAtStart = { "_LoadScreen", "_PausedScreen", "_CrashedScreen", "_GameScreen1", "_GameScreen2", "_CharacterSelectScreen", "_Popup", "_ShopPopup", "_BuyLevelPopup", "_LoadingImage", "_LoadingLogo" };

    public const string MoreGamesURL = "https://example.com/more-games";

    /// <summary>
    /// Builds the scene and loads it. PlayerPrefs come from prefsFile, or start empty without one.
    /// </summary>
    public static MenuManager Load(string prefsFile)
    {
        Host.Reset(prefsFile);
        Canvas canvas = Make("Canvas").AddComponent<Canvas>();
        MenuManager menu = Make("MenuManager").AddComponent<MenuManager>();
        // FillMenu runs first because it creates every canvas object the later steps touch; it
        // also fills _Blood, _Explosion, _CoinCollect and _VehiclePrefabs with canvas objects,
        // which the prefab lines below replace with root objects.
        FillMenu(menu, canvas.transform);

        GameObject camera = Make("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraController>();
        menu._CameraShake = camera.AddComponent<CameraShake>();

        GameObject managers = Make("Managers");
        ModelManager model = managers.AddComponent<ModelManager>();
        model.sog._Enabled = true;
        model.sog._URL = MoreGamesURL;
        model.globalBanner._Show = true;
        // Only "common" passes AdRequirementsModel.HasToShowAdForContext: "common" gives true, any
        // other context false.
        model.adRequirements._Contexts = new[] { "common" };
        managers.AddComponent<CanvasManager>().canvas = canvas;
        managers.AddComponent<CrosspromoManager>();
        // This component's Awake sets DeveloperModeBehaviour.get; it sits on the canvas but in no
        // MenuManager field.
        Make("DeveloperButton", canvas.transform).AddComponent<DeveloperModeBehaviour>();

        // Prefabs: not in the scene.
        menu._Blood = Make("Blood");
        menu._Explosion = Make("Explosion");
        menu._Explosion.AddComponent<ParticleSystem>();
        menu._CoinCollect = Make("CoinCollect");
        // SelectPick, not RandomPick, so the shown child is set by a Select call; its three
        // variants match the level coin's, so one index names the same variant in both.
        Variants(menu._CoinCollect.AddComponent<SelectPick>());
        // Speeds are in units per second, since RocketController moves _Speed * deltaTime each
        // frame: at 0.02 s a frame a bullet covers 2.4 units, and 360 over its default 3 s life.
        GameObject bullet = Ammo("Bullet", 120, 1), rocket = Ammo("Rocket", 80, 5);
        // Cost, max HP, speed and sideways speed rise with the index; VehicleController scales
        // _Speed by 0.001, so Vehicle0 drives 30 units a second and Vehicle2 50. All three share
        // the two shot prefabs.
        menu._VehiclePrefabs = new[]
        {
            Vehicle("Vehicle0", 0, 10, 30000, 5, bullet, rocket),
            Vehicle("Vehicle1", 150, 14, 40000, 6, bullet, rocket),
            Vehicle("Vehicle2", 400, 20, 50000, 8, bullet, rocket),
        };
        // The free first vehicle is the default.
        menu._VehiclePrefab = menu._VehiclePrefabs[0];
        // Each Level call builds a new, separate object; these names match the _LevelName of the
        // entries made in FillMenu, and the instance loaded below is a third one.
        Host.Register("Level", Level("Level", menu));
        Host.Register("Level2", Level("Level2", menu));

        Host.Load(canvas.gameObject, menu.gameObject, camera, managers, Level("Level", menu));
        return menu;
    }

    /// <summary>
    /// A null parent leaves the object at the root; active false is used for the wreck, the flashes
    /// and the second level entry.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.parent = parent;
        go.SetActive(active);
        return go;
    }

    #region Menus
    /// <summary>
    /// Every screen, button, label, slider, sound and icon that MenuManager reads, named after
    /// its field.
    /// </summary>
    static void FillMenu(MenuManager menu, Transform canvas)
    {
        // GetFields without flags returns only public fields, static ones included; private fields
        // such as the steering buttons are set later through Private.
        foreach (FieldInfo field in typeof(MenuManager).GetFields())
        {
            // TrimStart drops every leading underscore, so field _MainMenu becomes object
            // MainMenu; Field looks objects up by field name, not object name.
            string name = field.Name.TrimStart('_');
            Type type = field.FieldType;
            if (type == typeof(GameObject))
            {
                field.SetValue(menu, Make(name, canvas));
            }
            else if (type == typeof(GameObject[]))
            {
                field.SetValue(menu, new[] { Make(name, canvas) });
            }
            else if (type == typeof(AudioClip[]))
            {
                // A field _X gets two clips, named X0 and X1.
                field.SetValue(menu, new[] { new AudioClip { name = name + "0" }, new AudioClip { name = name + "1" } });
            }
            else if (type == typeof(AudioClip))
            {
                field.SetValue(menu, new AudioClip { name = name });
            }
            else if (typeof(Component).IsAssignableFrom(type) && type.Namespace?.StartsWith("UnityEngine") == true && !typeof(Transform).IsAssignableFrom(type))
            {
                // The prefix test also admits UnityEngine.UI types; Transform and its subclasses
                // are left out, and component types from other namespaces are skipped, so those
                // fields keep their values.
                field.SetValue(menu, Make(name, canvas).AddComponent(type));
            }
        }
        // Reparenting runs only after every field object exists; _CrashedSubScreen2 is both child
        // and parent, and a moved transform takes its children along, so the entry order does not
        // matter.
        foreach ((string parent, string[] children) in _Layout)
        {
            foreach (string child in children)
            {
                Field(menu, child).transform.parent = Field(menu, parent).transform;
            }
        }
        foreach (string hidden in _HiddenAtStart)
        {
            Field(menu, hidden).SetActive(false);
        }
        menu._Popup.AddComponent<Animator>();
        menu._GameScreen1.AddComponent<CanvasGroup>();
        menu._RifleButton.AddComponent<EventTrigger>();
        menu._LauncherButton.AddComponent<EventTrigger>();
        // Replaces the one-object arrays the loop gave these two fields.
        menu._SOGButtons = new[] { menu._MoreGamesButton1, menu._MoreGamesButton2 };
        // Level costs 0, so its entry always loads it; Level2 costs 200 coins, and its entry
        // starts hidden.
        menu._Levels = new[] { LevelEntry("Level", 0, menu._MainMenu, true), LevelEntry("Level2", 200, menu._MainMenu, false) };

        var buttons = new[]
        {
            Steering("LeftButton", menu._GameScreen2, new Vector2(0, 0), new Vector2(0, 0.5f)),
            Steering("RightButton", menu._GameScreen2, new Vector2(1, 0), new Vector2(1, 0.5f)),
        };
        // The name must match MenuManager's private field exactly, spelling included, or GetField
        // returns null and SetValue throws.
        Private(menu, "_SteringButtons", buttons);
        Private(menu, "_AccelometerSensitivity", 0.1f);
    }

    static GameObject Field(MenuManager menu, string name)
    {
        object value = typeof(MenuManager).GetField(name).GetValue(menu);
        // A field holding a component gives that component's object; a null value or a value that
        // is not a component throws.
        return value as GameObject ?? ((Component)value).gameObject;
    }

    static void Private(MenuManager menu, string name, object value) => typeof(MenuManager).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(menu, value);

    /// <summary>
    /// Tap steering puts the button in a bottom corner; tilt steering moves it up the side.
    /// </summary>
    static MenuManager.SteeringButton Steering(string name, GameObject screen, Vector2 anchorTap, Vector2 anchorAccel)
    {
        // Made here instead of with Make so that it has a RectTransform, which the SteeringButton
        // keeps as Rect.
        var button = new GameObject(name, typeof(RectTransform));
        button.transform.parent = screen.transform;
        return new MenuManager.SteeringButton
        {
            Rect = (RectTransform)button.transform,
            AnchorTap = anchorTap,
            AnchorAccel = anchorAccel,
            PositionTap = new Vector3(anchorTap.x == 0 ? 100 : -100, 100, 0),
            PositionAccel = new Vector3(anchorTap.x == 0 ? 60 : -60, 0, 0),
        };
    }

    static GameObject LevelEntry(string level, int cost, GameObject menu, bool active)
    {
        LevelButtonScript entry = Make(level, menu.transform, active).AddComponent<LevelButtonScript>();
        entry._LevelName = level;
        entry._LevelCost = cost;
        return entry.gameObject;
    }
    #endregion

    #region Vehicles
    static GameObject Ammo(string name, float speed, int damage)
    {
        GameObject ammo = Make(name);
        // The trigger that RocketController's OnTriggerEnter relies on, with the default radius of
        // 0.5.
        ammo.AddComponent<Collider>().isTrigger = true;
        RocketController controller = ammo.AddComponent<RocketController>();
        controller._Speed = speed;
        controller._Damage = damage;
        return ammo;
    }

    static GameObject Vehicle(string name, int cost, float hpMax, float speed, float turnSpeed, GameObject bullet, GameObject rocket)
    {
        GameObject root = Make(name);
        root.tag = "Player";
        // Radius 1.5, the same as each roadside trigger.
        root.AddComponent<Collider>().radius = 1.5f;
        VehicleController vehicle = root.AddComponent<VehicleController>();
        vehicle._Cost = cost;
        vehicle._HPMax = hpMax;
        vehicle._Speed = speed;
        vehicle._TurnSpeed = turnSpeed;
        Make("Body", root.transform);
        // The wreck starts hidden; VehicleController.Crash activates only this child, hiding Body,
        // Rifle and Launcher.
        vehicle._DestroyedVersionTransform = Make("Wreck", root.transform, false).transform;
        vehicle.RifleControllerInstance = Weapon("Rifle", root, bullet, 2, 0.2f);
        vehicle.LauncherControllerInstance = Weapon("Launcher", root, rocket, 0, 1);
        return root;
    }

    /// <summary>
    /// A weapon with two shot points ahead of the vehicle, and a flash at each where it has them.
    /// </summary>
    static WeaponController Weapon(string name, GameObject vehicle, GameObject ammo, int flashes, float delay)
    {
        WeaponController weapon = Make(name, vehicle.transform).AddComponent<WeaponController>();
        weapon._AmmoPrefab = ammo;
        // There are always two shot points, so flashes must be 0 to 2: a third flash would index
        // past _ShotPoints below.
        weapon._ShotPoints = new Transform[2];
        weapon.FlashEffects = new GameObject[flashes];
        for (int i = 0; i < 2; i++)
        {
            weapon._ShotPoints[i] = Make("ShotPoint" + i, weapon.transform).transform;
            // Left and right of centre, 1 up and 2 ahead; VehicleController turns the vehicle to
            // yaw 90, so local +z points along the road's +x.
            weapon._ShotPoints[i].localPosition = new Vector3(i == 0 ? -0.6f : 0.6f, 1, 2);
        }
        for (int i = 0; i < flashes; i++)
        {
            // Flash i is a hidden child of shot point i.
            weapon.FlashEffects[i] = Make("Flash" + i, weapon._ShotPoints[i], false);
        }
        weapon.FlashTime = 0.1f;
        weapon.DelayShotTime = delay;
        return weapon;
    }
    #endregion

    #region Level
    /// <summary>
    /// The road along +x with a roadside object of each kind; the car starts at 0.
    /// </summary>
    static GameObject Level(string name, MenuManager menu)
    {
        GameObject level = Make(name);
        level.tag = "Level";
        Transform blood = menu._Blood.transform, explosion = menu._Explosion.transform;
        // The first object is 40 units ahead, which Vehicle0 at 30 units a second reaches after
        // about 1.3 s; the coin-collect prefab is its touch effect.
        ZDGTouchable coin = Touchable(level, "Coin", 40, menu._CoinCollect.transform);
        coin._CoinsToAdd = 5;
        // RandomPick picks one of the three variants in its Awake.
        Variants(coin.gameObject.AddComponent<RandomPick>());
        ZDGTouchable mud = Touchable(level, "Mud", 80);
        mud._SlowTime = 1;
        mud._Knockback = 2;
        Touchable(level, "Fire", 120)._BurnTime = 3;
        Touchable(level, "Water", 160)._WaterPickup = true;
        Touchable(level, "Shield", 200)._ShieldTime = 2;
        // Zombies use the blood prefab and barrels the explosion prefab as touch effects; the
        // other objects have none.
        Touchable(level, "Zombie", 240, blood)._HPChange = -2;
        Touchable(level, "Barrel", 320, explosion)._HPChange = -2;
        Touchable(level, "InstaSpikes", 330)._HPChange = -1;
        Touchable(level, "FireBarrel", 345, explosion)._HPChange = -3;
        Touchable(level, "Zombie", 385, blood)._HPChange = -2;
        Touchable(level, "BioBarrel", 500, explosion)._HPChange = -2;
        ZDGTouchable lake = Touchable(level, "Lake", 600);
        lake._SinkPlace = true;
        // Moved off the road line to z 6, so driving straight at z 0 passes beside it; the vehicle
        // changes z only by steering, at _SteerValue * _TurnSpeed units a second.
        lake.transform.localPosition = new Vector3(600, 0, 6);
        // -100 exceeds every vehicle's max HP, which is at most 20.
        Touchable(level, "Wall", 700)._HPChange = -100;
        return level;
    }

    static ZDGTouchable Touchable(GameObject level, string name, float x, Transform touchEffect = null)
    {
        GameObject go = Make(name, level.transform);
        // x is the distance along the road from the level's origin.
        go.transform.localPosition = new Vector3(x, 0, 0);
        Collider trigger = go.AddComponent<Collider>();
        trigger.isTrigger = true;
        trigger.radius = 1.5f;
        ZDGTouchable touchable = go.AddComponent<ZDGTouchable>();
        touchable.touchEffect = touchEffect;
        return touchable;
    }

    static void Variants(SelectPick pick)
    {
        // Child order gives the indices for Select: 0 Gold, 1 Silver, 2 Bronze.
        foreach (string variant in new[] { "Gold", "Silver", "Bronze" })
        {
            Make(variant, pick.transform);
        }
    }
    #endregion
}
