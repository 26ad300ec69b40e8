// Issue 8: the rules the battles rest on, on the host's own units and generals (Content's unit models with their
// battle parts, BattleContent's generals and shell), set up as BasePlayerLogic deploys them (UnitData.get_unit_skin,
// set_combat_data, initialize_unit) and hit as BasicAttack fires (the unit's shell from its muzzle), the engine
// stand-in running frames. Where chance decides (DamageCalculator: Range(0,100) to hit, then Range(0f,100f) to crit),
// Random is seeded. Then the abilities' areas (defender shield, EMP), an attack buff, the general's buff texts and the
// drop zone.
using System;
using System.Collections.Generic;
using System.Threading;
using ArmorBlitz.Host;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// Each test builds its own units, generals and areas on a freshly reset engine and moves them on
/// by explicit frames or seconds of game time, then checks combat data, flags and the logged
/// errors.
/// </summary>
public class CombatRulesTests : IDisposable
{
    /// <summary>
    /// Own and opposing logic for every unit and general made here: owner 1 gets player as its own
    /// side and enemy as the other, and any other owner (the tests use 3) gets the reverse.
    /// </summary>
    readonly BasePlayerLogic player, enemy;
    /// <summary>
    /// One list shared by every unit and general a test creates, handed to initialize_unit as the
    /// target list; the turret test adds its target to it by hand.
    /// </summary>
    readonly List<CharacterBaseBehavior> targets = new List<CharacterBaseBehavior>();

    /// <summary>
    /// xUnit makes a new instance for each test, so this runs before every test: the engine is
    /// reset before content is registered, and the player and enemy exist before any unit is
    /// initialized against them.
    /// </summary>
    public CombatRulesTests()
    {
        Engine.Reset();
        Content.Register();
        BattleContent.Register();
        new GameObject("AssetBundleLoadManager").AddComponent<AssetBundleLoadManager>();
        player = new GameObject("Player").AddComponent<PlayerLogic>();
        enemy = new GameObject("Enemy").AddComponent<SimpleAILogic>();
        // One frame runs before the test body, so the player and enemy components have been
        // through a frame before any unit is made.
        Engine.RunFrame();
    }

    public void Dispose()
    {
        // The drop-zone test sets this static field, and it is cleared here so the map it points
        // at does not reach the next test.
        CombatInitializer.combatScript = null;
        Engine.Reset();
    }

    // a deck's unit on the field (T00000001 Scout Car, T00000004 Heavy Tank with armour 26, T00000005 Tank Destroyer, damage 58)
    CharacterBaseBehavior Unit(string id, int owner, float z)
    {
        // List.Find returns null for an unknown id, and the next line then throws a
        // NullReferenceException, so an id must match a registered unit's name.
        UnitData data = Content.Units.Find(u => u.name == id);
        CharacterBaseBehavior unit = Object.Instantiate(data.get_unit_skin(1)).GetComponent<CharacterBaseBehavior>();
        // A disabled MonoBehaviour receives no Update calls from the engine; the movement, turret
        // and attack tests call the unit's nodes and systems through Run instead.
        unit.enabled = false;
        // Level 1, the same level as the skin taken above.
        unit.set_combat_data(data, 1);
        unit.playerOwner = owner;
        unit.transform.position = new Vector3(0f, 0f, z);
        // Owner and position are set before initialize_unit, which gets the shared target list and
        // the two sides' logic picked by owner.
        unit.initialize_unit(null, targets, owner == 1 ? player : enemy, owner == 1 ? enemy : player);
        return unit;
    }

    // the first general on the field, as the unit above
    BaseGeneral General(int owner, float z)
    {
        // Content.Generals[0] throws ArgumentOutOfRangeException if no general is registered;
        // stats are set at level 1 before owner, position and initialization, in the same order as
        // Unit.
        BaseGeneral general = Object.Instantiate(Content.Generals[0].generalObject).GetComponent<BaseGeneral>();
        general.set_general_stats(Content.Generals[0], 1);
        general.playerOwner = owner;
        general.transform.position = new Vector3(0f, 0f, z);
        general.initialize_unit(null, targets, owner == 1 ? player : enemy, owner == 1 ? enemy : player);
        return general;
    }

