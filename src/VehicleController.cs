using UnityEngine;

/// <summary>
/// The player's vehicle. While it may be controlled it drives forward along +x and steers
/// sideways; it takes damage, burns, is shielded, slowed and knocked back, and crashes once, at
/// HP 0 or when it sinks.
/// </summary>
public class VehicleController : MonoBehaviour
{
    //Singleton: the vehicle spawned last
    public static VehicleController Instance;

    public Transform _Transform;
    public float _HP,
                _HPMax = 10,
                _Speed = 35000,
                _TurnSpeed = 5;
    public int _Cost;
    // +1 steers left, -1 right, 0 goes straight.
    public float _SteerValue;
    public bool _CanControl;
    // Its x is the forward drive, set to 1 when a round starts.
    public Vector3 _MovePosition;
    public WeaponController RifleControllerInstance,
                            LauncherControllerInstance;
    // The wreck, a hidden child that is shown in place of the body after a crash.
    public Transform _DestroyedVersionTransform;
    public float _BurnDamagePerSecond = 1;

    private float _SlowTime,
                _BurnTime,
                _ShieldTime;
    private bool _Crashed;

    #region Unity methods
    void Awake()
    {
        Instance = this;
        _Transform = transform;
        _HP = _HPMax;
    }

    void Start()
    {
        // The weapons fire from MenuManager's buttons and show their ammo in its texts.
        RifleControllerInstance.ShotButton = MenuManager.Instance._RifleButton;
        RifleControllerInstance.AmmoText = MenuManager.Instance._RifleAmmoText;
        LauncherControllerInstance.ShotButton = MenuManager.Instance._LauncherButton;
        LauncherControllerInstance.AmmoText = MenuManager.Instance._RocketAmmoText;
    }

    /// <summary>
    /// Kinematic driving: _Speed is in thousandths of a unit per second, so 35000 drives 35 units
    /// a second, halved while slowed; _TurnSpeed is the sideways speed.
    /// </summary>
    void Update()
    {
        if (!_CanControl)
        {
            return;
        }
        float deltaTime = Time.deltaTime;
        _SlowTime -= deltaTime;
        _ShieldTime -= deltaTime;
        if (_BurnTime > 0)
        {
            _BurnTime -= deltaTime;
            ChangeHP(-_BurnDamagePerSecond * deltaTime);
        }
        float speed = _Speed * 0.001f * (_SlowTime > 0 ? 0.5f : 1f);
        _Transform.position += new Vector3(_MovePosition.x * speed, 0, _SteerValue * _TurnSpeed) * deltaTime;
        _Transform.rotation = Quaternion.Euler(0, 90 - _SteerValue * 20, 0);
    }
    #endregion

    #region Effects
    public void Slow(float time, float knockback)
    {
        _SlowTime = time;
        _Transform.position -= _Transform.forward * knockback;
    }

    public void Burn(float time)
    {
        _BurnTime = time;
    }

    public void StopBurn()
    {
        _BurnTime = 0;
    }

    public void Shield(float time)
    {
        _ShieldTime = time;
    }

    /// <summary>
    /// Adds the amount to HP, up to _HPMax; damage is blocked while shielded. HP 0 crashes.
    /// </summary>
    public void ChangeHP(float amount)
    {
        if (amount < 0 && _ShieldTime > 0)
        {
            return;
        }
        _HP = Mathf.Clamp(_HP + amount, 0, _HPMax);
        if (_HP <= 0)
        {
            Crash();
        }
    }

    public void Sink()
    {
        Crash();
    }

    void Crash()
    {
        if (_Crashed)
        {
            return;
        }
        _Crashed = true;
        _CanControl = false;
        for (int i = 0; i < _Transform.childCount; i++)
        {
            Transform child = _Transform.GetChild(i);
            child.gameObject.SetActive(child == _DestroyedVersionTransform);
        }
        MenuManager.Instance.Crashed();
    }
    #endregion
}
