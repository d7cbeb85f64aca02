/*
 * These combat tests build bodies, projectiles and enemies with GameTest's helpers inside
 * Engine.Build, advance time with Run, then check health, positions, tags and animator trigger
 * counts. Body starts every body at 100 health, so each expected health is 100 less the damage
 * fields set here. Shoot fires a prefab directly in place of a weapon. Creature wires up the
 * player and PlayerManager for the tests that take over an enemy's body.
 */
using System;
using System.Linq;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

public class CombatTests : GameTest
{
    Component Shoot(Component prefab, Vector3 from, Vector3 direction, string side)
    {
        // Shoot clones the prefab and drives it through dynamic, so one helper serves every bullet
        // class. A class lacking SetSpeed or a settable Tag throws at run time.
        var shot = UnityEngine.Object.Instantiate(prefab, from, Quaternion.identity);
        ((dynamic)shot).SetSpeed(direction);
        ((dynamic)shot).Tag = side;
        return shot;
    }

    /// <summary>The creature at the origin with its controller, manager and camera, as the arena has them.</summary>
    static Player Creature()
    {
        // Euler(90, 0, 0) points the camera straight down from 20 units up, so screen right runs
        // along +x, which the last test's mouse aim relies on.
        var cam = Obj("Main Camera", new Vector3(0, 20, 0), tag: "MainCamera");
        cam.transform.rotation = Quaternion.Euler(90, 0, 0);
        Add<Camera>(cam);
        var cm = Add<CinemachineCamera>(Obj("CM"));
        var go = Obj("Player", Vector3.zero, tag: "Player");
        Add<Rigidbody>(go);
        Add<SphereCollider>(go, ("isTrigger", true), ("center", new Vector3(0, 0.5f, 0)));
        var creature = Add<Player>(go, ("_speed", 5f));
        var controller = Add<PlayerController>(Obj("PlayerController"), ("body", creature));
        Add<PlayerManager>(Obj("PlayerManager"), ("initialPlayer", go), ("playerController", controller), ("cmcamera", cm));
        return creature;
    }

    [Theory]
    [InlineData(typeof(Bullet))]
    [InlineData(typeof(Bullet_Doña))]
    [InlineData(typeof(Bullet_RaldeRio))]
    public void Bullets_FlyPastTheirOwnSideAndDamageTheFirstOtherBody(Type kind)
    {
        Component prefab = null;
        EntityBase friend = null, foe = null, behind = null;
        Engine.Build(() =>
        {
            // Plain Bullet gets no _time field. The others get 5 s, so none expires within the 1 s
            // run.
            var fields = kind == typeof(Bullet) ? new (string, object)[] { ("_speed", 10f), ("_damage", 7f) }
                                                 : new (string, object)[] { ("_speed", 10f), ("_damage", 7f), ("_time", 5f) };
            prefab = Projectile(kind, fields);
            friend = Body("Enemy", new Vector3(2, 0, 0));
            foe = Body("Player", new Vector3(4, 0, 0));
            behind = Body("Player", new Vector3(6, 0, 0));
        });
        // The shot carries the Enemy side, the same tag as friend at x 2, so it must pass friend
        // and stop at foe at x 4.
        var shot = Shoot(prefab, Vector3.zero, Vector3.right, "Enemy");

        // At speed 10, 0.2 s carries the shot about 2 units, past the 1.5 check. It meets foe at x
        // 4 after 0.4 s and is gone before reaching behind at x 6.
        Run(0.2f);
        Assert.True(shot.transform.position.x > 1.5f);
        Run(0.8f);

        Assert.Equal(100f, friend.Health);
        Assert.Equal(93f, foe.Health);
        Assert.Equal(100f, behind.Health);
        // A destroyed component compares equal to null through UnityEngine.Object's equality,
        // which is how these tests check that something is gone.
        Assert.True(shot == null);
    }

    /// <summary>
    /// Expected lifetimes: Bullet, given no _time, lasts 10.5 s. Bullet_Doña lasts 2 s from its
    /// _time of 2, and Bullet_RaldeRio 2.5 s from the same _time.
    /// </summary>
    [Theory]
    [InlineData(typeof(Bullet), 10.5f)]
    [InlineData(typeof(Bullet_Doña), 2f)]
    [InlineData(typeof(Bullet_RaldeRio), 2.5f)]
    public void Bullets_ThatHitNothingGoAfterTheirTime(Type kind, float lifetime)
    {
        Component prefab = null;
        Engine.Build(() =>
        {
            var fields = kind == typeof(Bullet) ? new (string, object)[] { ("_speed", 1f) } : new (string, object)[] { ("_speed", 1f), ("_time", 2f) };
            prefab = Projectile(kind, fields);
        });
        var shot = Shoot(prefab, Vector3.zero, Vector3.right, "Enemy");

        // At speed 1 with no bodies about, only the timer can remove the shot. The two checks
        // straddle the lifetime by 0.1 s on each side.
        Run(lifetime - 0.1f);
        Assert.True(shot != null);
        Run(0.2f);
        Assert.True(shot == null);
    }

