/*
 * Every test class builds on this base. Its constructor resets the static Engine and builds a
 * SoundManager, giving each of its clip lists one clip named after the field, plus an inactive
 * Prefabs holder. The helpers create objects and components and set their private fields through
 * Engine.Set, and tests call them inside Engine.Build. Engine is shared static state, so the
 * assembly turns off parallel runs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Audio;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty scene holding a SoundManager, and builds its objects as a scene
/// file would before they wake up.
/// </summary>
public abstract class GameTest
{
    /// <summary>
    /// Enemy turns this into the mask 1 &lt;&lt; 7, which is 128.
    /// </summary>
    protected const int ObstacleLayer = 7;
    protected SoundManager sound;
    protected AudioMixer musicMixer = new AudioMixer("Music"), sfxMixer = new AudioMixer("SFX");
    protected GameObject prefabs;

    protected GameTest()
    {
        Engine.Reset();
        Engine.Build(() =>
        {
            sound = Add<SoundManager>(new GameObject("SoundManager"), ("musicMixer", musicMixer), ("sfxMixer", sfxMixer));
            // Naming each clip after its ClipList field lets tests tell which sound or track
            // played from the clip's name.
            foreach (var f in typeof(SoundManager).GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(SoundManager.ClipList)))
                f.SetValue(sound, new SoundManager.ClipList { clips = { new AudioClip(f.Name, 1f) } });
            prefabs = new GameObject("Prefabs");
            // The holder is inactive, so templates under it never run and All skips them.
            prefabs.SetActive(false);
        });
    }

    protected static GameObject Obj(string name, Vector3 position = default, Transform parent = null, string tag = "Untagged", int layer = 0)
    {
        var go = new GameObject(name) { tag = tag, layer = layer };
        if (parent != null) go.transform.SetParent(parent);
        // The position is set after parenting, so it is relative to the parent.
        go.transform.localPosition = position;
        return go;
    }

    protected static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component
    {
        var c = go.AddComponent<T>();
        foreach (var (field, value) in fields) Engine.Set(c, field, value);
        return c;
    }

    protected static void Run(float seconds) => Engine.Run(seconds);

    protected static List<T> All<T>() =>
        Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponentsInChildren<T>()).Distinct().ToList();

    /// <summary>A damageable body with a box collider.</summary>
    protected static EntityBase Body(string tag, Vector3 position, float health = 100f)
    {
        var go = Obj("Body", position, tag: tag);
        Add<Rigidbody>(go);
        Add<BoxCollider>(go);
        return Add<EntityBase>(go, ("_maxHealth", health));
    }

    protected Component Projectile(System.Type kind, params (string field, object value)[] fields)
    {
        var go = Obj(kind.Name, Vector3.zero, prefabs.transform);
        Add<Rigidbody>(go);
        Add<SphereCollider>(go, ("isTrigger", true), ("radius", 0.2f));
        Add<Animator>(go);
        var c = go.AddComponent(kind);
        foreach (var (field, value) in fields) Engine.Set(c, field, value);
        return c;
    }

    protected T Projectile<T>(params (string, object)[] fields) where T : Component => (T)Projectile(typeof(T), fields);

    /// <summary>An enemy as the arena's prefabs have it: agent, body collider, animator with clip events.</summary>
    protected static T Enemy<T>(Vector3 position, (string trigger, string method)[] clipEvents, params (string, object)[] fields) where T : Enemy
    {
        // Enemies are tagged Enemy on layer 8, and the ObstacleLayer mask is appended after the
        // caller's fields.
        var go = Obj(typeof(T).Name, position, tag: "Enemy", layer: 8);
        Add<Rigidbody>(go);
        Add<BoxCollider>(go, ("center", new Vector3(0, 0.5f, 0)));
        Add<NavMeshAgent>(go, ("speed", 3f));
        var animator = Add<Animator>(go);
        foreach (var (trigger, method) in clipEvents) animator.AddClipEvent(trigger, method);
        return Add<T>(go, fields.Append(("ObstacleLayer", (LayerMask)(1 << ObstacleLayer))).ToArray());
    }

    /// <summary>
    /// A child one unit above the owner, used as an enemy's bulletSpawn.
    /// </summary>
    protected static Transform Spawn(Component owner) => Obj("BulletSpawn", new Vector3(0, 1, 0), owner.transform).transform;
}
