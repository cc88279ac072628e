/*
 * Gives an enemy its knowledge of the player: the current target collider and the position where
 * it was last known. The target is acquired by line of sight while the player stays inside this
 * object's trigger, or by noises broadcast through StealthEventSystem. Heard noises also raise an
 * awareness meter. The owner is the EnemyBehaviour found among the parents in Start, and most
 * methods read its stats, state and debug flag. Sight checks cast a ray from the owner's eye point
 * to the collider's bounds centre and succeed only if the first hit is tagged Player.
 */
using UnityEngine;
using UnityEngine.Events;

namespace PlatformerEnemySystem
{
	public class PlayerDetection : MonoBehaviour
	{
		[Header("Eye Sight")]
		public float visibleRange = 50f;
		public float virtualEyeLevel = 1.4f;
		public LayerMask visibleLayers;

		[SerializeField] Collider target;
		Vector3 targetsLastSeenPosition;
		public Vector3 TargetsLastSeenPosition { get => targetsLastSeenPosition; }
		EnemyBehaviour owner;
		public EnemyBehaviour Owner => owner;
		public Transform Target
		{
			get
			{
				return target ? target.transform : null;
			}
			set 
			{ 
				// Setting a target also resets the last known position to where it is now.
				target = value.GetComponent<Collider>();
				targetsLastSeenPosition = value.position;
			}
		}

		/// <summary>
		/// Reading this property casts a ray. On success, it also updates the last known position
		/// to the hit point.
		/// </summary>
		public bool CanSeePlayer { get => SeesPlayersCollider(); }

		[Header("Awareness Meter")]
		[SerializeField] float awareness;
		[SerializeField] float smoothing = 100f;
		[SerializeField] MeshRenderer awareMeter;
		[SerializeField] Material awareMeterMaterial;
		[SerializeField] Vector2 emptyToFullRange;

		Material awareMeterMaterialInstance;
		float oldFill;

		private void Start()
		{
			owner = GetComponentInParent<EnemyBehaviour>();
			StealthEventSystem.Instance.OnAudibleEvent.AddListener(OnAudibleEvent);
			// Each enemy gets its own copy of the meter material so that fill changes do not
			// affect other enemies. The copy is destroyed in OnDestroy.
			awareMeterMaterialInstance = new Material(awareMeterMaterial);
			awareMeter.material = awareMeterMaterialInstance;
		}

		private void OnDestroy()
		{
			StealthEventSystem.Instance.OnAudibleEvent.RemoveListener(OnAudibleEvent);
			Destroy(awareMeterMaterialInstance);
		}

		private void Update()
		{
			// filling the aware meter
			AwareMeterFill();
		}

		private void OnTriggerStay(Collider other)
		{
			// Only acquires a target when none is held, and only a visible Player-tagged collider
			// inside the trigger.
			if (!target && other.CompareTag("Player") && SeesTargetsCollider(other))
			{
				target = other;
			}
		}
		public void ForgetPlayer()
		{
			target = null;
		}

		public void OnAudibleEvent(Collider target, Vector3 pos, float volume)
		{
			// Primary magnitude of the stealth event
			float distance = Vector3.Distance(transform.position, pos);
			// The hearing radius is scaled by volume and halved if the source is unseen. For
			// example, a max of 10 at volume 0.8 with no line of sight gives 4.
			float realMaxHearingDistance = owner.stats.maxHearingDistance * volume;
			realMaxHearingDistance *= SeesTargetsCollider(target) ? 1f : 0.5f;

			// if it is in hearing range or the tracking bar is already full - the enemy is always interested
			bool hearing = (distance < owner.stats.maxHearingDistance && awareness < 1 && IsPatrolingOrInspecting() && distance < GlobalCombatManager.Instance.maxDistanceToShowAwarenessMeter);
			if (hearing)
			{
				// The ratio can exceed 1, for example 4 / 2 = 2. Mathf.Lerp clamps it, so the
				// meter shows full.
				awareness = realMaxHearingDistance / distance;
			}
			// if the noise was loud enough
			if (distance < realMaxHearingDistance)
			{
				// A loud enough noise updates the last known position even without sight. The
				// target is taken only if it is visible and close enough to attack.
				targetsLastSeenPosition = target.transform.position;
				if (SeesTargetsCollider(target) && distance < GlobalCombatManager.Instance.hearingToAttackingMaxDistance)
				{
					this.target = target;
				}
			}

			if (GameManager.Instance.Debug && owner.debug) Debug.Log(name + " heard an audible event! Position: " + pos + ", Distance: " + distance
				+ ", Amplitude: " + volume + ", Real Max Hearing Distance: " + realMaxHearingDistance);
		}
		#region AwarenessMeter

		private void AwareMeterFill()
		{
			// The meter shows only while the previous fill is below 1 and the owner is patrolling
			// or inspecting.
			if (oldFill < 1 && IsPatrolingOrInspecting())
			{
				awareMeter.gameObject.SetActive(true);
				var newFill = Mathf.Lerp(emptyToFullRange.x, emptyToFullRange.y, awareness);
				// Eases 25% of the way toward the new fill each frame.
				var smoothFill = Mathf.Lerp(oldFill, newFill, 0.25f);
				awareMeter.materials[0].SetTextureOffset("_BaseMap", Vector2.up * smoothFill);
				// Opacity reaches full at an awareness of just 0.05, because of the × 20 factor.
				awareMeter.materials[0].color = new Color(1, 0, 0, Mathf.Clamp01(awareness * 20));
				oldFill = smoothFill;
			}
			else
			{
				awareMeter.gameObject.SetActive(false);
			}

			if (awareness > 0)
			{
				// Awareness decays by 1/smoothing per second. With smoothing 100, dropping from 1
				// to 0 takes 100 seconds.
				awareness -= Time.deltaTime * (1 / smoothing);
			}
			else
			{
				awareness = 0;
			}
		}
		bool IsPatrolingOrInspecting() => owner.state.Equals(EnemyState.Patrolling) || owner.state.Equals(EnemyState.Inspecting);
		#endregion

		bool SeesTargetsCollider(Collider target)
		{
			// The eye point sits virtualEyeLevel units along the owner's up axis.
			var eyePosition = owner.transform.position + virtualEyeLevel * owner.transform.up;
			if (GameManager.Instance.Debug && owner.debug && Vector3.Distance(eyePosition, target.transform.position) < visibleRange) Debug.DrawRay(eyePosition, target.bounds.center - eyePosition, Color.red, 5);
			var sees = Physics.Raycast(eyePosition, (target.bounds.center - eyePosition).normalized, out RaycastHit hit, visibleRange, visibleLayers);
			bool playerInSight = sees && hit.collider.CompareTag("Player");
			return playerInSight;
		}
		/// <summary>
		/// Performs the same sight test as SeesTargetsCollider, but on the held target, and records
		/// where the ray hit. It returns false when there is no target.
		/// </summary>
		bool SeesPlayersCollider()
		{
			if (target)
			{
				var eyePosition = owner.transform.position + virtualEyeLevel * owner.transform.up;
				if (GameManager.Instance.Debug && owner.debug && Vector3.Distance(eyePosition, target.transform.position) < visibleRange) Debug.DrawRay(eyePosition, target.bounds.center - eyePosition, Color.red, 5);
				var sees = Physics.Raycast(eyePosition, (target.bounds.center - eyePosition).normalized, out RaycastHit hit, visibleRange, visibleLayers);
				bool playerInSight = sees && hit.collider.CompareTag("Player");
				if (playerInSight)
				{
					targetsLastSeenPosition = hit.point;
				}
				return playerInSight;
			}

			return false;
		}
	}
}