    [Fact]
    public void LucreSpecialBullet_LeavesAnAcidPuddleThatGoesAfterItsTime()
    {
        Lucre_Special_Bullet prefab = null;
        EntityBase foe = null;
        Engine.Build(() =>
        {
            // The puddle template sits under the inactive prefabs object, so All<Acido> counts
            // only the copies the bullet leaves.
            var acido = Add<Acido>(Obj("Charco", Vector3.zero, prefabs.transform), ("_time", 3f));
            prefab = Projectile<Lucre_Special_Bullet>(("_speed", 10f), ("_damage", 20f), ("CharcoPrefab", acido));
            foe = Body("Player", new Vector3(3, 0, 0));
        });
        Shoot(prefab, Vector3.zero, Vector3.right, "Enemy");

        Run(1f);
        // Damage 20 takes foe, at x 3, from 100 to 80. The one puddle is expected beyond it,
        // between x 4 and 8, and gone after its _time of 3 s.
        Assert.Equal(80f, foe.Health);
        var puddle = Assert.Single(All<Acido>());
        Assert.InRange(puddle.transform.position.x, 4f, 8f);
        Run(3f);
        Assert.Empty(All<Acido>());

        // A scene change while one flies leaves no puddle behind.
        Shoot(prefab, Vector3.zero, -Vector3.right, "Enemy");
        Run(0.1f);
        UnityEngine.SceneManagement.SceneManager.LoadScene("Menu");
        Run(0.1f);
        Assert.Empty(All<Acido>());
    }

    [Fact]
    public void Weapon_FiresABulletTaggedAfterItsOwner()
    {
        Weapon weapon = null;
        Engine.Build(() =>
        {
            var bullet = Projectile<Bullet>(("_speed", 10f));
            var owner = Body("Player", Vector3.zero);
            weapon = Add<Weapon>(Obj("Weapon", new Vector3(0, 1, 0), owner.transform), ("bulletPrefab", bullet));
        });
        weapon.Shoot(new Vector2(1, 0));
        Run(0.1f);

        var shot = Assert.Single(All<Bullet>());
        // This reads the GameObject tag, while the other tests read the bullet's own Tag member.
        Assert.Equal("Player", shot.tag);
        Assert.True(shot.transform.position.x > 0.5f);
    }

    [Fact]
    public void DonHugo_ChasesThenOpensWithItsSpecialPushingEnemiesAway_ThenAttacks()
    {
        DonHugo hugo = null;
        GameObject victim = null;
        Engine.Build(() =>
        {
            Body("Player", Vector3.zero);
            // Hugo starts 10 units from the player. Its Special trigger's clip calls AnimSpecial,
            // as an animation event would.
            hugo = Enemy<DonHugo>(new Vector3(10, 0, 0), new[] { ("Special", "AnimSpecial") }, ("AttackDistance", 1.5f), ("_specialCooldown", 3f));
            var rango = Obj("RangoSpecial", Vector3.zero, hugo.transform);
            Add<SphereCollider>(rango, ("isTrigger", true), ("radius", 3f));
            Add<WeaponKnockback3D>(rango, ("owner", hugo.transform));
            Engine.Set(hugo, "RangoSpecial", rango);
            // Once hugo reaches the player, the victim lies inside the 3-unit trigger, whose
            // knockback the test expects to push it past z 4.
            victim = Obj("Victim", new Vector3(1.5f, 0, 2f), tag: "Enemy");
            Add<Rigidbody>(victim);
            Add<BoxCollider>(victim);
        });
        var animator = hugo.GetComponent<Animator>();

        Run(4f);
        // Hugo should stop just inside AttackDistance 1.5 after one special and one or two
        // attacks. With _specialCooldown 3, six more seconds allow a second special.
        Assert.InRange(hugo.transform.position.x, 1.3f, 1.5f);
        Assert.Equal(1, animator.TriggerCount("Special"));
        Assert.InRange(animator.TriggerCount("Attack"), 1, 2);
        Assert.True(victim.transform.position.z > 4f);

        Run(6f);
        Assert.Equal(2, animator.TriggerCount("Special"));
    }