    // the shooter's shell from its muzzle at the target, with Random seeded so that the shot hits (or misses) and crits (or not)
    static int Shoot(CharacterBaseBehavior shooter, CharacterBaseBehavior target, bool hit = true, bool crit = false)
    {
        // The chance to hit out of 100: accuracy 80 less evasion 5 gives 75, so integer draws 0 to
        // 74 hit.
        float toHit = shooter.combatData.accuracy - target.combatData.evasion;
        // Seeds are tried from 0 up; for each, an integer draw from 0 to 99 is compared with toHit
        // and then a float draw with critRate, until both outcomes match the request. The loop has
        // no bound: a hit with toHit at or below 0, or a crit with critRate 0, is never found.
        int seed = 0;
        for (; ; seed++)
        {
            Random.InitState(seed);
            if ((Random.Range(0, 100) < toHit) == hit && (Random.Range(0f, 100f) < shooter.combatData.critRate) == crit)
                break;
        }
        // Reseeding with the found seed makes the calculator's first two draws equal the replayed
        // ones; any other Random draw made before them during Fire would shift them and break the
        // match.
        Random.InitState(seed);
        // The result is hp before less hp after, so a miss gives 0 and a hit gives the damage that
        // got through.
        int hp = target.combatData.hp;
        Fire(shooter, target);
        return hp - target.combatData.hp;
    }

    // the shooter's shell from its muzzle at the target, a second to fly
    static void Fire(CharacterBaseBehavior shooter, CharacterBaseBehavior target)
    {
        // The shell is created at the muzzle's position and rotation and then given its target and
        // shooter.
        GameObject muzzle = shooter.attackNode.muzzle;
        Object.Instantiate(shooter.attackNode.projectile, muzzle.transform.position, muzzle.transform.rotation)
            .GetComponent<BaseWarhead>().initialize_projectile(target, shooter, 1f);
        // Shoot reads hp as soon as this returns, so the shell has to land within this one second
        // of game time.
        Engine.RunSeconds(1f);
    }

    // frames for that much game time, a step of the game's own (a node, a system) run before each
    static void Run(float seconds, Action step)
    {
        // Frames run while t is below seconds, stepping by Engine.Step, so Run(Engine.Step, ...)
        // is exactly one frame: t is 0, then Step, which is not below Step. The step is called
        // before each frame.
        for (float t = 0f; t < seconds; t += Engine.Step)
        {
            step();
            Engine.RunFrame();
        }
    }

    [Fact]
    public void ArmourTakesItsShareOfAShotAndPenetrationTakesArmourAway()
    {
        // Destroyer on the player's side at z 0, heavy tank on the enemy's side 12 ahead.
        CharacterBaseBehavior destroyer = Unit("T00000005", 1, 0f);
        CharacterBaseBehavior heavy = Unit("T00000004", 3, 12f);
        Assert.Equal(52, Shoot(destroyer, heavy));          // 58 less 9.4 % (armour 26)
        // Penetration is written straight into combat data and counts from the next shot on; each
        // Shoot compares hp around one shot only, so earlier shots' damage does not enter the
        // figures.
        destroyer.combatData.armorPen = 5f;
        Assert.Equal(55, Shoot(destroyer, heavy));          // 4.4 % left
        destroyer.combatData.armorPen = 30f;
        Assert.Equal(58, Shoot(destroyer, heavy));          // no armour left, and no more than the shot's damage
        Assert.Equal(0, Shoot(destroyer, heavy, hit: false)); // a miss (accuracy 80 less evasion 5) does nothing
        // No shot asked for a crit and the last one missed, so the crit flag on the target stays
        // false.
        Assert.False(heavy.critActive);
        // Anything the game logged as an error during the test fails it here.
        Assert.Empty(GameErrors.Now);
    }

