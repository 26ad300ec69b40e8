/*
 * Drives one combat unit. set_combat_data builds its stats, item bonuses, active ability and
 * passive ability from unit data. initialize_unit then links the unit to the battle, starts a
 * coroutine that scans the opposing target list, and turns off Unity's Update. From then on,
 * update_unit must be called from outside each tick: it checks for death, runs the turrets, steps
 * a state machine between moving, attacking, closing on the general and dying, and then advances
 * the ability. Targets pass from targetListHolder into targetQueue through CheckValidTarget, and
 * from the queue into targetLockedOn through get_next_target.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(CharacterAnimator))]
public class CharacterBaseBehavior : MonoBehaviour
{
    [HideInInspector]
    public CombatBaseScript combatBaseScript;
    /// <summary>
    /// Compared against the integer values of CombatGameGlobals.UnitType. It decides which way
    /// counts as forward in CheckValidTarget and which side a mine's blast hits.
    /// </summary>
    public int playerOwner;
    float range;

    [HideInInspector]
    public GameObject abilityReadyIndicator;

    [HideInInspector]
    public UnitData unitData;
    /// <summary>
    /// Distance to generalUnit below which the MOVING state stops roaming and switches to closing
    /// on the general. It is checked alongside combat range plus GameData.unitWidthOffset.
    /// </summary>
    [HideInInspector]
    public float generalRangeFinder;
    /// <summary>
    /// True once the general has been found in range. While true, MOVING runs moveToGenNode instead
    /// of movementNode, and an ATTACK that finishes resets it to false.
    /// </summary>
    [HideInInspector]
    public bool findGeneral = false;
    /// <summary>
    /// Working stats for this unit. They are filled by set_combat_data, raised by items, and
    /// lowered by DamageCalculator. The hp field in it is what every death and targeting check
    /// reads.
    /// </summary>
    [HideInInspector]
    public UnitData.TankCombatData combatData;

    [HideInInspector]
    public int cost; //number of cost to be released
    [HideInInspector]
    public int myLevel;

    [HideInInspector]
    public int attkState = 0;
    public int defState = 0;
    public int mobilityState = 0;
    /// <summary>
    /// Set by initialize_unit_testing. When true, target_list_update returns at once,
    /// check_unit_dead never fires, and DamageCalculator pins hp at 1 after each hit.
    /// </summary>
    [HideInInspector]
    public bool testActive = false;
    /// <summary>
    /// Candidate targets that passed CheckValidTarget, consumed front-first by get_next_target. A
    /// unit in the list may have died since it was queued, so it is rechecked when popped.
    /// </summary>
    [HideInInspector]
    public List<CharacterBaseBehavior> targetQueue;
    /// <summary>
    /// Current attack target. Locking onto generalUnit blocks get_next_target in the MOVING state,
    /// so the unit does not switch targets away from the general.
    /// </summary>
    public CharacterBaseBehavior targetLockedOn;
    [HideInInspector]
    public CharacterBaseBehavior generalUnit;

    /// <summary>
    /// Set to true by DamageCalculator when a hit rolls a crit. Nothing in this class clears it.
    /// </summary>
    [HideInInspector]
    public bool critActive;
    /// <summary>
    /// Last damage this unit took, written by DamageCalculator: a positive amount on a hit, or -1
    /// on a miss.
    /// </summary>
    [HideInInspector]
    public int damageTaken;
    /// <summary>
    /// Index into the main deck's equippedSaveData. A value of -1 means the unit has no save slot,
    /// so its death is not recorded.
    /// </summary>
    [HideInInspector]
    public int unitCtr = -1;
    Dictionary<GameObject, CharacterBaseBehavior> targetDictionary = new Dictionary<GameObject, CharacterBaseBehavior>();
    [HideInInspector]
    public bool variableAtkSystem = false;
    [HideInInspector]
    public bool variableAtkActive = false;
    [HideInInspector]
    BasePlayerLogic playerLogic;


    // =============================================
    //
    //      AI Node List
    // 
    // =============================================
    [HideInInspector]
    public List<DecisionNode> mainBehaviors;
    /// <summary>
    /// Blocking behavior chosen by get_next_behavior. The search loop runs only while this is null.
    /// </summary>
    DecisionNode curMainBehavior;
    bool searchingNewBehavior;

    /// <summary>
    /// Behaviors that update_non_blocking_behavior starts in round-robin order, alongside the main
    /// behavior.
    /// </summary>
    [HideInInspector]
    public List<DecisionNode> nonBlockingBehavior;
    /// <summary>
    /// Reported by unit_update_ready while the unit is alive. A dead unit reports ready no matter
    /// what this holds.
    /// </summary>
    public bool updateReady = true;
    /// <summary>
    /// Non-blocking behaviors already started. update_non_blocking_behavior skips these, so each
    /// one is started at most once.
    /// </summary>
    List<DecisionNode> currentlyActiveBehavior = new List<DecisionNode>();
    // =============================================
    //
    //      AI Node List
    // 
    // =============================================
    // =============================================
    //
    //      AI behavior node
    // 
    // =============================================
    [HideInInspector]
    public Movement movementNode;
    [HideInInspector]
    public BasicAttack attackNode;
    [HideInInspector]
    public MoveToGeneral moveToGenNode;
    [HideInInspector]
    public MoveToTarget moveToTargetNode;
    /// <summary>
    /// Facing captured in initialize_unit before any node moves the unit.
    /// </summary>
    [HideInInspector]
    public Vector3 initialMoveDir;
    /// <summary>
    /// Shared list of possible opponents handed in by initialize_unit. target_list_update reads it
    /// but never changes it.
    /// </summary>
    [HideInInspector]
    public IList<CharacterBaseBehavior> targetListHolder;
    /// <summary>
    /// States of update_unit's state machine. Only MOVING, ATTACK, DEATH and MOVE_TO_TARGET have
    /// branches there, so IDLE and ABILITY_USE do nothing in update_unit.
    /// </summary>
    public enum CharacterState
    {
        MOVING,
        ATTACK,
        DEATH,
        IDLE,
        ABILITY_USE,
        MOVE_TO_TARGET
    };
    // =============================================
    //
    //      AI behavior node
    // 
    // =============================================
    // =============================================
    //
    //      Ability Data
    // 
    // =============================================
    [HideInInspector]
    public BaseAbility unitAbility;
    /// <summary>
    /// While true, update_unit calls run_ability each tick until it returns true, then deactivates
    /// the ability.
    /// </summary>
    [HideInInspector]
    public bool runAbility = false;
    /// <summary>
    /// Refreshed from update_ability on every update_unit. activate_ability clears it, and for
    /// player units it controls the ready indicator.
    /// </summary>
    [HideInInspector]
    public bool abilityUseReady = false;
    [HideInInspector]
    public AIAbilityUse.AbilityCondition[] abilityCondition;
    // =============================================
    //
    //      Ability Data
    // 
    // =============================================

    // =============================================
    //
    //      Range Display
    // 
    // =============================================
    public TextureAlphaModifier rangeDisplay;
    // =============================================
    //
    //      Range Display
    // 
    // =============================================
    protected BasePlayerLogic enemyPlayer;

    public List<SecondaryAttack> turrets;

    // =============================================
    //
    //      Passive Ability Data
    // 
    // =============================================
    public PassiveAbility passiveAbility;
    // =============================================
    //
    //      Passive Ability Data
    // 
    // =============================================
    public CharacterState myState;

    // =============================================
    //
    //      Unit Death Data
    // 
    // =============================================
    bool deathPlayed = false;
    /// <summary>
    /// Set when the death animation ends. Update then sinks the object and destroys it.
    /// </summary>
    [HideInInspector]
    public bool unitRemoveReady = false;
    /// <summary>
    /// Optional prefab spawned at the collider's centre when the death animation ends.
    /// </summary>
    public GameObject deathExplosion;
    /// <summary>
    /// Checks range and firing arc. The target must be within combatData.range. If targetingDegree
    /// is nonzero, the angle between a fixed forward vector (-z for ALLY, +z otherwise) and the
    /// direction to the target must also be at most targetingDegree. For example, with a 45 degree
    /// arc, a target dead ahead gives 0 and is valid, while one straight to the side gives 90 and
    /// is rejected. A targetingDegree of 0 means any direction is allowed.
    /// </summary>
    public static bool CheckValidTarget(CharacterBaseBehavior attacker, CharacterBaseBehavior target)
    {
        if (GameData.get_actual_dis(attacker.gameObject, target.gameObject) <= attacker.combatData.range)
        {
            if (attacker.combatData.targetingDegree != 0)
            {
                Vector3 forwardUnitVector;
                if (attacker.playerOwner == (int)CombatGameGlobals.UnitType.ALLY)
                {
                    forwardUnitVector = new Vector3(0, 0, -1);
                }
                else
                {
                    forwardUnitVector = new Vector3(0, 0, 1);
                }
                Vector3 difVector = target.transform.position - attacker.transform.position;
                float angle = Vector3.Angle(forwardUnitVector, difVector);
                if (angle <= attacker.combatData.targetingDegree)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return true;
            }
        }
        else
        {
            return false;
        }
    }
    #region install
    /// <summary>
    /// Set-up used when the caller supplies items. Base stats for the level come from UnitData, and
    /// then each item adds onto combatData in list order. The active ability is skipped in the two
    /// named tutorial battles.
    /// </summary>
    public void set_combat_data(UnitData tankUnitData, int unitLevel, List<UserData.ItemData> itemList)
    {                
        myLevel = unitLevel;
        unitData = tankUnitData;
        cost = tankUnitData.myData.tankCost;
        combatData = UnitData.get_unit_combat_data(unitData, unitLevel);
        // This component is required by RequireComponent, but the check still adds and initialises
        // CharacterAnimator if it is missing, before the speed change below uses it.
        if (GetComponent<CharacterAnimator>()==null)
        {
            gameObject.AddComponent<CharacterAnimator>();
            GetComponent<CharacterAnimator>().InitVariable();
        }
        // A zero modifier means the default move animation speed is kept.
        if (unitData.myData.moveAnimationSpeedMod != 0)
        {
            GetComponent<CharacterAnimator>().change_move_speed (unitData.myData.moveAnimationSpeedMod);
        }
        bool[] itemTypes = new bool[13];
        for (int i = 0; i < 13; i++)
        {
            itemTypes[i] = false;
        }
        for (int i = 0; i < itemList.Count; i++)
        {            
            Item.calculate_item_stat(ref combatData, itemList[i]);
        }
        
        if (tankUnitData.myData.abilityData != null && CombatResultScreen.battleName != "0_Tutorial Battle_0" && CombatResultScreen.battleName != "0_Tutorial Battle_1")
        {
            // The ability prefab is cloned and parented to this unit, so it moves with the unit
            // and is destroyed with it. install_ability receives this unit as its owner.
            GameObject ability = Instantiate(tankUnitData.myData.abilityData.gameObject);
            ability.transform.parent = transform;
            unitAbility = ability.GetComponent<BaseAbility>();
            unitAbility.install_ability(this);
        }
        if (tankUnitData.myData.passiveAbility != null)
        {
            passiveAbility = Instantiate(tankUnitData.myData.passiveAbility).GetComponent<PassiveAbility>();
            passiveAbility.gameObject.transform.SetParent(this.transform);
        }

        // Units without a VariableAttackBehavior skip this step.
        VariableAttackBehavior vAtkSys = GetComponent<VariableAttackBehavior>();
        if (vAtkSys != null)
        {
            vAtkSys.initialize_variable_attack_system(tankUnitData.myData.variableAttackList);
        }
        
    }
    /// <summary>
    /// Same as the item overload, but with no item bonuses, no animator or variable-attack set-up,
    /// and no tutorial exception for the active ability.
    /// </summary>
    public void set_combat_data(UnitData tankUnitData, int unitLevel)
    {
        myLevel = unitLevel;
        unitData = tankUnitData;
        cost = tankUnitData.myData.tankCost;
        combatData = UnitData.get_unit_combat_data(unitData, unitLevel);
        if (tankUnitData.myData.abilityData != null)
        {
            GameObject ability = Instantiate(tankUnitData.myData.abilityData.gameObject);
            ability.transform.parent = transform;
            unitAbility = ability.GetComponent<BaseAbility>();
            unitAbility.install_ability(this);
        }
        if (tankUnitData.myData.passiveAbility != null)
        {
            passiveAbility = Instantiate(tankUnitData.myData.passiveAbility).GetComponent<PassiveAbility>();
            passiveAbility.gameObject.transform.SetParent(this.transform);
        }
    }
    #endregion

    #region non_install_methods

    // =============================================
    //
    //      Face Rendering
    // 
    // =============================================
    public Renderer faceRenderer;
    public Texture deadFace;

    public StatModifierTracker statModifiedTracker;
    // =============================================
    //
    //      Face Rendering
    // 
    // =============================================

    [HideInInspector]
    public bool isPlayerUnit = false;

    /// <summary>
    /// Coroutine that picks the main behavior. It tests one candidate per frame, starting from
    /// index 0. If any condition fails, it moves to the next candidate and wraps to 0 after the
    /// last one. The first candidate whose conditions all pass becomes curMainBehavior and is
    /// initialised. mainBehaviors must not be empty. If no candidate ever passes, the search never
    /// ends.
    /// </summary>
    public System.Collections.IEnumerator get_next_behavior()
    {
        searchingNewBehavior = true;
        int mainBehaviorCtr = 0;
        bool checkFailed = false;

        // The loop keeps going while curMainBehavior is null, so curMainBehavior must be cleared
        // before this coroutine starts.
        while (curMainBehavior == null)
        {
            checkFailed = false;
            for (int i = 0; i < mainBehaviors[mainBehaviorCtr].nodeConditions.Length; i++)
            {
                if (mainBehaviors[mainBehaviorCtr].nodeConditions[i].check_condition() == false)
                {
                    mainBehaviorCtr++;
                    if (mainBehaviorCtr >= mainBehaviors.Count)
                    {
                        mainBehaviorCtr = 0;
                    }
                    checkFailed = true;
                    break;
                }
            }
            if (!checkFailed)
            {
                curMainBehavior = mainBehaviors[mainBehaviorCtr];
                curMainBehavior.behavior.initialize_node();
            }
            // Yielding after each candidate spreads the search over frames, one candidate per
            // frame.
            yield return null;
        }
        searchingNewBehavior = false;
    }
    /// <summary>
    /// Endless coroutine that visits one non-blocking behavior per frame. A behavior that is not
    /// already active and passes all its conditions is initialised and recorded as active.
    /// nonBlockingBehavior must be non-empty, or the first index and the modulo both fail.
    /// </summary>
    public System.Collections.IEnumerator update_non_blocking_behavior()
    {
        int nonBlockCtr = 0;
        bool checkFailed = false;
        while (true)
        {
            checkFailed = false;
            if (!currentlyActiveBehavior.Contains(nonBlockingBehavior[nonBlockCtr]))
            {
                for (int i = 0; i < nonBlockingBehavior[nonBlockCtr].nodeConditions.Length; i++)
                {
                    if (!nonBlockingBehavior[nonBlockCtr].nodeConditions[i].check_condition())
                    {
                        checkFailed = true;
                        break;
                    }
                }
                if (!checkFailed)
                {
                    nonBlockingBehavior[nonBlockCtr].behavior.initialize_node();
                    currentlyActiveBehavior.Add(nonBlockingBehavior[nonBlockCtr]);
                }
            }
            // Round robin: with 3 behaviors the index goes 0, 1, 2, 0, and so on.
            nonBlockCtr = (nonBlockCtr + 1) % nonBlockingBehavior.Count;
            yield return null;
        }
    }
    /// <summary>
    /// Endless scan of targetListHolder, one entry per frame. An entry is queued when it exists, is
    /// alive, is not already queued, and passes CheckValidTarget. In test mode the coroutine ends
    /// immediately.
    /// </summary>
    protected System.Collections.IEnumerator target_list_update()
    {
        if (!testActive)
        {
            while (true)
            {
                for (int i = 0; i < targetListHolder.Count; i++)
                {
                    if (targetListHolder[i] != null && targetListHolder[i].combatData.hp > 0)
                    {
                        if (!targetQueue.Contains(targetListHolder[i]))
                        {
                            float dis = GameData.get_actual_dis(targetListHolder[i].gameObject, gameObject);
                            if (CharacterBaseBehavior.CheckValidTarget(this, targetListHolder[i]))
                            {
                                targetQueue.Add(targetListHolder[i]);
                            }
                        }
                    }
                    yield return null;
                }
                // This extra yield after each pass stops an empty target list from spinning
                // forever within a single frame.
                yield return null;
            }
        }
    }
    /// <summary>
    /// Pops the front of targetQueue. Only a live, non-null target replaces targetLockedOn. A dead
    /// or destroyed entry is just dropped, and the lock stays as it was.
    /// </summary>
    public void get_next_target()
    {
        if (targetQueue.Count > 0)
        {
            CharacterBaseBehavior nextTarget = targetQueue[0];
            targetQueue.RemoveAt(0);
            if (nextTarget != null && nextTarget.combatData.hp > 0)
            {
                targetLockedOn = nextTarget;
            }
        }
    }
    #endregion

    #region ability_code
    // =============================================
    //
    //      Ability Code
    // 
    // =============================================
    public void activate_ability()
    {
        // Player-triggered ability use. It needs an installed ability whose ready flag is set. It
        // starts the ability, publishes portrait and name data through GameData.animationData,
        // marks the ability as running and hides the ready indicator. abilityReadyIndicator must
        // be assigned, because it is used here without a null check.
        if (unitAbility != null && abilityUseReady)
        {
            // The Tutorial 3 check is a one-shot step: it sends the message once and then sets
            // unitAbilityTutorialEnd so the message is not sent again.
            if (UserData.tutorialActive && UserData.unitAbilityTutorialPlayed && UserData.combatNameRef == "Tutorial 3" && !UserData.unitAbilityTutorialEnd)
            {
                GlobalSystemMessage.add_message("COMBAT_TUTORIAL", "UNIT_ABILITY_USED");
                UserData.unitAbilityTutorialEnd = true;
            }
            unitAbility.initialize_ability();
            GameData.animationData = new AbilityAnimation.AbilityAnimationData
            {
                unitPortrait = unitData.TankPortraitXL,
                abilityName = unitAbility.abilityName,
                unitName = unitData.myData.unitName,
                animationQueue = true
            };
            runAbility = true;
            abilityUseReady = false;
            abilityReadyIndicator.SetActive(false);
        }
    }
    /// <summary>
    /// AI ability use. It fires only when update_ability reports ready, the condition table passes,
    /// and the ability's ID is not already listed in SimpleAILogic.aiUnitBuffActiveList.
    /// </summary>
    public virtual void ai_unit_ability_activation()
    {
        if (unitAbility != null && unitAbility.update_ability() == true && AIAbilityUse.ability_condition_met(this, abilityCondition) && !SimpleAILogic.aiUnitBuffActiveList.Contains(unitAbility.abilityID))
        {
            unitAbility.initialize_ability();
            runAbility = true;
            abilityUseReady = false;
        }
    }
    // =============================================
    //
    //      Ability Code
    // 
    // =============================================
    #endregion

    public void initialize_range_display()
    {
        // rangeDisplay must be assigned before this is called.
        rangeDisplay.initialize_visual();
    }

    /// <summary>
    /// Binds each behavior node and each turret to this unit. All four node fields and turrets must
    /// be set, or this throws.
    /// </summary>
    private void install_behavior_nodes()
    {
        movementNode.install_node(this);
        attackNode.install_node(this);
        moveToGenNode.install_node(this);
        moveToTargetNode.install_node(this);
        foreach (SecondaryAttack turretBehavior in turrets)
        {
            turretBehavior.install_node(this);
        }
    }
    /// <summary>
    /// Used only by the test set-up. It also re-enables the CharacterController in case it was off.
    /// </summary>
    private void attach_required_scripts()
    {
        if (gameObject.GetComponent<CharacterController>() == null)
        {
            gameObject.AddComponent<CharacterController>();
        }
        if (gameObject.GetComponent<DamageCalculator>() == null)
        {
            gameObject.AddComponent<DamageCalculator>();
        }
        GetComponent<CharacterController>().enabled = true;
    }
    /// <summary>
    /// Set-up for test mode: no target scanning, no stat tracker and no cost change. The component
    /// is disabled, as in normal set-up.
    /// </summary>
    public void initialize_unit_testing()
    {
        testActive = true;
        install_behavior_nodes();
        attach_required_scripts();
        myState = CharacterState.MOVING;
        this.enabled = false;
    }
    /// <summary>
    /// Battle set-up. It charges this unit's cost to the owner through modify_cost; check_unit_dead
    /// later undoes this with -cost. It removes the "RangeIndicator" child and installs the nodes.
    /// targetQueue is created before target_list_update starts, because that coroutine reads it.
    /// The stat tracker is created so DamageCalculator can pass modifiers to it. Unity's Update is
    /// turned off until the death sequence turns it back on.
    /// </summary>
    public virtual void initialize_unit(CombatBaseScript blackBoardRef, IList<CharacterBaseBehavior> targetList, BasePlayerLogic playerLogicIn, BasePlayerLogic enemyPlayerIn)
    {        
        combatBaseScript = blackBoardRef;
        enemyPlayer = enemyPlayerIn;
        playerLogic = playerLogicIn;
        playerLogic.modify_cost(cost);
        Transform rangeIndicator = transform.FindChild("RangeIndicator");
        if (rangeIndicator != null)
        {
            Destroy(rangeIndicator.gameObject);
        }

        initialMoveDir = transform.forward;
        install_behavior_nodes();
        targetListHolder = targetList;
        targetQueue = new List<CharacterBaseBehavior>();
        
        StartCoroutine(target_list_update());
        statModifiedTracker = new StatModifierTracker(this);
        StartCoroutine(statModifiedTracker.update_stat_modifier());
        if (gameObject.GetComponent<CharacterController>() == null)
        {
            gameObject.AddComponent<CharacterController>();
        }
        if (gameObject.GetComponent<DamageCalculator>() == null)
        {
            gameObject.AddComponent<DamageCalculator>();
        }
        myState = CharacterState.MOVING;
        this.enabled = false;
    }
    /// <summary>
    /// Guards check_unit_dead so that the death handling runs only once.
    /// </summary>
    protected bool unitDead = false;
    public void modify_state(CharacterState curState)
    {
        myState = curState;
    }
    /// <summary>
    /// Returns updateReady while the unit is alive, and true once hp is 0 or less.
    /// </summary>
    public bool unit_update_ready()
    {
        if (combatData.hp > 0)
        {
            return updateReady;
        }
        else
        {
            return true;
        }
    }
    /// <summary>
    /// One-time death handling, run once hp reaches 0 or below outside test mode. It swaps to the
    /// dead face, stops this unit's coroutines, refunds its cost, enters DEATH, removes the glow
    /// plane, and removes the ability and its indicator so the ability code in update_unit stops
    /// running.
    /// </summary>
    public void check_unit_dead()
    {
        if (combatData.hp <= 0 && !unitDead && !testActive)
        {
            if (faceRenderer != null && deadFace != null)
            {
                faceRenderer.material.mainTexture = deadFace;
            }
            StopAllCoroutines();
            unitDead = true;
            playerLogic.modify_cost(-cost);
            int costResult = cost / 2;
            if (costResult == 0)
            {
                costResult = 1;
            }
            myState = CharacterState.DEATH;
            Transform effectPlane = transform.FindChild("effect_glowplane");
            if (effectPlane != null)
            {
                Destroy(effectPlane.gameObject);
            }
            if (unitAbility != null)
            {
                unitAbility.deactivate_ability();
                unitAbility = null;
            }
            if (abilityReadyIndicator != null)
            {
                Destroy(abilityReadyIndicator);
            }
            try
            {
                // The save record is written only for units with a valid slot index, and never on
                // the INFINITE_LADDER map. The repair time is now plus maxHp seconds, so maxHp 300
                // means a five-minute repair.
                if (unitCtr != -1)
                {
                    if (unitCtr < (UserData.generals[UserData.mainDeckNum]).equippedSaveData.Count && CombatInitializer.curData.mapName != "INFINITE_LADDER")
                    {
                        UserData.TankSaveData tData = UserData.generals[UserData.mainDeckNum].equippedSaveData[unitCtr];
                        tData.tankDestroyed = true;

                        tData.repairFinishedTime = CustomTimer.convert_to_my_structure(CustomTimeManager.CurInstance.GetUTCTime() + new System.TimeSpan(0, 0, combatData.maxHp));
                        UserData.generals[UserData.mainDeckNum].equippedSaveData[unitCtr] = tData;
                    }
                }
            }
            catch (System.Exception e)
            {
                // A failure here is only logged as a warning, so the variable-attack shutdown
                // below still runs.
                Debug.LogWarning(e);
            }
            if (variableAtkSystem)
            {
                variableAtkSystem = false;
                GetComponent<VariableAttackBehavior>().abort_variable_attack_system();
            }
        }
    }
    /// <summary>
    /// Turrets keep running in every state except after death.
    /// </summary>
    public void run_turret_behavior()
    {
        if (!unitDead)
        {
            for (int i = 0; i < turrets.Count; i++)
            {
                turrets[i].run_behavior_node();
            }
        }
    }
    
    /// <summary>
    /// Per-tick entry point. The death check comes first, so a unit killed since the last tick
    /// enters DEATH before its state runs. The whole state machine is skipped while a variable
    /// attack is in progress. Ability handling runs afterwards in all cases.
    /// </summary>
    public virtual void update_unit()
    {
        check_unit_dead();

        run_turret_behavior();
        // =============================================
        //
        //      Unit behavior 
        // 
        // =============================================
        if (variableAtkSystem)
        {
            GetComponent <VariableAttackBehavior> ().run_variable_attack_system ();
        }
        if (!variableAtkActive)
        {

            if (myState == CharacterState.MOVING)
            {
                if (findGeneral == false)
                {
                    // Plain movement runs only while no targets are queued, so once a target is
                    // queued the unit stops roaming.
                    if (targetQueue.Count == 0)
                    {
                        movementNode.run_behavior_node();
                    }
                    if (generalUnit != null)
                    {
                        // Straight-line distance to the general. With range 10 and unitWidthOffset
                        // 2, a general 11.5 away turns on findGeneral, even if generalRangeFinder
                        // is smaller.
                        float pathLength = (generalUnit.transform.position - transform.position).magnitude;
                        if (pathLength < generalRangeFinder || pathLength < combatData.range + GameData.unitWidthOffset)
                        {
                            findGeneral = true;
                        }
                    }
                }
                else
                {
                    // moveToGenNode returns true on arrival. The general then becomes the target,
                    // and ATTACK starts unless the variable-attack system will take over.
                    if (moveToGenNode.run_behavior_node())
                    {
                        targetLockedOn = generalUnit;
                        if (!variableAtkSystem)
                        {
                            myState = CharacterState.ATTACK;
                            attackNode.initialize_node();
                        }
                    }
                }
                // This runs in the same tick as the moves above, so a newly queued target can
                // interrupt movement. It is skipped only while the general is locked.
                if ((targetLockedOn == null) || (targetLockedOn != null && targetLockedOn != generalUnit))
                {
                    get_next_target();
                    if (targetLockedOn != null && !variableAtkSystem)
                    {
                        // The queue is replaced with an empty list on engaging, so old candidates
                        // must be found again by target_list_update after the fight.
                        targetQueue = new List<CharacterBaseBehavior>();
                        attackNode.initialize_node ();
                        myState = CharacterState.ATTACK;
                    }
                }
            }
            else if (myState == CharacterState.ATTACK)
            {
                // attackNode returns true when the fight is over. The unit then goes back to
                // roaming with no target and stops seeking the general.
                if (attackNode.run_behavior_node())
                {
                    findGeneral = false;
                    targetLockedOn = null;
                    myState = CharacterState.MOVING;
                }
            }
            else if (myState == CharacterState.DEATH)
            {
                if (!deathPlayed)
                {
                    GetComponent<CharacterAnimator>().play_animation_clip("death", WrapMode.Once, 0.1f);
                    deathPlayed = true;
                }
                // The removal steps wait until the animator has left the death clip. They stop
                // coroutines, spawn the explosion, set unitRemoveReady, and turn Update back on so
                // it can sink the body. The CharacterController is turned off so it no longer
                // blocks other units.
                if (deathPlayed && !GetComponent<CharacterAnimator>().compare_state("death"))
                {
                    StopAllCoroutines();
                    if (deathExplosion != null)
                    {
                        Instantiate(deathExplosion, GetComponent<Collider>().bounds.center, Quaternion.identity);
                    }
                    unitRemoveReady = true;
                    this.enabled = true;
                    gameObject.GetComponent<CharacterController>().enabled = false;
                }
            }
            else if (myState == CharacterState.MOVE_TO_TARGET)
            {
                // When the approach finishes, the unit attacks if it still has a lock, and
                // otherwise goes back to MOVING.
                if (moveToTargetNode.run_behavior_node())
                {
                    if (targetLockedOn != null)
                    {
                        attackNode.initialize_node();
                        myState = CharacterState.ATTACK;
                    }
                    else
                    {
                        myState = CharacterState.MOVING;
                    }
                }
            }
        }
        // =============================================
        //
        //      Unit behavior 
        // 
        // =============================================

        // =============================================
        //
        //      Ability Code
        // 
        // =============================================
        if(myState != CharacterState.DEATH)
        {
            // AI activation is used for enemy units, and for all units when
            // PlayerLogic.autoDeplayUnit is set.
            if(playerOwner == (int)CombatGameGlobals.UnitType.ENEMY || PlayerLogic.autoDeplayUnit)
            {
                ai_unit_ability_activation();
            }
        }
        if (unitAbility != null)
        {
            // The ready flag is refreshed every tick before it is used, so activate_ability sees
            // the current value.
            abilityUseReady = unitAbility.update_ability();
            if (runAbility)
            {
                if (unitAbility.run_ability())
                {
                    unitAbility.deactivate_ability();
                    runAbility = false;
                }
            }
            else if(isPlayerUnit)
            {
                if (abilityUseReady)
                {
                    if (abilityReadyIndicator != null)
                    {
                        if (!abilityReadyIndicator.activeInHierarchy)
                        {
                            abilityReadyIndicator.SetActive(true);
                        }
                    }
                }
            }
        }
        // =============================================
        //
        //      Ability Code
        // 
        // =============================================
    }

    /// <summary>
    /// Timed stat modifiers processed by update_stat_modifier.
    /// </summary>
    List<BaseStatModifier> activeStatModifier = new List<BaseStatModifier>();
    // =============================================
    //
    //      Stat Modifier System
    // 
    // =============================================
    private System.Collections.IEnumerator update_stat_modifier()
    {
        // Visits one modifier per frame. It removes a modifier once run_modifier reports it
        // finished, and restarts from the first entry after passing the last one.
        int modifierCount = 0;
        while(true)
        {
            if(modifierCount < activeStatModifier.Count)
            {
                if(activeStatModifier[modifierCount].run_modifier())
                {
                    activeStatModifier[modifierCount].remove_modifier();
                    activeStatModifier.RemoveAt(modifierCount);
                    modifierCount--;
                }
                else
                {
                    modifierCount++;
                }
            }
            else
            {
                modifierCount = 0;
            }
            yield return null;
        }
    }
    // =============================================
    //
    //      Stat Modifier System
    // 
    // =============================================

    public virtual void Update()
    {
        // Removal only. Once unitRemoveReady is set, the body sinks at 4 units per second and is
        // destroyed below y = -4. From y = 0 that takes about one second.
        if(unitRemoveReady)
        {
            transform.Translate(4*Time.deltaTime*Vector3.down);
            if(transform.position.y < -4)
            {
                Destroy(gameObject);
            }
        }
    }
}
