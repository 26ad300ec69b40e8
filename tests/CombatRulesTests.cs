// Issue 8: the rules the battles rest on, on the host's own units and generals (Content's unit models with their
// battle parts, BattleContent's generals and shell), set up as BasePlayerLogic deploys them (UnitData.get_unit_skin,
// set_combat_data, initialize_unit) and hit as BasicAttack fires (the unit's shell from its muzzle), the engine
// stand-in running frames. Where chance decides (DamageCalculator: Range(0,100) to hit, then Range(0f,100f) to crit),
// Random is seeded.
using System;
using System.Collections.Generic;
using ArmorBlitz.Host;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class CombatRulesTests : IDisposable
{
    readonly BasePlayerLogic player, enemy;
    readonly List<CharacterBaseBehavior> targets = new List<CharacterBaseBehavior>();

    public CombatRulesTests()
    {
        Engine.Reset();
        Content.Register();
        BattleContent.Register();
        new GameObject("AssetBundleLoadManager").AddComponent<AssetBundleLoadManager>();
        player = new GameObject("Player").AddComponent<PlayerLogic>();
        enemy = new GameObject("Enemy").AddComponent<SimpleAILogic>();
        Engine.RunFrame();
    }

    public void Dispose() => Engine.Reset();

    // a deck's unit on the field (T00000001 Scout Car, T00000004 Heavy Tank with armour 26, T00000005 Tank Destroyer, damage 58)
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

    // the shooter's shell from its muzzle at the target, with Random seeded so that the shot hits (or misses) and crits (or not)
    static int Shoot(CharacterBaseBehavior shooter, CharacterBaseBehavior target, bool hit = true, bool crit = false)
    {
        float toHit = shooter.combatData.accuracy - target.combatData.evasion;
        int seed = 0;
        for (; ; seed++)
        {
            Random.InitState(seed);
            if ((Random.Range(0, 100) < toHit) == hit && (Random.Range(0f, 100f) < shooter.combatData.critRate) == crit)
                break;
        }
        Random.InitState(seed);
        int hp = target.combatData.hp;
        GameObject muzzle = shooter.attackNode.muzzle;
        Object.Instantiate(shooter.attackNode.projectile, muzzle.transform.position, muzzle.transform.rotation)
            .GetComponent<BaseWarhead>().initialize_projectile(target, shooter, 1f);
        Engine.RunSeconds(1f);
        return hp - target.combatData.hp;
    }

    [Fact]
    public void ArmourTakesItsShareOfAShotAndPenetrationTakesArmourAway()
    {
        CharacterBaseBehavior destroyer = Unit("T00000005", 1, 0f);
        CharacterBaseBehavior heavy = Unit("T00000004", 3, 12f);
        Assert.Equal(52, Shoot(destroyer, heavy));          // 58 less 9.4 % (armour 26)
        destroyer.combatData.armorPen = 5f;
        Assert.Equal(55, Shoot(destroyer, heavy));          // 4.4 % left
        destroyer.combatData.armorPen = 30f;
        Assert.Equal(58, Shoot(destroyer, heavy));          // no armour left, and no more than the shot's damage
        Assert.Equal(0, Shoot(destroyer, heavy, hit: false)); // a miss (accuracy 80 less evasion 5) does nothing
        Assert.False(heavy.critActive);
        Assert.Empty(GameErrors.Now);
    }

    [Fact]
    public void ACriticalHitAddsTheShootersCritDamage()
    {
        CharacterBaseBehavior destroyer = Unit("T00000005", 1, 0f);
        CharacterBaseBehavior heavy = Unit("T00000004", 3, 12f);
        Assert.Equal(78, Shoot(destroyer, heavy, crit: true)); // 52 and half again (critHit 50)
        Assert.True(heavy.critActive);
    }

    [Fact]
    public void AStunBlastHoldsTheUnitsItHitsButNotTheGeneralUntilItsTimeIsUp()
    {
        CharacterBaseBehavior scout = Unit("T00000001", 3, 1.5f);
        BaseGeneral general = Object.Instantiate(Content.Generals[0].generalObject).GetComponent<BaseGeneral>();
        general.set_general_stats(Content.Generals[0], 1);
        general.playerOwner = 3;
        general.transform.position = new Vector3(0f, 0f, -2f);
        general.initialize_unit(null, targets, enemy, player);
        int scoutHp = scout.combatData.hp, generalHp = general.combatData.hp;

        GameObject stun;
        using (Engine.AssetScope())
            stun = new GameObject("Stunned").AddComponent<StunEffect>().gameObject;
        GameObject blastObj = new GameObject("StunBlast");
        blastObj.AddComponent<SphereCollider>();
        AOEStun blast = blastObj.AddComponent<AOEStun>();
        blast.duration = 0.3f;
        blast.stunDuration = 2f;
        blast.stunEffect = stun;
        blast.initialize_blast(8f, 40, 3);                    // world radius 4

        Engine.RunSeconds(0.5f);
        Assert.True(scout.combatData.hp < scoutHp);
        Assert.True(general.combatData.hp < generalHp);
        Assert.False(scout.unit_update_ready());              // CombatBaseScript skips its update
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
        PassiveAbility.StatModData shred = new PassiveAbility.StatModData
        {
            abilityName = "Shred", abilityID = "SHRED", abilityDuration = 4f, stackCount = 0,
            statList = new List<PassiveAbility.StatModifier>
            {
                new PassiveAbility.StatModifier { statIdentifier = PassiveAbility.StatIdentifier.ARMOR, floatStatVal = -5f },
            },
        };
        DamageCalculator calculator = heavy.GetComponent<DamageCalculator>();
        calculator.apply_stat_modifier(shred);                // as a warhead's statModificationData lands
        Engine.RunSeconds(3f);
        calculator.apply_stat_modifier(shred);
        Assert.Equal(-5f, heavy.combatData.armorAddPer);      // once, its time renewed
        Engine.RunSeconds(2f);
        Assert.Equal(-5f, heavy.combatData.armorAddPer);      // past the first end
        Engine.RunSeconds(3f);
        Assert.Equal(0f, heavy.combatData.armorAddPer);
        Assert.Empty(GameErrors.Now);
    }
}