    [Fact]
    public void ACriticalHitAddsTheShootersCritDamage()
    {
        CharacterBaseBehavior destroyer = Unit("T00000005", 1, 0f);
        CharacterBaseBehavior heavy = Unit("T00000004", 3, 12f);
        Assert.Equal(78, Shoot(destroyer, heavy, crit: true)); // 52 and half again (critHit 50)
        // The crit flag is read on the target that took the shot, not on the shooter.
        Assert.True(heavy.critActive);
    }

    [Fact]
    public void AStunBlastHoldsTheUnitsItHitsButNotTheGeneralUntilItsTimeIsUp()
    {
        // Both are owner 3 and stand within the blast's radius of 4 around the origin: the scout
        // 1.5 ahead, the general 2 behind.
        CharacterBaseBehavior scout = Unit("T00000001", 3, 1.5f);
        BaseGeneral general = General(3, -2f);
        int scoutHp = scout.combatData.hp, generalHp = general.combatData.hp;

        GameObject stun;
        // The stun effect object is made inside Engine.AssetScope and handed to the blast as its
        // stunEffect.
        using (Engine.AssetScope())
            stun = new GameObject("Stunned").AddComponent<StunEffect>().gameObject;
        GameObject blastObj = new GameObject("StunBlast");
        blastObj.AddComponent<SphereCollider>();
        AOEStun blast = blastObj.AddComponent<AOEStun>();
        // The blast ends at 0.3 s and the stun lasts 2 s: the checks at 0.5 s fall between the two
        // ends, the checks at 2.5 s after both.
        blast.duration = 0.3f;
        blast.stunDuration = 2f;
        blast.stunEffect = stun;
        blast.initialize_blast(8f, 40, 3);                    // world radius 4

        Engine.RunSeconds(0.5f);
        Assert.True(scout.combatData.hp < scoutHp);
        // The general takes the blast's damage too; only the hold passes it by.
        Assert.True(general.combatData.hp < generalHp);
        Assert.False(scout.unit_update_ready());              // CombatBaseScript skips its update
        // While held, the scout carries a StunEffect among its children, and it is gone once the
        // stun ends.
        Assert.NotNull(scout.GetComponentInChildren<StunEffect>());
        Assert.True(general.unit_update_ready());

        Engine.RunSeconds(2f);
        Assert.True(scout.unit_update_ready());
        Assert.Null(scout.GetComponentInChildren<StunEffect>());
        Assert.Empty(GameErrors.Now);
    }

    [Fact]
    public void AnUnstackedDebuffIsRefreshedNotStackedAndEndsInGameTime()
    {
        CharacterBaseBehavior heavy = Unit("T00000004", 3, 0f);
        // stackCount 0 marks the modifier as unstacked, the case under test; it lowers armour by
        // 5.
        PassiveAbility.StatModData shred = new PassiveAbility.StatModData
        {
            abilityName = "Shred", abilityID = "SHRED", abilityDuration = 4f, stackCount = 0,
            statList = new List<PassiveAbility.StatModifier>
            {
                new PassiveAbility.StatModifier { statIdentifier = PassiveAbility.StatIdentifier.ARMOR, floatStatVal = -5f },
            },
        };
        DamageCalculator calculator = heavy.GetComponent<DamageCalculator>();
        // Timeline: applied at 0 to end at 4; applied again at 3, which moves the end to 7; at 5
        // it still holds, and at 8 it is gone.
        calculator.apply_stat_modifier(shred);                // as a warhead's statModificationData lands
        Engine.RunSeconds(3f);
        calculator.apply_stat_modifier(shred);
        // Still -5, not -10: the second application renewed the first instead of adding to it.
        Assert.Equal(-5f, heavy.combatData.armorAddPer);      // once, its time renewed
        Engine.RunSeconds(2f);
        Assert.Equal(-5f, heavy.combatData.armorAddPer);      // past the first end
        Engine.RunSeconds(3f);
        Assert.Equal(0f, heavy.combatData.armorAddPer);
        Assert.Empty(GameErrors.Now);
    }

