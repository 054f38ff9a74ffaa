using System.Collections;
using UnityEngine;

/// <summary>
/// Shakes the camera briefly, after the camera has moved in the frame.
/// </summary>
public class CameraShake : MonoBehaviour
{
    public float _Duration = 0.3f;

    public void DoShake(float amount)
    {
        StartCoroutine(Shake(amount));
    }

    IEnumerator Shake(float amount)
    {
        for (float time = 0; time < _Duration; time += Time.deltaTime)
        {
            yield return new WaitForEndOfFrame();
            transform.position += new Vector3(Random.Range(-amount, amount), Random.Range(-amount, amount), 0);
        }
    }
}