    [Fact]
    public void Enemies_DoNotStopToAttackWithoutLineOfSight()
    {
        DonHugo hugo = null;
        Engine.Build(() =>
        {
            Body("Player", Vector3.zero);
            Add<BoxCollider>(Obj("Muro", new Vector3(1.5f, 1, 0), layer: ObstacleLayer), ("size", new Vector3(1, 2, 4)));
            hugo = Enemy<DonHugo>(new Vector3(10, 0, 0), new (string, string)[0], ("AttackDistance", 5f));
        });

        // At the agent's speed of 3, 2.2 s takes hugo from x 10 to about 3.4. That is inside
        // AttackDistance 5, where it would otherwise stop at x 5, because the wall at x 1.5 blocks
        // its view.
        Run(2.2f);

        Assert.InRange(hugo.transform.position.x, 2.5f, 4f);
        Assert.Equal(0, hugo.GetComponent<Animator>().TriggerCount("Special"));
    }

    [Fact]
    public void DonaLucre_FiresItsSpecialProjectileThenBulletsAtThePlayer()
    {
        Engine.Build(() =>
        {
            Body("Player", Vector3.zero);
            // Lucre starts 6 units out with AttackDistance 8, so it is in range from the first
            // frame. An x velocity below -9 at speed 10 shows a shot aimed straight at the origin.
            var lucre = Enemy<DonaLucre>(new Vector3(6, 0, 0), new[] { ("Attack", "ShootAttack"), ("Special", "ShootSpecial") },
                ("AttackDistance", 8f), ("_attackCooldown", 0.3f),
                ("bulletPrefab", Projectile<Bullet_Doña>(("_speed", 10f), ("_time", 5f))),
                ("specialPrefab", Projectile<Lucre_Special_Bullet>(("_speed", 10f))));
            Engine.Set(lucre, "bulletSpawn", Spawn(lucre));
        });

        Run(0.5f);

        var special = Assert.Single(All<Lucre_Special_Bullet>());
        Assert.True(special.GetComponent<Rigidbody>().linearVelocity.x < -9f);
        var bullets = All<Bullet_Doña>();
        Assert.NotEmpty(bullets);
        Assert.All(bullets, b => Assert.Equal("Enemy", b.Tag));
        Assert.All(bullets, b => Assert.True(b.GetComponent<Rigidbody>().linearVelocity.x < -9f));
    }

    [Fact]
    public void EnemyAlpha_DashesAtThePlayerTakingNoDamage_ThenShoots()
    {
        EnemyAlpha alpha = null;
        Engine.Build(() =>
        {
            Body("Player", Vector3.zero);
            alpha = Enemy<EnemyAlpha>(new Vector3(6, 0, 0), new[] { ("Attack", "Shoot") },
                ("_speed", 3f), ("AttackDistance", 7f), ("RollTime", 1f), ("bulletPrefab", Projectile<Bullet>(("_speed", 10f))));
            Engine.Set(alpha, "bulletSpawn", Spawn(alpha));
        });

        Run(0.1f);
        // At _speed 3 the enemy could cover only 0.3 units in 0.1 s, so being past x 4.5 shows a
        // faster dash. Damage during the dash is expected to be ignored, but afterwards the same
        // 10 leaves 90.
        Assert.True(alpha.transform.position.x < 4.5f);
        alpha.GetDamage(10f);
        Assert.Equal(100f, alpha.Health);

        Run(2f);
        Assert.True(alpha.transform.position.x < 0.3f);
        Assert.NotEmpty(All<Bullet>());
        alpha.GetDamage(10f);
        Assert.Equal(90f, alpha.Health);
    }

    [Fact]
    public void EnemyAlpha_TakenInTheMiddleOfItsDash_TakesDamageAgain()
    {
        Component bala = null;
        EnemyAlpha alpha = null;
        Engine.Build(() =>
        {
            Creature();
            bala = Projectile<Bullet>(("_speed", 10f), ("_damage", 10f));
            alpha = Enemy<EnemyAlpha>(new Vector3(6, 0, 0), new[] { ("Attack", "Shoot") },
                ("_speed", 3f), ("AttackDistance", 7f), ("RollTime", 1f), ("bulletPrefab", bala));
        });

        // With Creature present, the test expects the player to have taken over alpha within 0.4
        // s, mid-dash.
        Run(0.4f);
        Assert.Same(alpha.gameObject, PlayerManager.Instance.CurrentPlayer);
        // From 3 units away at speed 10, the Enemy-side bullet lands within the 0.5 s run. A
        // health of 90 means the dash no longer shields the taken body.
        Shoot(bala, alpha.transform.position + new Vector3(3, 0, 0), -Vector3.right, "Enemy");
        Run(0.5f);
        Assert.Equal(90f, alpha.Health);
    }

