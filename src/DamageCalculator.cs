/*
 * Resolves incoming hits on the CharacterBaseBehavior on the same object. It rolls accuracy
 * against evasion, applies a possible crit multiplier, reduces damage by armor less penetration,
 * makes every hit deal at least 1, and caps hp at maxHp so negative damage heals. The two warhead
 * overloads roll hit and crit, while the integer overloads always hit. Stat-modifier requests are
 * passed to the unit's StatModifierTracker, and are ignored if the unit or tracker is missing.
 */
using UnityEngine;

public class DamageCalculator : MonoBehaviour 
{
	CharacterBaseBehavior characterBehavior;	// Reference to the character's data component
    public enum CalculationType
    {
        NORMALCALCULATION,
        APCALCULATION,
        HECALCULATION,
        IGNOREARMOR
    }
    private void initialize_damage_calculator ()
    {
        characterBehavior = GetComponent<CharacterBaseBehavior>();
    }
    // Use this for initialization
    void Start () 
	{
		// Get the CharacterBaseBehavior component
		characterBehavior = GetComponent<CharacterBaseBehavior>();
    }

    public struct DamageStats
    {
        public int damage;
    }

    /// <summary>
    /// Does nothing before initialize_unit has created the tracker.
    /// </summary>
    public void apply_stat_modifier(PassiveAbility.StatModData data)
    {
        if(characterBehavior != null && characterBehavior.statModifiedTracker != null)
        {
            characterBehavior.statModifiedTracker.add_modifier(data);
        }
    }
    public void remove_stat_modifier(string abilityName, string abilityID)
    {
        if (characterBehavior != null && characterBehavior.statModifiedTracker != null)
        {
            characterBehavior.statModifiedTracker.remove_modifier_by_id(abilityName, abilityID);
        }
    }
    /// <summary>
    /// Full hit resolution for a warhead. On a miss it spawns the miss effect, if one is set, and
    /// records -1 as damageTaken.
    /// </summary>
    public void apply_damage (BaseWarhead warheadData)
	{        
        // Random.Range on integers excludes the upper bound, so the roll is 0 to 99. With accuracy
        // 90 and evasion 20, rolls 0 to 69 hit, which is a 70% chance.
        int accRand = Random.Range(0,100);
        if (accRand < warheadData.get_projectile_data().accuracy - characterBehavior.combatData.evasion)
        {
            float damageMultiplier = 1;
            float critRoll = Random.Range(0f, 100f);
            if (critRoll < warheadData.get_projectile_data().critRate)
            {
                Debug.Log("Crit applied with: " + critRoll);
                // Crit bonus is a percentage: critHit 50 turns the multiplier from 1 into 1.5.
                damageMultiplier += 1f * warheadData.get_projectile_data().critHit / 100f;
                characterBehavior.critActive = true;
            }
            // Armor after penetration, floored at 0. Armor 40 with penetration 10 gives 30, so the
            // damage factor is 0.7. Armor of 100 or more gives a factor of 0.
            float calArmor = (UnitData.get_effective_armor(characterBehavior.combatData) - warheadData.get_projectile_data().armorPen);
            if (calArmor < 0)
            {
                calArmor = 0;
            }
            float calFinalArmor = 1 - (calArmor / 100);
            if (calFinalArmor < 0)
            {
                calFinalArmor = 0;
            }
            // The cast truncates. Damage 100, factor 0.7 and crit 1.5 give 105, while damage 1 at
            // factor 0.7 gives 0, which the next step raises to 1.
            int calFinalDamage = (int)(1 * warheadData.get_projectile_data().damage * calFinalArmor * damageMultiplier);

            if (calFinalDamage == 0)
            {
                calFinalDamage = 1;
            }
            characterBehavior.combatData.hp -= calFinalDamage;
            // In test mode every hit leaves the unit on 1 hp, so a test unit never dies.
            if (characterBehavior.testActive)
            {
                characterBehavior.combatData.hp = 1;
            }
            if (calFinalDamage >0)
            {
                characterBehavior.damageTaken = calFinalDamage;
            }
            // This cap matters only when damage is negative, for example healing, which can push
            // hp above maxHp.
            if (characterBehavior.combatData.hp > characterBehavior.combatData.maxHp)
            {
                characterBehavior.combatData.hp = characterBehavior.combatData.maxHp;
            }
        }
        else
        {
            if (warheadData.missEffect != null) Instantiate(warheadData.missEffect, transform.position, Quaternion.identity);
            characterBehavior.damageTaken = -1;
        }
    }
    /// <summary>
    /// Same rules as the warhead overload, but reads the data directly. warheadData must have a
    /// value, or .Value throws InvalidOperationException. A miss has no effect to spawn.
    /// </summary>
    public void apply_damage(BaseWarhead.ProjectileData? warheadData)
    {
        int accRand = Random.Range(0, 100);
        if (accRand < warheadData.Value.accuracy - characterBehavior.combatData.evasion)
        {
            float damageMultiplier = 1;
            float critRoll = Random.Range(0f, 100f);
            if (critRoll < warheadData.Value.critRate)
            {
                Debug.Log("Crit applied with: " + critRoll);
                damageMultiplier += 1f * warheadData.Value.critHit / 100f;
                characterBehavior.critActive = true;
            }
            float calArmor = (UnitData.get_effective_armor(characterBehavior.combatData) - warheadData.Value.armorPen);
            if (calArmor < 0)
            {
                calArmor = 0;
            }
            float calFinalArmor = 1 - (calArmor / 100);
            if (calFinalArmor < 0)
            {
                calFinalArmor = 0;
            }
            int calFinalDamage = (int)(1 * warheadData.Value.damage * calFinalArmor * damageMultiplier);

            if (calFinalDamage == 0)
            {
                calFinalDamage = 1;
            }
            characterBehavior.combatData.hp -= calFinalDamage;
            if (characterBehavior.testActive)
            {
                characterBehavior.combatData.hp = 1;
            }
            if (calFinalDamage > 0)
            {
                characterBehavior.damageTaken = calFinalDamage;
            }
            if (characterBehavior.combatData.hp > characterBehavior.combatData.maxHp)
            {
                characterBehavior.combatData.hp = characterBehavior.combatData.maxHp;
            }
        }
        else
        {
            characterBehavior.damageTaken = -1;
        }
    }
    /// <summary>
    /// Direct damage with armor penetration and no accuracy or crit roll, so it always hits.
    /// </summary>
    public void apply_damage (int damageVal, float armorPen)
	{
        float calArmor = (UnitData.get_effective_armor(characterBehavior.combatData) - armorPen);
		if (calArmor < 0) 
		{
			calArmor = 0;
		}
		float calFinalArmor =  1 - (calArmor/100);
		if (calFinalArmor < 0) 
		{
			calFinalArmor = 0;
		}
		int calFinalDamage = (int)(1 *damageVal * calFinalArmor);
		
		if (calFinalDamage == 0) 
		{
			calFinalDamage = 1;
		}
		characterBehavior.combatData.hp -= calFinalDamage;
		if (characterBehavior.testActive) 
		{
			characterBehavior.combatData.hp = 1;
		}
        if(calFinalDamage > 0)
        {
            characterBehavior.damageTaken = calFinalDamage;
        }
		if (characterBehavior.combatData.hp > characterBehavior.combatData.maxHp) 
		{
			characterBehavior.combatData.hp = characterBehavior.combatData.maxHp;
		}
	}
    /// <summary>
    /// Direct damage with full armor and no penetration. Negative damageVal skips armor with a
    /// factor of 1, so -50 heals 50 up to maxHp. Armor above 100 blocks everything except the
    /// 1-point minimum. A damageVal of 0 still deals 1.
    /// </summary>
    public void apply_damage(int damageVal)
    {
        float calArmor = UnitData.get_effective_armor(characterBehavior.combatData);
        float calFinalArmor = 1 - (calArmor / 100);
        if (calFinalArmor < 0 || damageVal < 0)
        {
            calFinalArmor = damageVal < 0 ? 1 : 0;
        }
        int calFinalDamage = (int)(1 * damageVal * calFinalArmor);

        if (calFinalDamage == 0)
        {
            calFinalDamage = 1;
        }
        characterBehavior.combatData.hp -= calFinalDamage;
        if (characterBehavior.testActive)
        {
            characterBehavior.combatData.hp = 1;
        }
        if (calFinalDamage > 0)
        {
            characterBehavior.damageTaken = calFinalDamage;
        }
        if (characterBehavior.combatData.hp > characterBehavior.combatData.maxHp)
        {
            characterBehavior.combatData.hp = characterBehavior.combatData.maxHp;
        }
    }
}