    [Fact]
    public void AHealIsNotCutByArmourAndATurretsEvasionTakesFromTheShootersAccuracy()
    {
        CharacterBaseBehavior destroyer = Unit("T00000005", 1, 0f);
        // The heavy tank stands 30 away from the destroyer at the origin.
        CharacterBaseBehavior heavy = Unit("T00000004", 3, 30f);
        Engine.RunFrame();
        // hp is lowered by 100 directly; the check below takes hp to start at maxHp, so a heal of
        // 40 leaves maxHp - 60 only if no armour share is taken from it.
        heavy.combatData.hp -= 100;
        heavy.GetComponent<DamageCalculator>().apply_damage(-40); // as AbilityDot ticks a negative damage
        Assert.Equal(heavy.combatData.maxHp - 60, heavy.combatData.hp);

        // The bunker is assembled by hand: a character controller with its centre 1 up, an
        // Animation, base stats of 200 hp, the turret and a damage calculator.
        GameObject go = new GameObject("Bunker");
        go.AddComponent<CharacterController>().center = new Vector3(0f, 1f, 0f);
        go.AddComponent<Animation>();
        go.AddComponent<BaseUnitStat>().baseStat = new BaseUnitStat.UnitStats { hp = 200 };
        StationaryTurret bunker = go.AddComponent<StationaryTurret>();
        go.AddComponent<DamageCalculator>();
        bunker.level = 1;
        // toHit is 80 - 100 = -20, and no integer draw from 0 to 99 is below that, so every seed
        // misses.
        bunker.evasion = 100;                                 // more than the destroyer's accuracy 80
        bunker.playerOwner = 3;
        go.transform.position = new Vector3(0f, 0f, 12f);
        bunker.initialize_unit(null, targets, enemy, player);
        // Ten shots, each with its own seed and each given a second to fly.
        for (int seed = 0; seed < 10; seed++)
        {
            Random.InitState(seed);
            Fire(destroyer, bunker);
        }
        Assert.Equal(200, bunker.combatData.hp);             // every shot missed
        Assert.Empty(GameErrors.Now);
    }

    [Fact]
    public void AUnitSentAtATargetTurnsAtItsTurnSpeedAndDrivesOnceItFacesIt()
    {
        CharacterBaseBehavior scout = Unit("T00000001", 1, 0f);  // turn speed 90, range 18
        CharacterBaseBehavior heavy = Unit("T00000004", 3, 0f);
        // With the scout at the origin and the target straight along x, the scout has to turn 90
        // degrees before it faces it.
        heavy.transform.position = new Vector3(40f, 0f, 0f);   // a right angle off its nose
        scout.targetLockedOn = heavy;
        Engine.RunSeconds(5f);                                // the game has run a while
        // One frame only, at 90 degrees a second.
        Run(Engine.Step, () => scout.moveToTargetNode.run_behavior_node());
        Assert.True(Vector3.Angle(scout.transform.forward, Vector3.right) > 80f); // a frame's turn, not all of it
        // 3.5 s at 90 degrees a second allow 315 degrees, far more than the 90 needed, so the
        // scout faces the target and moves.
        Run(3.5f, () => scout.moveToTargetNode.run_behavior_node());
        Assert.True(scout.transform.position.x > 1f);          // within a degree, it drives
        bool there = false;
        // The |= keeps true once any frame's run returned true; the run starts 40 away with a
        // range of 18.
        Run(5f, () => there |= scout.moveToTargetNode.run_behavior_node());
        Assert.True(there);
    }

