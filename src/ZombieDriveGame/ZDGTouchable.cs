/*
 * Makes a scene object react once to the vehicle or to nearby blasts, then hide itself. A trigger
 * contact from an object whose root carries touchTargetTag does one of two things. It either sinks
 * the vehicle, or it applies the configured slow, burn, shield, HP and coin effects through
 * VehicleController.Instance, spawns touchEffect and, for area explosions, sets off every
 * ZDGTouchable in range. _Triggered stops a second reaction and is cleared in OnEnable, which also
 * restores HP and children for reuse. Object names pick special cases: Barrel, Bio, Fire, Insta
 * and Zombie.
 */
using UnityEngine;

namespace ZombieDriveGame
{
	public class ZDGTouchable : MonoBehaviour 
	{
		[Tooltip("The tag of the object that can touch this block")]
		public string touchTargetTag = "Player";
		[Tooltip("The effect that is created at the location of this object when it is touched")]
		public Transform touchEffect;


		[Tooltip("If true then will not rotate")]
		public bool ignoreRotation;
		
		[Tooltip("A random rotation given to the object only on the Y axis")]
		public Vector2 rotationRange = new Vector2(0, 360);
		/// <summary>
		/// Range only limits the value in the inspector; OnEnable overwrites it for barrels.
		/// </summary>
		[Range(0.5f, 70)]
		[SerializeField] private float _ExplosionRange = 1f;

		[Tooltip("Amount of damage to inflict")]
		public float _HPChange;
		[Tooltip("Amount of time to slow the player")]
		public float _SlowTime;
		[Tooltip("Amount of knockback on collision")]
		public float _Knockback;
		[Tooltip("Amount of time to burn/damage of time the player")]
		public float _BurnTime;
		[Tooltip("Amount of time to shield the player from damage")]
		public float _ShieldTime;
		[Tooltip("Amount of coins to add to the player")]
		public int _CoinsToAdd;

		/// <summary>
		/// Set once the object has reacted. OnTriggerEnter and GetExplosion check it, and OnEnable
		/// resets it.
		/// </summary>
		private bool _Triggered;


		[Tooltip("Hack for the water pickup. This puts flames out")]
		public bool _WaterPickup;

		public bool _SinkPlace;
		public bool _AreaExpolsion;

		public int _HP = 2;
		private int _StartHP;

		/// <summary>
		/// Filled by DisableWithChildren and including this object's own transform, so OnEnable can
		/// reactivate everything it hid.
		/// </summary>
		private Transform[] _Children;

		void Awake()
		{
			_StartHP = _HP;
		}

		void Start()
		{
			if(!ignoreRotation)
			{
				transform.eulerAngles = Vector3.up * Random.Range(rotationRange.x, rotationRange.y);
			}
		}

		void OnEnable()
		{
			// For example, "Fire Barrel" gets a 45–65 radius, "Barrel" gets 30–40, and "Bio
			// Barrel" keeps its inspector settings.
			if(gameObject.name.Contains("Barrel") && !gameObject.name.Contains("Bio"))
			{
				_AreaExpolsion = true;
				if(gameObject.name.Contains("Fire"))
				{
					_ExplosionRange = Random.Range(45f,65f);
				}
				else
				{
					_ExplosionRange = Random.Range(30f,40f);
				}
			}

			if(_Children != null && _Children.Length > 0)
			{
				foreach(Transform child in _Children)
					child.gameObject.SetActive(true);
			}

			_Triggered = false;
			// A reused object takes ammo damage from its full HP again.
			_HP = _StartHP;
		}


		public void OnTriggerEnter(Collider other)
		{
			if(_Triggered)
				return;

			if(other.transform.root.CompareTag(touchTargetTag))
			{
				ProcessCollideWithTarget();
			}
		}


