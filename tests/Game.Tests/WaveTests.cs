/*
 * Tests for WaveManager's countdown, spawn placement, wave growth, enemy cap and enemy-type
 * unlocking. Each test builds a scene with the Waves helper, sets manager fields, advances time
 * with Run, then checks the manager's public state.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

public class WaveTests : GameTest
{
    /// <summary>
    /// Builds a top-down camera, 50×10×50 trigger bounds, a WaveManager with the given field values
    /// plus a countdown text, `types` enemy prefabs named T0, T1 and so on, and three spawn points.
    /// </summary>
    WaveManager Waves(int types, params (string, object)[] fields)
    {
        WaveManager waves = null;
        Engine.Build(() =>
        {
            var cam = Obj("Main Camera", new Vector3(0, 20, 0), tag: "MainCamera");
            cam.transform.rotation = Quaternion.Euler(90, 0, 0);
            Add<Camera>(cam);
            // The bounds reach ±25 on x and z, so the spawn point at (40,0,40) is outside them.
            Add<BoxCollider>(Obj("Limites", Vector3.zero, tag: "limites"), ("isTrigger", true), ("size", new Vector3(50, 10, 50)));
            waves = Add<WaveManager>(Obj("WaveManager"), fields.Append(("countdownText", Add<TextMeshProUGUI>(Obj("Countdown")))).ToArray());
            for (int i = 0; i < types; i++)
            {
                var prefab = Body("Enemy", Vector3.zero).gameObject;
                // Spawned copies get Unity's "(Clone)" suffix, so T0 spawns as "T0(Clone)", which
                // the type-unlock test compares against.
                prefab.name = "T" + i;
                prefab.transform.SetParent(prefabs.transform);
                waves.enemyTypes.Add(new WaveManager.EnemyType { id = prefab.name, prefab = prefab });
            }
            // In view, and past the bounds: never used.
            foreach (var p in new[] { new Vector3(20, 0, 20), Vector3.zero, new Vector3(40, 0, 40) })
                waves.spawnPoints.Add(Add<SpawnPoint>(Obj("SpawnPoint", p)));
        });
        return waves;
    }

    [Fact]
    public void Waves_CountDown_SpawnOutOfViewInsideTheBounds_AndGrowWhenAllAreDead()
    {
        // With these values, wave 1 has 2 enemies and wave 2 has 3.
        var waves = Waves(1, ("baseEnemies", 2), ("enemiesPerWave", 1));

        Run(0.1f);
        Assert.Equal("3", waves.countdownText.text);
        Run(3.5f);
        Assert.False(waves.countdownText.gameObject.activeSelf);
        Assert.Equal(2, waves.aliveEnemies.Count);
        Assert.All(waves.aliveEnemies, e => Assert.Equal(new Vector3(20, 0, 20), e.transform.position));

        // Iterates a copy, since the list may change as enemies die.
        foreach (var e in waves.aliveEnemies.ToList()) e.GetComponent<EntityBase>().GetDamage(1000f);
        Run(0.1f);
        Assert.Equal(2, waves.currentWave);
        Assert.Empty(waves.aliveEnemies);
        Run(4f);
        Assert.Equal(3, waves.aliveEnemies.Count);
    }

    [Fact]
    public void Waves_AnEarlyKillDoesNotStartTheNextWaveWhileThisOneSpawns()
    {
        // One enemy spawns at once and the second only a second later, so the kill lands mid-wave.
        var waves = Waves(1, ("baseEnemies", 2), ("spawnInterval", 1f), ("countdownSeconds", 0));

        Run(0.1f);
        waves.aliveEnemies.Single().GetComponent<EntityBase>().GetDamage(1000f);
        Run(1f);

        Assert.Equal(1, waves.currentWave);
        Assert.Single(waves.aliveEnemies);
    }

    [Fact]
    public void Waves_CountIsCappedAtMaxEnemies()
    {
        var waves = Waves(1, ("currentWave", 20), ("baseEnemies", 2), ("maxEnemies", 4), ("spawnInterval", 0f), ("countdownSeconds", 0));

        Run(1f);

        Assert.Equal(4, waves.aliveEnemies.Count);
    }

    [Theory]
    [InlineData(6, 3)]
    [InlineData(7, 5)]
    [InlineData(11, 6)]
    public void Waves_UnlockTypesAtWaves7And11(int wave, int types)
    {
        // Sixty spawns make every unlocked type appear: 3 types at wave 6, 5 at wave 7 and 6 at
        // wave 11.
        var waves = Waves(6, ("currentWave", wave), ("baseEnemies", 60), ("spawnInterval", 0f), ("countdownSeconds", 0));

        Run(2f);

        var names = waves.aliveEnemies.Select(e => e.name).Distinct().OrderBy(n => n);
        Assert.Equal(Enumerable.Range(0, types).Select(i => $"T{i}(Clone)"), names);
    }
}
