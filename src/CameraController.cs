using UnityEngine;

/// <summary>
/// The main camera: views the vehicle on the character screen, and follows its target.
/// </summary>
public class CameraController : MonoBehaviour
{
    //Singleton
    public static CameraController Instance;

    public Transform target;
    public Vector3 _FollowOffset = new Vector3(-12, 6, 0),
                _CharacterScreenPosition = new Vector3(0, 3, -8);

    void Awake()
    {
        Instance = this;
    }

    void LateUpdate()
    {
        if (target)
        {
            transform.position = target.position + _FollowOffset;
        }
    }

    /// <summary>
    /// Views the vehicle that the character screen shows at the origin.
    /// </summary>
    public void SetCharacterScreenCamera()
    {
        target = null;
        transform.position = _CharacterScreenPosition;
        transform.rotation = Quaternion.identity;
    }

    /// <summary>
    /// Follows the given transform from behind, looking along the road.
    /// </summary>
    public void ResetCamera(Transform followed)
    {
        target = followed;
        transform.rotation = Quaternion.Euler(15, 90, 0);
        LateUpdate();
    }
}
