/*
 * Applies timed stat modifiers from passive abilities to a character's combatData and removes them
 * again when they expire or are flagged. add_modifier groups modifiers by ability ID: a new ID
 * gets an entry in both abilityTracker and the abilityList dictionary, and each accepted modifier
 * adds its stat deltas at once. update_stat_modifier must be run as a coroutine by the owner. It
 * walks abilityTracker, undoes and drops finished modifiers, and destroys an ability's particle
 * effect once it has no modifiers left. requiresUpdate is raised whenever an ability gains its
 * first modifier or loses its last, for the owner to react to.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class StatModifierTracker
{
    /// <summary>
    /// One ability ID's group: its display sprite, its particle instance and the list of active
    /// modifier stacks. Being a struct, the copies in abilityTracker and abilityList share the same
    /// statModData list but keep separate particleEffect fields.
    /// </summary>
    public struct AbilityIDList
    {
        public string abilityID;
        public Sprite spriteDisplay;
        public GameObject particleEffect;
        public List<StatModifierData> statModData;
    }

    /// <summary>
    /// One applied stack. timeEnd is game time encoded as a DateTime counted from DateTime's zero
    /// value, and forceRemove asks the update loop to drop the stack early.
    /// </summary>
    public struct StatModifierData
    {
        public string abilityName;
        public bool forceRemove;
        public float duration;
        public DateTime timeEnd;
        public List<PassiveAbility.StatModifier> statList;
    }

    /// <summary>
    /// Set when a beneficial change of that kind is applied. The removal paths here do not clear
    /// them.
    /// </summary>
    public bool atkBuff;
    public bool defBuff;
    public bool spdBuff;

    CharacterBaseBehavior characterBehavior;

    /// <summary>
    /// Raised when an ability gains its first active modifier or loses its last. Nothing in this
    /// class lowers it.
    /// </summary>
    public bool requiresUpdate;

    int intializingCtr;

    /// <summary>
    /// Ordered list the update coroutine walks; abilityList indexes the same entries by ability ID.
    /// </summary>
    public List<AbilityIDList> abilityTracker = new List<AbilityIDList>();
    Dictionary<string, AbilityIDList> abilityList = new Dictionary<string, AbilityIDList>();

    public StatModifierTracker(CharacterBaseBehavior inputCharacter)
    {
        characterBehavior = inputCharacter;
    }

    /// <summary>
    /// Subtracts each stat delta that add_new_modifier added, so that add followed by remove leaves
    /// combatData unchanged for these stats.
    /// </summary>
    void remove_modifier(StatModifierData data)
    {
        for (int ctr1 = 0; ctr1 < data.statList.Count; ctr1++)
        {
            if (data.statList[ctr1].statIdentifier == PassiveAbility.StatIdentifier.FIREDELAY)
            {
                characterBehavior.combatData.reloadTime -= data.statList[ctr1].floatStatVal;
            }
            else if (data.statList[ctr1].statIdentifier == PassiveAbility.StatIdentifier.DAMAGE)
            {
                characterBehavior.combatData.damage -= data.statList[ctr1].int32StatVal;
            }
            else if (data.statList[ctr1].statIdentifier == PassiveAbility.StatIdentifier.CRITRATE)
            {
                characterBehavior.combatData.critRate -= data.statList[ctr1].floatStatVal;
            }
            else if (data.statList[ctr1].statIdentifier == PassiveAbility.StatIdentifier.CRITHIT)
            {
                characterBehavior.combatData.critHit -= data.statList[ctr1].floatStatVal;
            }
            else if (data.statList[ctr1].statIdentifier == PassiveAbility.StatIdentifier.ARMORPEN)
            {
                characterBehavior.combatData.armorPen -= data.statList[ctr1].floatStatVal;
            }
            else if (data.statList[ctr1].statIdentifier == PassiveAbility.StatIdentifier.ARMOR) 
            {
                characterBehavior.combatData.armorAddPer -= data.statList[ctr1].floatStatVal;
            }
            else if (data.statList[ctr1].statIdentifier == PassiveAbility.StatIdentifier.ACCURACY)
            {
                characterBehavior.combatData.accuracy -= data.statList[ctr1].int32StatVal;
            }
            else if (data.statList[ctr1].statIdentifier == PassiveAbility.StatIdentifier.RANGE) 
            {
                characterBehavior.combatData.range -= data.statList[ctr1].floatStatVal;
            }
            else if (data.statList[ctr1].statIdentifier == PassiveAbility.StatIdentifier.MOVESPEED)
            {
                characterBehavior.combatData.moveSpeed -= data.statList[ctr1].floatStatVal;
            }
            else if (data.statList[ctr1].statIdentifier == PassiveAbility.StatIdentifier.TURNSPEED)
            {
                characterBehavior.combatData.turnSpeed -= data.statList[ctr1].floatStatVal;
            }
            else if (data.statList[ctr1].statIdentifier == PassiveAbility.StatIdentifier.EVASION)
            {
                characterBehavior.combatData.evasion -= data.statList[ctr1].int32StatVal;
            }
        }
    }

    /// <summary>
    /// Only flags the first stack whose abilityName matches; update_stat_modifier does the actual
    /// removal on its next pass over that ability. An unknown modifierID or name does nothing.
    /// </summary>
    public void remove_modifier_by_id(string abilityNameID, string modifierID)
    {
        if (abilityList.ContainsKey(modifierID))
        {
            AbilityIDList curList = abilityList[modifierID];
            int index = curList.statModData.FindIndex(x => x.abilityName == abilityNameID);

            if (index >= 0)
            {
                StatModifierData curData = curList.statModData[index];
                curData.forceRemove = true;
                // The list indexer returns a copy of the struct, so the changed copy must be
                // written back for the flag to stick.
                curList.statModData[index] = curData;
            }
        }
    }

    /// <summary>
    /// Copies a changed dictionary entry into abilityTracker. This is needed because particleEffect
    /// is held separately in each copy of the struct.
    /// </summary>
    void sync_tracker(AbilityIDList entry)
    {
        int index = abilityTracker.FindIndex(x => x.abilityID == entry.abilityID);
        if (index >= 0)
        {
            abilityTracker[index] = entry;
        }
    }

    /// <summary>
    /// Applies the stat deltas and records one new stack. The abilityID must already be a key of
    /// abilityList, which add_modifier ensures before calling this.
    /// </summary>
    void add_new_modifier(PassiveAbility.StatModData data)
    {
        StatModifierData newData = new StatModifierData();
        newData.forceRemove = false;

        newData.abilityName = data.abilityName;
        newData.statList = data.statList;

        for (int ctr1 = 0; ctr1 < newData.statList.Count; ctr1++)
        {
            // NONE entries are skipped. Any identifier without a branch below is also left out of
            // combatData.
            if (newData.statList[ctr1].statIdentifier == PassiveAbility.StatIdentifier.NONE)
            {
                continue;
            }
            else if(newData.statList[ctr1].statIdentifier == PassiveAbility.StatIdentifier.DAMAGE)
            {
                characterBehavior.combatData.damage += data.statList[ctr1].int32StatVal;
                if(data.statList[ctr1].int32StatVal > 0)
                {
                    atkBuff = true;
                }
            }
            else if (newData.statList[ctr1].statIdentifier == PassiveAbility.StatIdentifier.ARMOR) 
            {
                Debug.Log("Defense buff added " + data.statList[ctr1].floatStatVal);
                characterBehavior.combatData.armorAddPer += data.statList[ctr1].floatStatVal;

                if (data.statList[ctr1].floatStatVal > 0.0f) 
                {
                    defBuff = true;
                }
            }
            else if (newData.statList[ctr1].statIdentifier == PassiveAbility.StatIdentifier.ACCURACY) 
            {
                characterBehavior.combatData.accuracy += data.statList[ctr1].int32StatVal;
            }
            else if (newData.statList[ctr1].statIdentifier == PassiveAbility.StatIdentifier.ARMORPEN)
            {
                characterBehavior.combatData.armorPen += data.statList[ctr1].floatStatVal;
                if (data.statList[ctr1].floatStatVal > 0.0f)
                {
                    atkBuff = true;
                }
            }
            else if (newData.statList[ctr1].statIdentifier == PassiveAbility.StatIdentifier.CRITHIT)
            {
                characterBehavior.combatData.critHit += data.statList[ctr1].floatStatVal;
                if (data.statList[ctr1].floatStatVal > 0.0f)
                {
                    atkBuff = true;
                }
            }
            else if (newData.statList[ctr1].statIdentifier == PassiveAbility.StatIdentifier.CRITRATE) 
            {
                characterBehavior.combatData.critRate += data.statList[ctr1].floatStatVal;
                if (data.statList[ctr1].floatStatVal > 0.0f)
                {
                    atkBuff = true;
                }
            }
            else if (newData.statList[ctr1].statIdentifier == PassiveAbility.StatIdentifier.FIREDELAY)
            {
                // A negative fire delay means faster shooting, so here the attack flag is set on a
                // decrease, not an increase.
                characterBehavior.combatData.reloadTime += data.statList[ctr1].floatStatVal;
                if (data.statList[ctr1].floatStatVal < 0.0f)
                {
                    atkBuff = true;
                }
            }
            else if (newData.statList[ctr1].statIdentifier == PassiveAbility.StatIdentifier.RANGE) 
            {
                characterBehavior.combatData.range += data.statList[ctr1].floatStatVal;
            }
            else if (newData.statList[ctr1].statIdentifier == PassiveAbility.StatIdentifier.MOVESPEED)
            {
                characterBehavior.combatData.moveSpeed += data.statList[ctr1].floatStatVal;
                if (data.statList[ctr1].floatStatVal > 0.0f)
                {
                    spdBuff = true;
                }
            }
            else if (newData.statList[ctr1].statIdentifier == PassiveAbility.StatIdentifier.TURNSPEED)
            {
                characterBehavior.combatData.turnSpeed += data.statList[ctr1].floatStatVal;
                if (data.statList[ctr1].floatStatVal > 0.0f)
                {
                    spdBuff = true;
                }
            }
            else if (newData.statList[ctr1].statIdentifier == PassiveAbility.StatIdentifier.EVASION)
            {
                characterBehavior.combatData.evasion += data.statList[ctr1].int32StatVal;
                if (data.statList[ctr1].int32StatVal > 0)
                {
                    defBuff = true;
                }
            }
        }

        // Expiry equals current game time plus the duration, both counted from DateTime's zero
        // value. Example: Time.time=10 and abilityDuration=5 give 15 s past that zero, so the
        // stack expires once Time.time passes 15.
        newData.timeEnd = new DateTime().AddSeconds(Time.time) + TimeSpan.FromSeconds(data.abilityDuration);
        // statModData is a shared list, so this Add is also seen through the matching
        // abilityTracker entry.
        abilityList[data.abilityID].statModData.Add(newData);
    }

    /// <summary>
    /// Decides whether an incoming modifier refreshes, stacks or starts a new ability group. For a
    /// known ID, stackCount 0 means refresh only, while a positive stackCount allows up to that
    /// many stacks.
    /// </summary>
    public void add_modifier(PassiveAbility.StatModData data)
    {
        if(abilityList.ContainsKey(data.abilityID))
        {
            // Non-stacking: active stacks only get their expiry pushed to now plus the duration,
            // and no stat is added again.
            if(data.stackCount == 0)
            {
                if (abilityList[data.abilityID].statModData.Count > 0)
                {
                    for (int ctr1 = 0; ctr1 < abilityList[data.abilityID].statModData.Count; ctr1++)
                    {
                        StatModifierData tempData = abilityList[data.abilityID].statModData[ctr1];
                        tempData.timeEnd = new DateTime().AddSeconds(Time.time) + TimeSpan.FromSeconds(data.abilityDuration);
                        abilityList[data.abilityID].statModData[ctr1] = tempData;
                    }
                }
                else
                {
                    // Known ID with no active stacks, such as after all of them expired: the
                    // particle is created again and one stack is applied.
                    AbilityIDList tempData = abilityList[data.abilityID];
                    if(data.modifierParticle != null)
                    {
                        tempData.particleEffect = GameObject.Instantiate(data.modifierParticle, characterBehavior.transform.position, Quaternion.identity);
                        tempData.particleEffect.transform.parent = characterBehavior.transform;
                        abilityList[data.abilityID] = tempData;
                        sync_tracker(tempData);
                    }

                    add_new_modifier(data);
                }
            }
            else
            {
                // Stacking: a new stack is accepted only while fewer than stackCount are active.
                // Example: with stackCount 3 and 3 active, the call is ignored.
                if (abilityList[data.abilityID].statModData.Count < data.stackCount)
                {
                    // First stack after the group was emptied, so the particle is created again
                    // and the owner is told through requiresUpdate.
                    if(abilityList[data.abilityID].statModData.Count == 0)
                    {
                        AbilityIDList tempData = abilityList[data.abilityID];
                        if (data.modifierParticle != null)
                        {
                            tempData.particleEffect = GameObject.Instantiate(data.modifierParticle, characterBehavior.transform.position, Quaternion.identity);
                            tempData.particleEffect.transform.parent = characterBehavior.transform;
                            abilityList[data.abilityID] = tempData;
                            sync_tracker(tempData);
                        }

                        requiresUpdate = true;
                    }

                    add_new_modifier(data);
                }
            }
        }
        else
        {
            // Unseen ID: a new group is built with an empty stack list before its first modifier
            // is applied.
            AbilityIDList newData = new AbilityIDList();
            newData.abilityID = data.abilityID;
            newData.statModData = new List<StatModifierData>();
            
            if(data.spriteRef != null)
            {
                newData.spriteDisplay = data.spriteRef;
            }

            if(data.modifierParticle != null)
            {
                newData.particleEffect = GameObject.Instantiate(data.modifierParticle, characterBehavior.transform.position, Quaternion.identity);
                newData.particleEffect.transform.parent = characterBehavior.transform;
                abilityList[data.abilityID] = newData;
            }

            // The same struct value goes into both collections, so they share one statModData list
            // and start with the same particle reference.
            abilityTracker.Add(newData);
            abilityList[newData.abilityID] = abilityTracker[abilityTracker.Count - 1];
            add_new_modifier(data);

            requiresUpdate = true;
        }
    }

    /// <summary>
    /// Endless coroutine. It checks one ability group per frame, yielding after each, and yields
    /// once more after a full pass, so N groups take N+1 frames per sweep.
    /// </summary>
    public IEnumerator update_stat_modifier()
    {
        while(true)
        {
            for (int ctr1 = 0; ctr1 < abilityTracker.Count; ctr1++)
            {
                for (int ctr2 = 0; ctr2 < abilityTracker[ctr1].statModData.Count; ctr2++)
                {
                    // A stack is dropped once game time passes its timeEnd or when it has been
                    // flagged through remove_modifier_by_id.
                    if(abilityTracker[ctr1].statModData[ctr2].timeEnd < new DateTime().AddSeconds(Time.time) || abilityTracker[ctr1].statModData[ctr2].forceRemove)
                    {
                        remove_modifier(abilityTracker[ctr1].statModData[ctr2]);
                        // The stat deltas are undone before the stack is removed from the shared
                        // list, and groups themselves stay in abilityTracker even when empty.
                        abilityTracker[ctr1].statModData.RemoveAt(ctr2);

                        // Last stack gone: the particle instance is destroyed and requiresUpdate
                        // is raised.
                        if(abilityTracker[ctr1].statModData.Count == 0)
                        {
                            if(abilityTracker[ctr1].particleEffect != null)
                            {
                                GameObject.Destroy(abilityTracker[ctr1].particleEffect);
                            }
                            requiresUpdate = true;
                        }

                        // Steps back one index because RemoveAt moved the next stack into this
                        // slot, so it must be checked too.
                        ctr2 -= 1;
                    }
                }

                yield return null;
            }

            yield return null;
        }
    }
}
