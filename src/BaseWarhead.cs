/*
 * Holds a projectile's combat stats and the targeting data that hit effects read. One of three
 * initialize_projectile overloads starts the BasePropulsion component on the same object and
 * copies the owner's stats through set_projectile_data. The overloads take a side number, a target
 * character or a world point. The default collision handler reacts only to the stored target: it
 * damages it through its DamageCalculator and then destroys the projectile. Subclasses override
 * initialization and collision to change what a hit does.
 */
using UnityEngine;

public class BaseWarhead : MonoBehaviour 
{
	public struct ProjectileData
	{
		public float damage;
		public float armorPen;
		public float accuracy;
		public float critRate;
		public float critHit;
		public float blastRadius;
	}

	//TO BE SET VARAIBLES
	[HideInInspector]
	public PassiveAbility.StatModData statModificationData;
	[HideInInspector]
	public CharacterBaseBehavior target;
	protected UnitData.TankCombatData combatDataStore;
	[HideInInspector] public BasePropulsion propulsionScript;
	[HideInInspector]
	public float attackRadius;

	protected int targetRef;

	//GENERAL VARIABLES
	//Projectile data
	protected ProjectileData projectileData;

	//Effects
	public GameObject hitEffect;
	[HideInInspector] public GameObject missEffect;
	[HideInInspector] public GameObject critEffect;
	
	//Special effect projectile data, will only be allow to be set before hit effect
	protected BaseHitEffect.HitEffectData hitData;

	public CharacterBaseBehavior Target
	{
		get {return target;}
	}

	public ProjectileData get_projectile_data()
	{
		return projectileData;
	}

	public GameObject HitEffect
	{
		get {return hitEffect;}
	}

	public GameObject MissEffect
	{
		get {return missEffect;}
	}

	public GameObject CritEffect
	{
		get {return critEffect;}
	}

	/// <summary>
	/// Only a collision with the stored target counts, and any other contact leaves the projectile
	/// flying. If the target has an active ability, that ability may veto the hit, and then nothing
	/// is spawned, damaged or destroyed.
	/// </summary>
	public virtual void OnCollisionEnter (Collision curCollision)
	{
		bool validHit = true;
		
		//Projectile only explodes once it hits its target
		//Check if its its target
		if (target != null && curCollision.collider.gameObject == target.gameObject)
		{
			if (target.unitAbility != null && target.runAbility)
			{
				validHit = target.unitAbility.valid_hit(this);
			}

			if (validHit)
			{

				Instantiate(hitEffect, transform.position, Quaternion.identity);

				target.GetComponent<DamageCalculator>().apply_damage(this);

				// A stat modifier is applied only when statModificationData carries a non-null
				// abilityID.
				if (statModificationData.abilityID != null)
				{
					target.GetComponent<DamageCalculator>().apply_stat_modifier(statModificationData);
				}
				Destroy(gameObject);

			}
		}
	}

	public BaseHitEffect.HitEffectData HitData
	{
		get {return hitData;}
	}

	//When a projectile only exist as a tracker
	public virtual void set_projectile_data(CharacterBaseBehavior unitStat, float damageModifier)
	{

		// Damage is the owner's damage scaled by damageModifier, for example 40 with a modifier of
		// 1.5 gives 60. The other stats are copied unchanged.
		projectileData = new ProjectileData
		{
			damage = 1 * unitStat.combatData.damage * damageModifier,
			armorPen = unitStat.combatData.armorPen,
			accuracy = unitStat.combatData.accuracy,
			critRate = unitStat.combatData.critRate,
			critHit = unitStat.combatData.critHit,
			blastRadius = unitStat.combatData.blastRadius
		};
	}

	/// <summary>
	/// Used for projectiles with no single target. Propulsion gets Vector3.zero, hitData.target is
	/// cleared, and only the side number of potential targets is kept for effects to filter by.
	/// </summary>
	public virtual void initialize_projectile(int potentialTargetRef, CharacterBaseBehavior owner, float damageModifier)
	{
		propulsionScript = GetComponent<BasePropulsion>();
		propulsionScript.initialize_propulsion(Vector3.zero);
		set_projectile_data(owner, damageModifier);
		combatDataStore = owner.combatData;
		hitData.target = null;

		hitData.targetRef = potentialTargetRef;
		hitData.owner = owner;
		hitData.ownerRef = owner.playerOwner;
	}

	/// <summary>
	/// Aims at the centre of the target's collider bounds. It stores the target so the default
	/// collision check can match it, and records both sides in hitData.
	/// </summary>
	public virtual void initialize_projectile(CharacterBaseBehavior targetIn, CharacterBaseBehavior owner, float damageModifier)
	{
		propulsionScript = GetComponent<BasePropulsion>();
        propulsionScript.initialize_propulsion(targetIn.GetComponent<Collider>().bounds.center);
		combatDataStore = owner.combatData;
		set_projectile_data(owner, damageModifier);

        target = targetIn;

		//To check collisions
		hitData.target = targetIn;
		hitData.targetRef = target.playerOwner;
		hitData.owner = owner;
		hitData.ownerRef = owner.playerOwner;
	}

	/// <summary>
	/// Aims at a world point. It writes targetRef to the side opposite the owner and leaves
	/// hitData.targetRef as it was. For an owner on any other side, targetRef keeps its previous
	/// value.
	/// </summary>
	public virtual void initialize_projectile(Vector3 targetIn, CharacterBaseBehavior owner, float damageModifier)
	{
		propulsionScript = GetComponent<BasePropulsion>();
		propulsionScript.initialize_propulsion(targetIn);
		combatDataStore = owner.combatData;

		set_projectile_data(owner, damageModifier);

		hitData.owner = owner;
		hitData.ownerRef = owner.playerOwner;

		if (hitData.ownerRef == (int)CombatGameGlobals.UnitType.ALLY)
		{
			targetRef = (int)CombatGameGlobals.UnitType.ENEMY;
		}
		else if (hitData.ownerRef == (int)CombatGameGlobals.UnitType.ENEMY)
		{
			targetRef = (int)CombatGameGlobals.UnitType.ALLY;
		}
	}


}