		void ProcessCollideWithTarget()
		{
			if(_SinkPlace)
			{
				ProcessSink();
				return;
			}

			DoTouchEffect();

			// With no vehicle instance, only the touch effect and the hiding happen.
			if(VehicleController.Instance != null)
			{
				if(_SlowTime > 0f)
				{
					VehicleController.Instance.Slow (_SlowTime, _Knockback);
				}

				if(_BurnTime > 0f)
				{
					VehicleController.Instance.Burn(_BurnTime);
				}

				if(_ShieldTime > 0f)
				{
					VehicleController.Instance.Shield(_ShieldTime);
				}

				if(_HPChange != 0f)
				{
					VehicleController.Instance.ChangeHP(_HPChange);
				}

				if(_CoinsToAdd > 0)
				{
					MenuManager.Instance.AddCoin(_CoinsToAdd, false);
				}

				if(_WaterPickup)
				{
					VehicleController.Instance.StopBurn();
					// Destroy takes effect at the end of the frame, so the steps below still run.
					Destroy(gameObject);
				}

				if(_AreaExpolsion)
				{
					// Set first, so that the explosion does not find and explode this object again.
					_Triggered = true;
					ProcessExplosion();
				}

			}

			DisableWithChildren();
		}

		void ProcessSink()
		{
			VehicleController.Instance.Burn(_BurnTime);
			VehicleController.Instance.Sink();
			DisableWithChildren();

		}

		void ProcessExplosion()
		{
			// Searches all layers, trigger colliders included. This object is found too, but its
			// _Triggered flag prevents a repeat.
			Collider[] cols = Physics.OverlapSphere(transform.position, _ExplosionRange, -1, QueryTriggerInteraction.Collide);

			foreach(Collider col in cols)
			{
				ZDGTouchable touchable = col.gameObject.GetComponent<ZDGTouchable>();
				if(touchable != null)
				{
					// Each touchable marks itself before spreading the blast, so chains of barrels
					// end instead of looping.
					touchable.GetExplosion();
				}
			}

		}


		public void GetExplosion()
		{
			// Objects with Insta in their name ignore explosions completely.
			if(gameObject.name.Contains("Insta"))
			{
				return;
			}

			if(_Triggered)
				return;

			_Triggered = true;
			DoTouchEffect();

			if(_AreaExpolsion)
			{
				ProcessExplosion();
			}

			DisableWithChildren();

		}

		public void GetAmmoDamage(int damage)
		{
			// Zombie objects subtract damage from _HP, so with _HP 2 it takes two 1-point hits.
			// Any other object drops to 0 on the first hit.
			if(gameObject.name.Contains("Zombie"))
			{
				Debug.Log("HItHIt");
				_HP -= damage;
			}
			else
			{
				_HP = 0;
			}


			if(_HP <= 0)
			{
				// "Insta" objects ignore ammo, so a shot "Insta" coin object pays nothing.
				if(_CoinsToAdd > 0 && !gameObject.name.Contains("Insta"))
				{
					// Shooting pays two coins more than touching: _CoinsToAdd 5 gives 7.
					MenuManager.Instance.AddCoin(_CoinsToAdd + 2, false);
				}
				GetExplosion(); //взрыв объекта на сцене
			}
		}

		void DoTouchEffect()
		{
			if(touchEffect)
			{
				Transform effect = Instantiate(touchEffect, transform.position, transform.rotation);
				effect.localScale *= 1.5f;

				if(_AreaExpolsion)
				{
					// Only large blasts widen the particle shape, such as fire barrels with a
					// 45–65 range. The spawned effect needs a ParticleSystem child.
					if(_ExplosionRange > 45)
					{
						var shapeModule = effect.gameObject.GetComponentInChildren<ParticleSystem>().shape;
						shapeModule.radius = 15f;
					}
				}


				RandomPick pick = GetComponent<RandomPick>();
				if(pick)
				{
					// Keeps the spawned effect matched to the variant this object picked; the
					// effect must carry a SelectPick component.
					effect.GetComponent<SelectPick>().Select(pick._SelectedIndex);
				}
			}
		}


		void DisableWithChildren()
		{
			_Triggered = true;
			
			// GetComponentsInChildren includes this object itself, so the object becomes inactive
			// too.
			_Children = GetComponentsInChildren<Transform>();
			foreach(Transform child in _Children)
				child.gameObject.SetActive(false);
		}

		void OnDrawGizmosSelected()
		{
			if(_AreaExpolsion)
			{
				Gizmos.DrawWireSphere(transform.position, _ExplosionRange);
			}
		}
	}
}
