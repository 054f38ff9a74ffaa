/*
 * Fires projectile prefabs while an on-screen button is held and tracks the ammo left. A press on
 * the object assigned through ShotButton starts the Shoting coroutine. That coroutine calls Shot
 * every DelayShotTime seconds until the button is released or AmmoCount reaches zero. Shot spends
 * one round, spawns _AmmoPrefab at the current shot point and moves indexPoint round-robin, either
 * directly or through Flash when flash objects exist. The AmmoCount setter keeps the button and
 * AmmoText in step and stops held fire at zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class WeaponController : MonoBehaviour
{
    int _AmmoCount;
    GameObject _ShotButton;
    Text _AmmoText;
    public GameObject _AmmoPrefab;
    public Transform[] _ShotPoints;
    public GameObject[] FlashEffects;
    public float FlashTime = 1;
    public float DelayShotTime=1;
    /// <summary>
    /// Index of the next shot point; it also selects the matching FlashEffects entry.
    /// </summary>
    int indexPoint;
    /// <summary>
    /// The running held-fire coroutine, kept so that a release, a second press or empty ammo can
    /// stop it.
    /// </summary>
    IEnumerator ShotingCoroutine;

    public int AmmoCount
    {
        get { return _AmmoCount; }
        set
        {
            _AmmoCount = value;
            // At zero or below, the setter only stops held fire and refreshes the text; the button
            // and text keep their current active state.
            if(_AmmoCount <= 0)
            {
                if(ShotingCoroutine!=null) StopCoroutine(ShotingCoroutine);

                if(_AmmoText != null)
                {
                    _AmmoText.text = AmmoCount.ToString();
                }
            }
            else
            {
                if(ShotButton != null)
                {
                    ShotButton.SetActive(true);
                }

                if(_AmmoText != null)
                {
                    _AmmoText.gameObject.SetActive(true);
                    _AmmoText.text = AmmoCount.ToString();
                }
            }
        }
    }

    public GameObject ShotButton
    {
        get { return _ShotButton; }
        set
        {
            _ShotButton = value;
            // The assigned object needs an EventTrigger component. Each assignment appends another
            // press and release pair of entries.
            EventTrigger trigger = _ShotButton.GetComponent<EventTrigger>();
 
            EventTrigger.Entry entry = new EventTrigger.Entry { eventID = EventTriggerType.PointerDown }; // тип события - сенсор нажат
            entry.callback.AddListener((data) => { OnPointerDownDelegate((PointerEventData)data); }); 
            trigger.triggers.Add(entry);
            
            entry = new EventTrigger.Entry { eventID = EventTriggerType.PointerUp }; // тип события - сенсор убран
            entry.callback.AddListener((data) => { OnPointerUpDelegate((PointerEventData)data); });
            trigger.triggers.Add(entry);
        }
    }

    public Text AmmoText
    {
        get { return _AmmoText; }
        set
        {
            _AmmoText = value;
            _AmmoText.text = AmmoCount.ToString();
        }
    }

    /// <summary>
    /// Objects with flash effects start with 50 rounds; all others start with 3.
    /// </summary>
    void Start()
    {
        if (FlashEffects.Length > 0)
        {
            AmmoCount = 50;
        }
        else
        {
            AmmoCount = 3;
        }
    }

    public void Shot()
    {
        if (AmmoCount>0)
        {
            AmmoCount--;

            Instantiate(_AmmoPrefab, _ShotPoints[indexPoint].position, transform.rotation).GetComponent<RocketController>().Init(_ShotPoints[indexPoint].forward);

            if(FlashEffects.Length>0)
            {
                StartCoroutine(Flash());
            }
            else
            {
                IncreaseIndexPoint();
            }
        }
    }

    IEnumerator Flash()
    {
        // Keep the index that was just used, because indexPoint advances before the flash ends.
        // FlashEffects therefore needs one entry for each shot point.
        var index = indexPoint;
        IncreaseIndexPoint();
        FlashEffects[index].SetActive(true);
        yield return new WaitForSeconds(FlashTime);
        FlashEffects[index].SetActive(false);
    }

    void IncreaseIndexPoint()
    {
        // With 2 shot points, the sequence runs 0, 1, 0, 1.
        indexPoint++;
        if(indexPoint>=_ShotPoints.Length)
        {
            indexPoint = 0;
        }
    }

    void OnPointerDownDelegate(PointerEventData data)
    {
        // A second press before the release stops the earlier fire, so one release ends it all.
        if(ShotingCoroutine!=null) StopCoroutine(ShotingCoroutine);
        ShotingCoroutine = Shoting();
        StartCoroutine(ShotingCoroutine);
    }

    void OnPointerUpDelegate(PointerEventData data)
    {
        StopCoroutine(ShotingCoroutine);
    }

    IEnumerator Shoting()
    {
        // Fires at once and then waits. With 3 rounds and DelayShotTime 1, shots go at 0, 1 and 2
        // seconds, and the check at 3 seconds ends the loop.
        while (AmmoCount > 0)
        {
            Shot();
            yield return new WaitForSeconds(DelayShotTime);
        }
    }

    void OnDestroy()
    {
        // Setting zero stops any held fire through the AmmoCount setter.
        AmmoCount = 0;
    }
}
