using UnityEngine;
using ZombieDriveGame;

/// <summary>
/// A shot (rifle bullet or rocket): flies along its direction and damages the first roadside
/// object that it reaches, or is gone after its lifetime.
/// </summary>
public class RocketController : MonoBehaviour
{
    public float _Speed = 100,
                _LifeTime = 3;
    public int _Damage = 1;

    private Vector3 _Direction;

    public void Init(Vector3 direction)
    {
        _Direction = direction;
    }

    void Update()
    {
        transform.position += _Direction * (_Speed * Time.deltaTime);
        _LifeTime -= Time.deltaTime;
        if (_LifeTime <= 0)
        {
            Destroy(gameObject);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        ZDGTouchable touchable = other.GetComponent<ZDGTouchable>();
        if (touchable)
        {
            touchable.GetAmmoDamage(_Damage);
            Destroy(gameObject);
        }
    }
}