    [Fact]
    public void AGeneralsTurretSkipsAnEmptyPlaceInItsQueueAndFiresAtARaisedTarget()
    {
        BaseGeneral general = General(3, 0f);
        // A null entry is queued before the turret runs; one run has to drop it, leaving the queue
        // empty.
        general.targetQueue.Add(null);
        general.run_turret_behavior();
        Assert.Empty(general.targetQueue);

        CharacterBaseBehavior scout = Unit("T00000001", 1, 10f);
        // The scout is owner 1 and the general owner 3; 4 up puts the target above the turret.
        scout.transform.position = new Vector3(0f, 4f, 10f);  // up a slope, in the turret's range
        // Added to the shared list that was handed to the general at initialization.
        targets.Add(scout);
        // Seed 0 makes the turret's draws repeat the same way in every run of the test.
        Random.InitState(0);
        Run(5f, general.run_turret_behavior);
        Assert.True(scout.combatData.hp < scout.combatData.maxHp);
        Assert.Empty(GameErrors.Now);
    }

    [Fact]
    public void AVariableAttackPlaysEachPhaseOutAndStartsAgainAfterLosingItsTargetMidAttack()
    {
        CharacterBaseBehavior destroyer = Unit("T00000005", 1, 0f);
        CharacterBaseBehavior heavy = Unit("T00000004", 3, 12f);
        Animator animator = destroyer.gameObject.AddComponent<Animator>(); // a second a state
        // The Animator is added and the character animator set up for variable attacks before the
        // attack behaviour exists.
        destroyer.GetComponent<CharacterAnimator>().InitVariable();
        VariableAttackBehavior attack = destroyer.gameObject.AddComponent<VariableAttackBehavior>();
        attack.attackList = new List<VariableAttackBehavior.AttackVariable>
        {
            new VariableAttackBehavior.AttackVariable
            {
                // The attack reuses the unit's own shell and muzzle; its two phases last a second
                // each, the second marked as the firing frame.
                attackID = "SALVO", projectile = destroyer.attackNode.projectile, muzzle = destroyer.attackNode.muzzle,
                attackAnimationData = new List<VariableAttackBehavior.AttackAnimationData>
                {
                    new VariableAttackBehavior.AttackAnimationData { animationList = new AnimationClip("attackaim", 1f) },
                    new VariableAttackBehavior.AttackAnimationData { animationList = new AnimationClip("attackfire", 1f), attackFrame = true },
                },
            },
        };
        // The AttackInfo's attackID matches the entry above, with a reload speed of 1.
        attack.initialize_variable_attack_system(new List<UnitData.AttackInfo> { new UnitData.AttackInfo { attackID = "SALVO", reloadSpd = 1f } });
        destroyer.targetLockedOn = heavy;
        Run(0.5f, attack.run_variable_attack_system);
        // 0.5 s is inside the first one-second phase.
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("attackaim")); // the first phase still plays

