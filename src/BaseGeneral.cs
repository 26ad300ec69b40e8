using System.Collections.Generic;
using UnityEngine;

//The general (lieutenant) of one side: stands at its base (it does not march), defends itself with its turrets
//and carries the general abilities, aimed at a point of the battlefield (GeneralAbilityUse for the player,
//SimpleAILogic for the enemy). The battle is lost when its general is destroyed.
[RequireComponent(typeof(Animation))] //idle, aiming ("attackaim", AimActivationAbility) and "death" (CombatBaseScript)
public class BaseGeneral : CharacterBaseBehavior
{
    [HideInInspector]
    public string generalName;

    public BaseUnitStat unitStat;       //hp, armor and damage by level

    public float fireDelay;             //delay between two shots
    public int accuracy;
    public int evasion;
    public float atkRange;              //attack range of its turrets
    public float turnSpeed;             //turret turn speed
    public float blastRadius;
    public float armorPen;
    public float critRate;
    public float critHit;

    [HideInInspector]
    public List<AimActivationAbility> generalAbilities = new List<AimActivationAbility>();   //index = ability slot
    List<bool> abilityReady = new List<bool>();
    List<bool> abilityRunning = new List<bool>();

    public void set_general_stats(GeneralData generalData, int level)
    {
        generalName = generalData.generalName;
        myLevel = level;
        // A general is never deployed from the hand, so it costs no resource.
        cost = 0;

        if (unitStat == null)
        {
            unitStat = GetComponent<BaseUnitStat>();
        }

        // Up to level 50 the stats come from the scale table. Above it they continue the 49→50
        // step linearly. Example: hp 1000 at 49 and 1040 at 50 gives level 53 = 1040 + 40 × 3 =
        // 1160.
        if (level <= 50)
        {
            BaseUnitStat.UnitStats levelStat = unitStat.get_scale_stat(level);
            combatData.hp = levelStat.hp;
            combatData.armor = levelStat.armor;
            combatData.damage = levelStat.damage;
        }
        else
        {
            BaseUnitStat.UnitStats level50Stat = unitStat.get_scale_stat(50);
            BaseUnitStat.UnitStats level49Stat = unitStat.get_scale_stat(49);
            int curLevelDifference = level - 50;
            combatData.hp = level50Stat.hp + ((level50Stat.hp - level49Stat.hp) * curLevelDifference);
            combatData.armor = level50Stat.armor + ((level50Stat.armor - level49Stat.armor) * curLevelDifference);
            combatData.damage = level50Stat.damage + ((level50Stat.damage - level49Stat.damage) * curLevelDifference);
        }
        // Starts at full health for the level.
        combatData.maxHp = combatData.hp;

        combatData.reloadTime = fireDelay;
        combatData.accuracy = accuracy;
        combatData.evasion = evasion;
        combatData.range = atkRange;
        combatData.turnSpeed = turnSpeed;
        combatData.blastRadius = blastRadius;
        combatData.armorPen = armorPen;
        combatData.critRate = critRate;
        combatData.critHit = critHit;
    }

    //the player's general: the abilities equipped in its slots (UserData.GeneralData.equippedAbilityRef, -1 = empty slot)
    public void set_player_general_ability(GeneralData generalData, int[] equippedAbilityRef)
    {
        for (int slot = 0; slot < equippedAbilityRef.Length; slot++)
        {
            // equippedAbilityRef indexes generalData.abilityList. An empty slot still adds a null
            // entry so that generalAbilities keeps index == slot.
            if (equippedAbilityRef[slot] >= 0)
            {
                install_general_ability(generalData.abilityList[equippedAbilityRef[slot]]);
            }
            else
            {
                install_general_ability(null);
            }
        }
    }

    //an enemy general can use every ability of its general data
    public void set_enemy_general_ability(GeneralData generalData)
    {
        for (int i = 0; i < generalData.abilityList.Count; i++)
        {
            install_general_ability(generalData.abilityList[i]);
        }
    }

    /// <summary>
    /// generalAbilities, abilityReady and abilityRunning grow together and must stay the same
    /// length, because one index serves all three.
    /// </summary>
    void install_general_ability(AimActivationAbility abilityPrefab)
    {
        AimActivationAbility ability = null;

        if (abilityPrefab != null)
        {
            ability = Instantiate(abilityPrefab.gameObject).GetComponent<AimActivationAbility>();
            // As a child of the general, the ability copy is destroyed along with the general.
            ability.transform.SetParent(transform);
            ability.showIndicator = false; //the ability slots of the battle HUD show its state
            ability.install_ability(this);
        }

        generalAbilities.Add(ability);
        abilityReady.Add(false);
        abilityRunning.Add(false);
    }

