/*
 * Keeps an armor buff refreshed on units of the opposing owner type while they stand inside the
 * field. Collision entry adds units to defendList and exit removes them. Every timeInterval
 * seconds, Update reapplies a one-second modifier worth a share of each unit's effective armor,
 * while the inherited Update runs the lifetime countdown. The field initializes itself in Start
 * when no spawner has called initialize_blast.
 */
using System.Collections.Generic;
using UnityEngine;

//Class for defender shield over target units
public class AbilityDefender : AOEBlast
{
    bool initialized = false;
    public float timeInterval;
    public float percentArmorBuff;
    bool checkCollision;
    PassiveAbility.StatModData tempMod;
    PassiveAbility.StatModifier statMod = new PassiveAbility.StatModifier();
    float timeIntervalTracker;
    public List<CharacterBaseBehavior> defendList = new List<CharacterBaseBehavior>();
    public Sprite buffIcon;


    private void Start()
    {
        if (!initialized)
        {
            // Passes the inspector target type in, which the override then flips, e.g. a prefab
            // set to ALLY ends up targeting ENEMY.
            initialize_blast(1f, 1, targetUnitType);
        }
    }

    /// <summary>
    /// Replaces the base setup, so no damage value is stored and no particle is spawned here;
    /// defendValIn is not read.
    /// </summary>
    public override void initialize_blast(float radius, int defendValIn, int unitTypeIn)
    {
        
        initialized = true;

        tempMod.statList = new List<PassiveAbility.StatModifier>();
        statMod.statIdentifier = PassiveAbility.StatIdentifier.ARMOR;
        tempMod.abilityID = "Defender";
        tempMod.spriteRef = buffIcon;
        // A one-second modifier, refreshed by Update while the unit stays listed.
        tempMod.abilityDuration = 1f;
        tempMod.stackCount = 0;
        tempMod.modifierParticle = particleEffect;
        
        checkCollision = true;
        // Any type other than ALLY maps to ALLY.
        if (unitTypeIn == (int)CombatGameGlobals.UnitType.ALLY)
        {
            targetUnitType = (int)CombatGameGlobals.UnitType.ENEMY;
        }
        else
        {
            targetUnitType = (int)CombatGameGlobals.UnitType.ALLY;
        }

        // The first buff comes one interval after setup, not at once.
        timeIntervalTracker = timeInterval + Time.time;

        //scale is based on size. prefabs are 1 size
        transform.localScale = transform.localScale * radius;

    }

    public override void OnCollisionEnter(Collision myCollision)
    {
        foreach (ContactPoint contact in myCollision.contacts)
        {
            if (!blastChecker.Contains(contact.otherCollider.gameObject))
            {
                blastChecker.Add(contact.otherCollider.gameObject);
                CharacterBaseBehavior unitHit = contact.otherCollider.gameObject.GetComponent<CharacterBaseBehavior>();

                if (unitHit != null && unitHit.playerOwner == targetUnitType)
                {
                    defendList.Add(contact.otherCollider.gameObject.GetComponent<CharacterBaseBehavior>());
                }
            }

        } 
    }

    private void OnCollisionExit(Collision collisionInfo)
    {
        defendList.Remove(collisionInfo.gameObject.GetComponent<CharacterBaseBehavior>());
        // Dropping the object from blastChecker lets it be added again if it re-enters.
        blastChecker.Remove(collisionInfo.gameObject);
    }
    
    public override void Update()
    {
        base.Update();


        if (Time.time > timeIntervalTracker)
        {
            for (int i = 0; i < defendList.Count; ++i)
            {
                // Prunes destroyed units, stepping i back so the next entry is not skipped.
                if (defendList[i] == null)
                {
                    defendList.RemoveAt(i--);
                }
                else
                {
                    DamageCalculator statApplier = defendList[i].gameObject.GetComponent<DamageCalculator>();
                    if (statApplier != null)
                    {
                        // Recomputed on every tick from current armor, e.g. a percentArmorBuff of
                        // 0.2 with effective armor 50 gives 10.
                        statMod.floatStatVal = percentArmorBuff * UnitData.get_effective_armor(
                            defendList[i].combatData);
                        tempMod.statList = new List<PassiveAbility.StatModifier>();
                        tempMod.statList.Add(statMod);
                        statApplier.apply_stat_modifier(tempMod);
                    }
                }
            }

            timeIntervalTracker = Time.time + timeInterval;
        }
    }
}
