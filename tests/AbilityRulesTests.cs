// Issue 21: the rules of the abilities and their areas (defender shield, EMP, attack buff), the general's buff texts
// and the drop zone, on the host's own units and generals set up as BasePlayerLogic deploys them (as CombatRulesTests
// does), the engine stand-in running frames.
using System;
using System.Collections.Generic;
using ArmorBlitz.Host;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class AbilityRulesTests : IDisposable
{
    readonly BasePlayerLogic player, enemy;
    readonly List<CharacterBaseBehavior> targets = new List<CharacterBaseBehavior>();

    public AbilityRulesTests()
    {
        Engine.Reset();
        Content.Register();
        BattleContent.Register();
        new GameObject("AssetBundleLoadManager").AddComponent<AssetBundleLoadManager>();
        player = new GameObject("Player").AddComponent<PlayerLogic>();
        enemy = new GameObject("Enemy").AddComponent<SimpleAILogic>();
        Engine.RunFrame();
    }

    public void Dispose()
    {
        CombatInitializer.combatScript = null;
        Engine.Reset();
    }

    // a deck's unit on the field (T00000001 Scout Car, T00000004 Heavy Tank with armour 26)
    CharacterBaseBehavior Unit(string id, int owner, float z)
    {
        UnitData data = Content.Units.Find(u => u.name == id);
        CharacterBaseBehavior unit = Object.Instantiate(data.get_unit_skin(1)).GetComponent<CharacterBaseBehavior>();
        unit.enabled = false;
        unit.set_combat_data(data, 1);
        unit.playerOwner = owner;
        unit.transform.position = new Vector3(0f, 0f, z);
        unit.initialize_unit(null, targets, owner == 1 ? player : enemy, owner == 1 ? enemy : player);
        return unit;
    }

    // an area of world radius 4 (a sphere of radius 0.5 scaled by 8) at the origin
    static T Area<T>(string name) where T : AOEBlast
    {
        GameObject area = new GameObject(name);
        area.AddComponent<SphereCollider>();
        return area.AddComponent<T>();
    }

    [Fact]
    public void ADefenderShieldsItsCastersSideAndShieldsAUnitAgainThatLeftAndCameBack()
    {
        CharacterBaseBehavior heavy = Unit("T00000004", 1, 0f);
        CharacterBaseBehavior enemyHeavy = Unit("T00000004", 3, 2f);
        AbilityDefender shield = Area<AbilityDefender>("Shield");
        shield.duration = 30f;
        shield.timeInterval = 0.5f;
        shield.percentArmorBuff = 0.5f;
        shield.initialize_blast(8f, 1, 3);                     // cast by the player: aimed at the enemy, shields the player's

        Engine.RunSeconds(1f);
        float shielded = heavy.combatData.armorAddPer;         // half its armour, renewed each half second
        Assert.True(shielded > 0f);
        Assert.Equal(0f, enemyHeavy.combatData.armorAddPer);
        heavy.transform.position = new Vector3(0f, 0f, 20f);
        Engine.RunSeconds(2f);
        Assert.Equal(0f, heavy.combatData.armorAddPer);
        heavy.transform.position = Vector3.zero;
        Engine.RunSeconds(1f);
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
        sight.install_ability(tank);

        sight.initialize_ability();
        Assert.Equal(accuracy + 10, tank.combatData.accuracy);
        Assert.Equal(penetration + 5f, tank.combatData.armorPen);
        Engine.RunSeconds(3f);
        Assert.Equal(accuracy, tank.combatData.accuracy);
        Assert.Equal(penetration, tank.combatData.armorPen);
    }

    [Fact]
    public void TheGeneralsBarShowsTheBuffItGets()
    {
        BaseGeneral general = Object.Instantiate(Content.Generals[0].generalObject).GetComponent<BaseGeneral>();
        general.set_general_stats(Content.Generals[0], 1);
        general.playerOwner = 1;
        general.initialize_unit(null, targets, player, enemy);
        GeneralCombatInfo bar = Object.Instantiate(BattleContent.GeneralInfo).GetComponent<GeneralCombatInfo>();
        bar.initialize_general_info_display(general, null);
        Engine.RunFrame();

        general.GetComponent<DamageCalculator>().apply_stat_modifier(new PassiveAbility.StatModData
        {
            abilityID = "WARCRY", abilityDuration = 3f, stackCount = 1,
            statList = new List<PassiveAbility.StatModifier>
            {
                new PassiveAbility.StatModifier { statIdentifier = PassiveAbility.StatIdentifier.DAMAGE, int32StatVal = 5 },
            },
        });
        Engine.RunFrame();
        Assert.True(bar.buffText[1].gameObject.activeSelf);    // "Attack"
    }

    [Fact]
    public void ADropPodsZoneLiesOnTheBattleMap()
    {
        GameObject map = new GameObject("Map");
        map.transform.position = new Vector3(5f, 0f, -40f);
        CombatInitializer.combatScript = map.AddComponent<CombatBaseScript>();
        UnitDropPod pod = new GameObject("DropPodUnit").AddComponent<UnitDropPod>();
        pod.dropZonePrefab = new GameObject("DropZone");

        pod.display_drop_zone();
        Assert.Equal(map.transform.position, map.transform.GetChild(0).position);
    }
}