    public override void initialize_unit(CombatBaseScript blackBoardRef, IList<CharacterBaseBehavior> targetList, BasePlayerLogic playerLogicIn, BasePlayerLogic enemyPlayerIn)
    {
        combatBaseScript = blackBoardRef;
        enemyPlayer = enemyPlayerIn;

        for (int turretCtr = 0; turretCtr < turrets.Count; turretCtr++)
        {
            turrets[turretCtr].install_node(this);
        }

        targetListHolder = targetList;
        targetQueue = new List<CharacterBaseBehavior>();
        StartCoroutine(target_list_update());

        statModifiedTracker = new StatModifierTracker(this);
        StartCoroutine(statModifiedTracker.update_stat_modifier());

        // Added only when missing, so initializing again does not stack a second calculator.
        if (gameObject.GetComponent<DamageCalculator>() == null)
        {
            gameObject.AddComponent<DamageCalculator>();
        }

        myState = CharacterState.IDLE;
    }

    public override void update_unit()
    {
        // Once hp reaches 0 the turrets and abilities stop updating; the flag is left for the
        // battle to handle.
        if (combatData.hp <= 0)
        {
            unitDead = true;
            return;
        }

        run_turret_behavior();

        // Idle is played only when no other clip plays and no ability is being used, so aim and
        // death clips are not cut off.
        if (myState != CharacterState.ABILITY_USE && GetComponent<Animation>() != null && !GetComponent<Animation>().isPlaying)
        {
            GetComponent<Animation>().Play("idle");
        }

        for (int i = 0; i < generalAbilities.Count; i++)
        {
            if (generalAbilities[i] == null)
            {
                continue;
            }

            if (abilityRunning[i])
            {
                // run_ability returns true when the ability has finished; it is then deactivated
                // and the slot is freed.
                if (generalAbilities[i].run_ability())
                {
                    generalAbilities[i].deactivate_ability();
                    abilityRunning[i] = false;
                }
            }
            // Readiness is refreshed every frame even while running; ability_use_ready still
            // rejects a running slot.
            abilityReady[i] = generalAbilities[i].update_ability();
        }
    }

    // =============================================
    //
    //      General abilities (slot index)
    // 
    // =============================================
    public Sprite get_ability_sprite(int abilityRef)
    {
        return generalAbilities[abilityRef].abilityIcon;
    }

    //charges left in this battle
    public int get_use_ctr(int abilityRef)
    {
        return generalAbilities[abilityRef].AbilityUseCtr;
    }

    //resource cost of the ability
    public float get_ability_cd(int abilityRef)
    {
        return generalAbilities[abilityRef].abilityCD;
    }

    //off cooldown, charges left, not in use and the general still standing
    public bool ability_use_ready(int abilityRef)
    {
        // The null check comes first, so an empty slot reads as not ready without touching the
        // ability.
        return generalAbilities[abilityRef] != null && abilityReady[abilityRef] && !abilityRunning[abilityRef] && combatData.hp > 0;
    }

    public void activate_aim_circle(int abilityRef)
    {
        generalAbilities[abilityRef].activate_preinit_phase(new BaseAbility.PreactivationData());
    }

    public void aim_target(Vector3 targetPos, int abilityRef)
    {
        generalAbilities[abilityRef].preinit_phase(new BaseAbility.PreactivationData { position = targetPos });
    }

    //fires the ability at the aimed point; without an aimed point the use is cancelled
    public void end_aim_target(Vector3 targetPos, int abilityRef)
    {
        AimActivationAbility ability = generalAbilities[abilityRef];
        BaseAbility.PreactivationData aimData = new BaseAbility.PreactivationData { position = targetPos };
        // The aim state is read before end_preinit_phase. The ability fires and the slot becomes
        // busy only if the point was aimed.
        bool aimed = ability.aimCircle.activeInHierarchy;

        if (aimed)
        {
            ability.preinit_phase(aimData);
        }
        // Called in both cases so that the aim phase always ends.
        ability.end_preinit_phase(aimData);

        if (aimed)
        {
            ability.initialize_ability();
            abilityRunning[abilityRef] = true;
            abilityReady[abilityRef] = false;
        }
        // The general leaves the ability state whether the ability fired or was cancelled.
        myState = CharacterState.IDLE;
    }

    public void cancel_ability_use(int abilityRef)
    {
        generalAbilities[abilityRef].cancel_ability();
    }
}
