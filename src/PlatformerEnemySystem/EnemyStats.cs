/*
 * A ScriptableObject asset holding one enemy type's tuning. EnemyBehaviour reads health, speeds
 * and step sounds from it, and PlayerDetection reads the hearing distance. AttackInfo pairs an
 * attack's animation clip with its type.
 */
using System.Collections.Generic;
using UnityEngine;
using PlatformerWeaponSystem;

namespace PlatformerEnemySystem
{
	[CreateAssetMenu(fileName = "EnemyType", menuName = "ScriptableObjects/New EnemyType", order = 1)]
	public class EnemyStats : ScriptableObject
	{
		public string troopName = "New Troop";

		public int maxHealth = 100;
		/// <summary>
		/// Used as the NavMeshAgent speed and as the divisor in the animator speed ratio.
		/// </summary>
		public float movementSpeed = 2f;
		/// <summary>
		/// Degrees per second. It feeds both the agent and RotateTowardsDirection.
		/// </summary>
		public float angularSpeed = 800f;
		public float range = 1f;
		public float attackSpeed = 1f;
		public float secondaryAttackFrequency = 2;
		[Range(0,2)]
		public float attackRotationSpeedModifier = 0.25f;

		public WeaponInfo weapon;
		public AttackInfo attackPrimary;
		public AttackInfo attackSecondary;
		public List<AudioClip> stepSounds;

		[Header("Stealth")]
		public float maxHearingDistance = 10;
		public float inspectDuration = 5;
		public AudioClip noticeSound;
	}
	[System.Serializable]
	public class AttackInfo
	{
		public AnimationClip clip;
		public AttackType type;
	}
}