    [Fact]
    public void RaldeRio_ChasesAndShootsAtThePlayerOncePerCooldown()
    {
        RaldeRio rio = null;
        Engine.Build(() =>
        {
            Body("Player", Vector3.zero);
            rio = Enemy<RaldeRio>(new Vector3(12, 0, 0), new[] { ("Attack", "Shoot") }, ("AttackDistance", 4f), ("_attackCooldown", 1f),
                ("bulletPrefab", Projectile<Bullet_RaldeRio>(("_speed", 10f), ("_time", 5f))));
            Engine.Set(rio, "bulletSpawn", Spawn(rio));
        });

        // At the agent's speed of 3, 2 s brings rio to about x 6, still out of range, so there is
        // no shot yet.
        Run(2f);
        Assert.InRange(rio.transform.position.x, 5f, 7f);
        Assert.Empty(All<Bullet_RaldeRio>());

        // Rio reaches x 4 about 2.7 s in and stops, leaving some 1.3 s of firing at a 1 s
        // cooldown: one or two bullets.
        Run(2f);
        Assert.InRange(rio.transform.position.x, 3.9f, 4f);
        var bullets = All<Bullet_RaldeRio>();
        Assert.InRange(bullets.Count, 1, 2);
        Assert.All(bullets, b => Assert.Equal("Enemy", b.Tag));
        Assert.All(bullets, b => Assert.True(b.GetComponent<Rigidbody>().linearVelocity.x < -9f));
    }

    [Fact]
    public void TakingABody_DrivesIt_OthersTurnOnIt_AndItsDeathBringsTheCreatureBackHealed()
    {
        Player creature = null;
        RaldeRio body = null, other = null;
        Engine.Build(() =>
        {
            creature = Creature();
            var bullet = Projectile<Bullet_RaldeRio>(("_speed", 10f), ("_time", 5f));
            body = Enemy<RaldeRio>(new Vector3(2, 0, 0), new[] { ("Attack", "Shoot") }, ("AttackDistance", 0.1f), ("_speed", 5f), ("bulletPrefab", bullet));
            Engine.Set(body, "bulletSpawn", Spawn(body));
            other = Enemy<RaldeRio>(new Vector3(-10, 0, 0), new (string, string)[0], ("AttackDistance", 0.1f));
        });
        // The creature takes 30 damage first, so the 100 asserted at the end shows it came back
        // healed.
        creature.GetDamage(30f);

        // At _speed 5, holding D for 0.5 s covers 2.5 units toward +x, past the body at x 2. The
        // test expects that contact to take the body over.
        Engine.Key(Key.D, true);
        Run(0.5f);
        Engine.Key(Key.D, false);
        Assert.False(creature.gameObject.activeSelf);
        Assert.Equal("Player", body.tag);
        Assert.Same(body.gameObject, PlayerManager.Instance.CurrentPlayer);

        // Driving the body with W for 1 s at its _speed 5 should carry it about 5 units along z.
        Engine.Key(Key.W, true);
        Run(1f);
        Engine.Key(Key.W, false);
        Assert.InRange(body.transform.position.z, 4f, 6f);
        Run(1f);
        // The other enemy, 10 units behind with AttackDistance 0.1, is expected to follow the
        // taken body along z.
        Assert.True(other.transform.position.z > 0.5f);

        // Through the downward camera, the pointer is expected to aim the click's shot toward +x.
        // The shot now carries the Player side.
        Engine.MouseMove(1460, 540);
        Engine.Click(true);
        Run(0.1f);
        var shot = Assert.Single(All<Bullet_RaldeRio>());
        Assert.Equal("Player", shot.Tag);
        Assert.True(shot.GetComponent<Rigidbody>().linearVelocity.x > 5f);

        var where = body.transform.position;
        // After the body dies, the creature is expected within 0.2 units of where it stood, healed
        // and driven again.
        body.GetDamage(1000f);
        Run(0.1f);
        Assert.True(body == null);
        Assert.True(creature.gameObject.activeSelf);
        Assert.True(Vector3.Distance(where, creature.transform.position) < 0.2f);
        Assert.Equal(100f, creature.Health);
        Assert.Same(creature.gameObject, PlayerManager.Instance.CurrentPlayer);
    }
}
