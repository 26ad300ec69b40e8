// Issue 8 (engine stand-in physics): shots and blasts hit units through OnCollisionEnter, with the game's own
// warhead, propulsion, blast and damage classes on objects built in code and the engine stand-in running frames.
using System;
using UnityEngine;
using Xunit;

/// <summary>
/// The engine is reset both before and after each test, so objects built by one test never meet
/// another test's in the physics.
/// </summary>
public class PhysicsTests : IDisposable
{
    public PhysicsTests() { Engine.Reset(); }
    public void Dispose() { Engine.Reset(); }

    /// <summary>
    /// Builds a unit with 100 hp, 30 damage and full accuracy on the given side, together with the
    /// components the combat classes look up on it.
    /// </summary>
    static CharacterBaseBehavior Unit(string name, Vector3 position, int owner)
    {
        GameObject go = new GameObject(name);
        go.transform.position = position;
        go.AddComponent<CharacterController>();
        go.AddComponent<Animation>();
        CharacterBaseBehavior unit = go.AddComponent<CharacterBaseBehavior>();
        go.AddComponent<DamageCalculator>();
        unit.playerOwner = owner;
        unit.combatData = new UnitData.TankCombatData { hp = 100, maxHp = 100, damage = 30, accuracy = 100 };
        return unit;
    }

    [Fact]
    public void ShotFliesIntoItsTargetPastABystanderAndDamagesOnlyTheTarget()
    {
        CharacterBaseBehavior shooter = Unit("Shooter", Vector3.zero, 1);
        // The bystander is on the target's side and sits on the shot's path, so only the targeting
        // can tell them apart.
        CharacterBaseBehavior bystander = Unit("Bystander", new Vector3(0f, 0f, 5f), 3);
        CharacterBaseBehavior target = Unit("Target", new Vector3(0f, 0f, 10f), 3);
        GameObject hitEffect;
        using (Engine.AssetScope()) hitEffect = new GameObject("HitEffect");

        GameObject shot = new GameObject("Shot");
        // Starting at z = 1.5 and flying at 20, the shot covers the 8.5 to the target in about
        // 0.43 s, well within the second that the engine runs.
        shot.transform.position = new Vector3(0f, 0f, 1.5f);
        shot.AddComponent<SphereCollider>().radius = 0.2f;
        shot.AddComponent<BasePropulsion>().projectileSpeed = 20f;
        BaseWarhead warhead = shot.AddComponent<BaseWarhead>();
        warhead.hitEffect = hitEffect;
        warhead.initialize_projectile(target, shooter, 1f);

        Engine.RunSeconds(1f);

        Assert.True(shot == null);                          // destroyed on hitting its target
        Assert.Equal(100, bystander.combatData.hp);         // flown through, not its target
        Assert.Equal(71, target.combatData.hp);             // 30 damage less the bare armour (about 0.4 %)
        Assert.Equal(100, shooter.combatData.hp);
    }

    [Fact]
    public void BlastDamagesEnemiesInItsRadiusOnce()
    {
        CharacterBaseBehavior nearEnemy = Unit("NearEnemy", new Vector3(1.5f, 0f, 0f), 3);
        // The friend is as close as the near enemy, so only its side keeps it from being hit; the
        // far enemy at 6 lies outside the radius of 2.
        CharacterBaseBehavior friend = Unit("Friend", new Vector3(-1.5f, 0f, 0f), 1);
        CharacterBaseBehavior farEnemy = Unit("FarEnemy", new Vector3(6f, 0f, 0f), 3);

        GameObject blastObj = new GameObject("Blast");
        blastObj.AddComponent<SphereCollider>();             // radius 0.5, scaled by the blast radius
        AOEBlast blast = blastObj.AddComponent<AOEBlast>();
        blast.duration = 0.5f;
        blast.initialize_blast(4f, 50, 3);                   // world radius 2

        Engine.RunSeconds(1f);

        Assert.True(blastObj == null);                       // gone after its duration
        // 50 damage taken once leaves 51 instead of 50, the same one-point loss as the shot test.
        Assert.Equal(51, nearEnemy.combatData.hp);           // hit once, not every frame
        Assert.Equal(100, friend.combatData.hp);
        Assert.Equal(100, farEnemy.combatData.hp);
    }

    [Fact]
    public void AShellWithNoTargetFliesThroughWhatItMeets()
    {
        // The bystander stands 2 ahead on the shell's path.
        CharacterBaseBehavior bystander = Unit("Bystander", new Vector3(0f, 0f, 2f), 3);
        GameObject shot = new GameObject("Shot");
        shot.AddComponent<SphereCollider>().radius = 0.2f;
        DamageModel shell = shot.AddComponent<DamageModel>();
        shell.projectileVelocity = 20f;
        shell.initialize_projectile(null, new UnitData.TankCombatData { damage = 30, accuracy = 100 });

        // At 20 per second, half a second carries the shell 10 along, well past the bystander.
        Engine.RunSeconds(0.5f);

        Assert.Equal(100, bystander.combatData.hp);
        // A shell with no target must pass through without throwing or logging an error.
        Assert.Empty(GameErrors.Now);
    }
}