        destroyer.targetLockedOn = null;                      // lost before the attack's end
        Run(0.1f, attack.run_variable_attack_system);
        // After 0.1 s without a target the attack is no longer active, though its phases were not
        // played out.
        Assert.False(destroyer.variableAtkActive);
        destroyer.targetLockedOn = heavy;
        Run(0.1f, attack.run_variable_attack_system);
        // With the target back, the attack is active again within 0.1 s.
        Assert.True(destroyer.variableAtkActive);
        Assert.Empty(GameErrors.Now);
    }

    /// <summary>
    /// Counts calls to initialize_node, so a test can tell how many times a behaviour was started.
    /// </summary>
    class StartCounter : BehaviorNode
    {
        public int starts;
        public override void initialize_node() => starts++;
    }

    [Fact]
    public void EachNonBlockingBehaviourIsStartedOnceItsConditionsHoldAndASearchNodeLetsTheFrameGoOn()
    {
        CharacterBaseBehavior scout = Unit("T00000001", 1, 0f);
        // One default condition, shared by both decision nodes.
        BaseCondition ready = scout.gameObject.AddComponent<BaseCondition>();
        StartCounter first = new StartCounter(), second = new StartCounter();
        scout.nonBlockingBehavior = new List<DecisionNode>
        {
            new DecisionNode { nodeConditions = new[] { ready }, behavior = first },
            new DecisionNode { nodeConditions = new[] { ready }, behavior = second },
        };
        scout.StartCoroutine(scout.update_non_blocking_behavior());
        Engine.RunSeconds(0.5f);
        // After half a second of frames each behaviour was started exactly once, not once a frame.
        Assert.Equal(1, first.starts);
        Assert.Equal(1, second.starts);

        // install_node runs on its own thread with a 10 s Join, so if it never returns on an empty
        // target queue the assertion fails instead of the test hanging; IsBackground keeps a stuck
        // thread from keeping the process alive.
        Thread install = new Thread(() => new SearchBehavior().install_node(scout)) { IsBackground = true };
        install.Start();                                      // a search node on an empty target queue
        Assert.True(install.Join(TimeSpan.FromSeconds(10)));
        // One frame after installation lets the engine run with the search node in place.
        Engine.RunFrame();
        Assert.Empty(GameErrors.Now);
    }

    // an area of world radius 4 (a sphere of radius 0.5 scaled by 8) at the origin
    static T Area<T>(string name) where T : AOEBlast
    {
        // Callers set the area's fields and call initialize_blast themselves.
        GameObject area = new GameObject(name);
        area.AddComponent<SphereCollider>();
        return area.AddComponent<T>();
    }

    [Fact]
    public void ADefenderShieldsItsCastersSideAndShieldsAUnitAgainThatLeftAndCameBack()
    {
        // Owner 1 at the origin and owner 3 at z 2, both within the radius of 4.
        CharacterBaseBehavior heavy = Unit("T00000004", 1, 0f);
        CharacterBaseBehavior enemyHeavy = Unit("T00000004", 3, 2f);
        AbilityDefender shield = Area<AbilityDefender>("Shield");
        // 30 s outlasts the test's 4 s of frames.
        shield.duration = 30f;
        shield.timeInterval = 0.5f;
        shield.percentArmorBuff = 0.5f;
        shield.initialize_blast(8f, 1, 3);                     // cast by the player: aimed at the enemy, shields the player's

        Engine.RunSeconds(1f);
        float shielded = heavy.combatData.armorAddPer;         // half its armour, renewed each half second
        Assert.True(shielded > 0f);
        // The enemy inside the same area gets nothing.
        Assert.Equal(0f, enemyHeavy.combatData.armorAddPer);
        heavy.transform.position = new Vector3(0f, 0f, 20f);
        Engine.RunSeconds(2f);
        // z 20 is outside the radius of 4; after 2 s away the bonus is 0.
        Assert.Equal(0f, heavy.combatData.armorAddPer);
        heavy.transform.position = Vector3.zero;
        Engine.RunSeconds(1f);
        // Back inside, the unit is shielded again with the same value, not twice it.
        Assert.Equal(shielded, heavy.combatData.armorAddPer);
        Assert.Empty(GameErrors.Now);
    }

    [Fact]
    public void AnEmpFreesAUnitThatLeavesItsFieldAndHoldsItAgainWhenItComesBack()
    {
        CharacterBaseBehavior scout = Unit("T00000001", 3, 0f);
        AbilityEMP emp = Area<AbilityEMP>("EMP");
        using (Engine.AssetScope())
            emp.particleEffect = new GameObject("Sparks").AddComponent<TimedObjectDestructor>().gameObject;
        emp.duration = 30f;
        emp.timeInterval = 0.2f;
        emp.targetUnitType = 3;
        emp.initialize_blast(8f, 0, 1);

        // Each wait of 0.5 s is longer than the 0.2 s interval: held at 0.5 s, free 0.5 s after
        // leaving the radius of 4, held again 0.5 s after coming back.
        Engine.RunSeconds(0.5f);
        Assert.False(scout.unit_update_ready());
        scout.transform.position = new Vector3(0f, 0f, 20f);   // pushed out while held
        Engine.RunSeconds(0.5f);
        Assert.True(scout.unit_update_ready());
        scout.transform.position = Vector3.zero;
        Engine.RunSeconds(0.5f);
        Assert.False(scout.unit_update_ready());
        Assert.Empty(GameErrors.Now);
    }

    [Fact]
    public void AnAttackBuffsAccuracyAndPenetrationCountOnceAndEndWithIt()
    {
        CharacterBaseBehavior tank = Unit("T00000004", 1, 0f);
        // Baselines read before the ability is installed.
        float accuracy = tank.combatData.accuracy;
        float penetration = tank.combatData.armorPen;
        TimeBasedAbility sight = new GameObject("Sight").AddComponent<TimeBasedAbility>();
        sight.abilityID = "SIGHT";
        sight.abilityDuration = 2f;
        sight.maxStackCount = 1;
        sight.showIndicator = false;
        AbilityEffectAttackBuff buff = sight.gameObject.AddComponent<AbilityEffectAttackBuff>();
        buff.accuracyBuff = 10;
        buff.penetrationBuff = 5;
        // install_ability ties the ability to the tank before initialize_ability starts it.
        sight.install_ability(tank);

        sight.initialize_ability();
        // Exactly one +10 and one +5, with a stack limit of 1.
        Assert.Equal(accuracy + 10, tank.combatData.accuracy);
        Assert.Equal(penetration + 5f, tank.combatData.armorPen);
        // 3 s of frames pass the 2 s duration, after which both stats are back at their baselines.
        Engine.RunSeconds(3f);
        Assert.Equal(accuracy, tank.combatData.accuracy);
        Assert.Equal(penetration, tank.combatData.armorPen);
    }

    [Fact]
    public void TheGeneralsBarShowsTheBuffItGets()
    {
        BaseGeneral general = General(1, 0f);
        // The info bar is instantiated from BattleContent.GeneralInfo, bound to the general with a
        // null second argument, then given a frame.
        GeneralCombatInfo bar = Object.Instantiate(BattleContent.GeneralInfo).GetComponent<GeneralCombatInfo>();
        bar.initialize_general_info_display(general, null);
        Engine.RunFrame();

        // A one-stack damage modifier of 5 for 3 s.
        general.GetComponent<DamageCalculator>().apply_stat_modifier(new PassiveAbility.StatModData
        {
            abilityID = "WARCRY", abilityDuration = 3f, stackCount = 1,
            statList = new List<PassiveAbility.StatModifier>
            {
                new PassiveAbility.StatModifier { statIdentifier = PassiveAbility.StatIdentifier.DAMAGE, int32StatVal = 5 },
            },
        });
        // The bar is read only after a frame has run.
        Engine.RunFrame();
        Assert.True(bar.buffText[1].gameObject.activeSelf);    // "Attack"
    }

    [Fact]
    public void ADropPodsZoneLiesOnTheBattleMap()
    {
        GameObject map = new GameObject("Map");
        // An off-centre map position, so the check cannot pass by both sitting at the origin.
        map.transform.position = new Vector3(5f, 0f, -40f);
        // The static field is set to the map's CombatBaseScript; Dispose clears it after the test.
        CombatInitializer.combatScript = map.AddComponent<CombatBaseScript>();
        UnitDropPod pod = new GameObject("DropPodUnit").AddComponent<UnitDropPod>();
        pod.dropZonePrefab = new GameObject("DropZone");

        pod.display_drop_zone();
        // The zone is the map's first child and sits at the map's position.
        Assert.Equal(map.transform.position, map.transform.GetChild(0).position);
    }
}
